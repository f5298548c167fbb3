using System.Drawing;
using System.Threading;
using System.Windows.Forms;

public partial class ChartControl : Control
{
	public void RemoveItemAt(int b)
	{
		// Built before RemoveAt, because afterwards index b names a different series or is out of
		// range, and handlers must get the removed series' label and tint.
		ItemRemovedEventArgs args = new ItemRemovedEventArgs(this.SeriesList[b].Label, this.SeriesList[b].Tint, b);
		this.SeriesList.RemoveAt(b);
		// View state resets only when the last series goes; removing one of several keeps scroll,
		// hover and labels as they are.
		if (this.SeriesList.Count == 0)
		{
			this.elapsedTicks = 0L;
			this.ItemCount = 0L;
			this.pendingUpdates = 0L;
			this.FirstVisible = 0;
			this.HoverIndex = -1;
			this.MaxValue = 0L;
			this.ScrollOffset = 0L;
			this.DragStart = 0;
			this.Offset = 0;
			this.ItemInterval = 1;
			this.LabelStep = 1;
			this.MinValue = 0;
			this.Labels.Clear();
		}
		if (this.seriesRemoved != null)
		{
			this.seriesRemoved(this, args);
		}
	}

	public event ChartControl.PanState ViewChanged
	{
		add
		{
			ChartControl.PanState current = this.viewChanged;
			ChartControl.PanState original;
			// Lock-free add: if another thread swaps the delegate between the read and
			// CompareExchange, retry with the new value so no handler is lost.
			do
			{
				original = current;
				ChartControl.PanState combined = (ChartControl.PanState)CombineDelegates(original, value);
				current = Interlocked.CompareExchange<ChartControl.PanState>(ref this.viewChanged, combined, original);
			}
			while ((object)current != (object)original);
		}
		remove
		{
			// Same retry loop as add, so a concurrent add and remove cannot overwrite each other.
			ChartControl.PanState current = this.viewChanged;
			ChartControl.PanState original;
			do
			{
				original = current;
				ChartControl.PanState reduced = (ChartControl.PanState)RemoveDelegate(original, value);
				current = Interlocked.CompareExchange<ChartControl.PanState>(ref this.viewChanged, reduced, original);
			}
			while ((object)current != (object)original);
		}
	}

	public void ResetView()
	{
		this.SeriesList.Clear();
		// Raised after the series are cleared but before the counters reset, so handlers see an
		// empty SeriesList with the old scroll and count values.
		if (this.viewChanged != null)
		{
			this.viewChanged(this);
		}
		this.elapsedTicks = 0L;
		this.ItemCount = 0L;
		this.MaxValue = 0L;
		this.ScrollOffset = 0L;
		this.DragStart = 0;
		this.pendingUpdates = 0L;
		this.FirstVisible = 0;
		this.HoverIndex = -1;
		this.Offset = 0;
		this.ItemInterval = 1;
		this.LabelStep = 1;
		this.MinValue = 0;
		this.Labels.Clear();
	}

	public void ClearBarStates()
	{
		object obj = this.syncLock;
		bool flag = false;
		try
		{
			// Locks are taken syncLock first, then this, as in the other reset methods; taking
			// them in the other order could deadlock.
			Monitor.Enter(obj, ref flag);
			ChartControl self = this;
			bool flag2 = false;
			try
			{
				Monitor.Enter(self, ref flag2);
				// Only sample data is cleared; series, colours, ItemInterval and LabelStep stay.
				foreach (Series series in this.SeriesList)
				{
					series.XOffsets.Clear();
					series.YCoordinates.Clear();
					series.YOffsets.Clear();
				}
				this.elapsedTicks = 0L;
				this.ItemCount = 0L;
				this.MinValue = 0;
				this.DragStart = 0;
				this.pendingUpdates = 0L;
				this.FirstVisible = 0;
				this.HoverIndex = -1;
				this.Labels.Clear();
				this.MaxValue = 0L;
				this.ScrollOffset = 0L;
				this.Offset = 0;
			}
			finally
			{
				if (flag2)
				{
					Monitor.Exit(self);
				}
			}
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
	}

	public void RefreshSamples()
	{
		object obj = this.syncLock;
		bool flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			ChartControl self = this;
			bool flag2 = false;
			try
			{
				Monitor.Enter(self, ref flag2);
				this.ItemInterval = 1;
				this.LabelStep = 1;
				this.RebuildSeries();
				// Limits go back to ±10 after the rebuild and before layout, so ArrangeItems uses
				// the defaults.
				foreach (Limits2 limits in this.Axes)
				{
					limits.UpperLimit = 10.0;
					limits.LowerLimit = -10.0;
				}
				this.ArrangeItems(false);
			}
			finally
			{
				if (flag2)
				{
					Monitor.Exit(self);
				}
			}
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
	}

	public void ResetSamplePoints()
	{
		object obj = this.syncLock;
		bool flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			ChartControl self = this;
			bool flag2 = false;
			try
			{
				Monitor.Enter(self, ref flag2);
				foreach (Limits2 limits in this.Axes)
				{
					limits.UpperLimit = 10.0;
					limits.LowerLimit = -10.0;
				}
				this.ArrangeItems(false);
			}
			finally
			{
				if (flag2)
				{
					Monitor.Exit(self);
				}
			}
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
	}

	public void RequestRedraw()
	{
		object obj = this.syncLock;
		bool flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			ChartControl self = this;
			bool flag2 = false;
			try
			{
				Monitor.Enter(self, ref flag2);
				this.ItemInterval = 1;
				this.LabelStep = 1;
				this.RebuildSeries();
				this.ArrangeItems(false);
			}
			finally
			{
				if (flag2)
				{
					Monitor.Exit(self);
				}
			}
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
	}

	public void FlushPending()
	{
		// Returns without locking when nothing is pending.
		if (this.pendingUpdates == 0L)
		{
			return;
		}
		ChartControl self = this;
		bool flag = false;
		try
		{
			Monitor.Enter(self, ref flag);
			this.ComputeBarBounds();
			this.ArrangeItems(false);
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(self);
			}
		}
	}

	public void FlushPendingAll()
	{
		if (this.pendingUpdates == 0L)
		{
			return;
		}
		object obj = this.syncLock;
		bool syncFlag = false;
		ChartControl self = this;
		bool flag = false;
		try
		{
			// syncLock first, then this, as in the reset methods: the layout rebuilds the series
			// under syncLock.
			Monitor.Enter(obj, ref syncFlag);
			Monitor.Enter(self, ref flag);
			this.RecalculateLayout(false);
			this.ArrangeItems(false);
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(self);
			}
			if (syncFlag)
			{
				Monitor.Exit(obj);
			}
		}
	}

	public void SetBarColor(int b, Color d)
	{
		// Indices at or past the end are ignored without any error.
		if (b >= this.SeriesList.Count)
		{
			return;
		}
		this.SeriesList[b].Tint = d;
		this.ArrangeItems(false);
	}

	public void SetBarStyle(int b, LineShape d)
	{
		if (b >= this.SeriesList.Count)
		{
			return;
		}
		this.SeriesList[b].Style = d;
		this.ArrangeItems(false);
	}

	public void SetBarVisible(int b, bool d)
	{
		if (b >= this.SeriesList.Count)
		{
			return;
		}
		this.SeriesList[b].Enabled = d;
		this.ArrangeItems(false);
	}

	public void SetBarSampleIndex(int b, int d)
	{
		if (b >= this.SeriesList.Count)
		{
			return;
		}
		// An out-of-range axis index is ignored and nothing is redrawn.
		if (d >= 0 && d < this.Axes.Count)
		{
			this.SeriesList[b].Index = d;
			this.ArrangeItems(false);
		}
	}

	public void SetSamplePosition(int b, double d, double e)
	{
		if (b < 0)
		{
			return;
		}
		if (b < this.Axes.Count)
		{
			ChartControl self = this;
			bool flag = false;
			try
			{
				Monitor.Enter(self, ref flag);
				this.Axes[b].UpperLimit = d;
				this.Axes[b].LowerLimit = e;
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(self);
				}
			}
			// Layout runs after the lock on this is released.
			this.ArrangeItems(false);
		}
	}

	public void UpdateScrollOffset(int b)
	{
		// Content that fits, or auto-fit, pins the scroll to 0.
		if (this.ContentWidth >= this.MaxValue || this.autoFitX)
		{
			this.ScrollOffset = 0L;
			return;
		}
		if (!this.autoScrollToEnd)
		{
			// b=3, ItemInterval=2, ContentWidth=100, MinValue=10 adds 6 - 90 = -84.
			this.ScrollOffset += (long)(b * this.ItemInterval - (this.ContentWidth - (long)this.MinValue));
			return;
		}
		// MaxValue=500, ContentWidth=100 gives 400, showing the last 100 units.
		this.ScrollOffset = this.MaxValue - this.ContentWidth;
	}
}
