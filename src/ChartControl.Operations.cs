/*
 * Operations here change the chart's series, axis limits and scroll state, and most of them finish
 * by calling ArrangeItems to redo the layout. The reset methods take syncLock first and then the
 * control itself through Monitor, in that fixed order. FitAxes and SetAxisLimits take only the
 * control lock, and the per-series setters, RemoveSeriesAt and ResetView take no lock. Clearing
 * the data or removing the last series puts the scroll and visibility fields back to an empty
 * state, where LastVisible is -1 below FirstVisible 0. Handlers hear about changes through
 * seriesRemoved and viewChanged.
 */
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

public partial class ChartControl : Control
{
	public void RemoveSeriesAt(int index)
	{
		// Built before RemoveAt, because afterwards index names a different series or is out of
		// range, and handlers must get the removed series' label and tint.
		ItemRemovedEventArgs args = new ItemRemovedEventArgs(this.SeriesList[index].Label, this.SeriesList[index].Tint, index);
		this.SeriesList.RemoveAt(index);
		// Once the last series is gone, the counters, scroll range and labels return to the values
		// ResetView uses, so no scroll range from the old data survives.
		if (this.SeriesList.Count == 0)
		{
			this.elapsedTicks = 0L;
			this.ItemCount = 0L;
			this.sampleCount = 0L;
			this.FirstVisible = 0;
			// With FirstVisible 0 and LastVisible -1, the range FirstVisible..LastVisible holds no
			// index.
			this.LastVisible = -1;
			this.ScrollMaximum = 0L;
			this.ScrollOffset = 0L;
			this.FirstVisibleX = 0;
			this.LastVisibleWidth = 0;
			this.ItemInterval = 1;
			this.LabelStep = 1;
			this.ScrollMinimum = 0;
			this.Labels.Clear();
		}
		// The event fires after the list and state have changed, so handlers see the reduced list
		// along with the removed series' saved details.
		if (this.seriesRemoved != null)
		{
			this.seriesRemoved(this, args);
		}
	}

	public event ChartControl.PanState ViewChanged
	{
		add
		{
			// CompareExchange stores the combined delegate only if the field still holds original.
			// If another thread changed it first, the loop retries with the newer value, so a
			// concurrent subscribe is not lost.
			ChartControl.PanState current = this.viewChanged;
			ChartControl.PanState original;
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
			// This is the same retry loop as add, so a concurrent unsubscribe or subscribe is not
			// lost.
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
		// The event fires after the series are cleared but before the counters are reset, so
		// handlers see an empty list alongside the old scroll values.
		if (this.viewChanged != null)
		{
			this.viewChanged(this);
		}
		this.elapsedTicks = 0L;
		this.ItemCount = 0L;
		this.ScrollMaximum = 0L;
		this.ScrollOffset = 0L;
		this.FirstVisibleX = 0;
		this.sampleCount = 0L;
		this.FirstVisible = 0;
		this.LastVisible = -1;
		this.LastVisibleWidth = 0;
		this.ItemInterval = 1;
		this.LabelStep = 1;
		this.ScrollMinimum = 0;
		this.Labels.Clear();
	}

	public void ClearSamples()
	{
		object obj = this.syncLock;
		bool flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			bool flag2 = false;
			try
			{
				// Taking syncLock and then this in the same order in every reset method keeps two
				// threads from each holding one lock while waiting for the other.
				Monitor.Enter(this, ref flag2);
				// The series themselves stay; only their samples, points and pending samples go.
				// Unlike ResetView, this keeps ItemInterval and LabelStep.
				foreach (Series series in this.SeriesList)
				{
					series.Samples.Clear();
					series.Points.Clear();
					series.PendingSamples.Clear();
				}
				this.elapsedTicks = 0L;
				this.ItemCount = 0L;
				this.ScrollMinimum = 0;
				this.FirstVisibleX = 0;
				this.sampleCount = 0L;
				this.FirstVisible = 0;
				this.LastVisible = -1;
				this.Labels.Clear();
				this.ScrollMaximum = 0L;
				this.ScrollOffset = 0L;
				this.LastVisibleWidth = 0;
			}
			finally
			{
				if (flag2)
				{
					Monitor.Exit(this);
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

	public void ResetScales()
	{
		object obj = this.syncLock;
		bool flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			bool flag2 = false;
			try
			{
				Monitor.Enter(this, ref flag2);
				// Interval and label step are reset before RebuildSeries, so the rebuild works
				// with the default time scale.
				this.ItemInterval = 1;
				this.LabelStep = 1;
				this.RebuildSeries();
				foreach (Limits2 limits in this.Axes)
				{
					// Every axis goes back to the same pair of default limits, whatever its
					// current range.
					limits.UpperLimit = Limits.PlusTen;
					limits.LowerLimit = Limits.MinusTen;
				}
				this.ArrangeItems(false);
			}
			finally
			{
				if (flag2)
				{
					Monitor.Exit(this);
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

	public void ResetAxisLimits()
	{
		object obj = this.syncLock;
		bool flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			bool flag2 = false;
			try
			{
				Monitor.Enter(this, ref flag2);
				// Same as ResetScales, except that the time scale and the series are left
				// untouched.
				foreach (Limits2 limits in this.Axes)
				{
					limits.UpperLimit = Limits.PlusTen;
					limits.LowerLimit = Limits.MinusTen;
				}
				this.ArrangeItems(false);
			}
			finally
			{
				if (flag2)
				{
					Monitor.Exit(this);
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

	public void ResetTimeScale()
	{
		object obj = this.syncLock;
		bool flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			bool flag2 = false;
			try
			{
				Monitor.Enter(this, ref flag2);
				this.ItemInterval = 1;
				this.LabelStep = 1;
				this.RebuildSeries();
				this.ArrangeItems(false);
			}
			finally
			{
				if (flag2)
				{
					Monitor.Exit(this);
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

	public void FitAxes()
	{
		// With no samples there is nothing to fit. The check reads sampleCount before taking the
		// lock.
		if (this.sampleCount == 0L)
		{
			return;
		}
		bool flag = false;
		try
		{
			// Only the control lock is taken here; syncLock is not.
			Monitor.Enter(this, ref flag);
			this.FitAxesToData();
			this.ArrangeItems(false);
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(this);
			}
		}
	}

	public void FitToWidth()
	{
		if (this.sampleCount == 0L)
		{
			return;
		}
		object obj = this.syncLock;
		bool syncFlag = false;
		bool flag = false;
		try
		{
			// syncLock first, then this, as in the reset methods: the layout rebuilds the series
			// under syncLock.
			Monitor.Enter(obj, ref syncFlag);
			Monitor.Enter(this, ref flag);
			this.RecalculateLayout(false);
			this.ArrangeItems(false);
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(this);
			}
			if (syncFlag)
			{
				Monitor.Exit(obj);
			}
		}
	}

	public void SetSeriesColor(int index, Color color)
	{
		// An index at or past Count is ignored, and no layout is done.
		if (index >= this.SeriesList.Count)
		{
			return;
		}
		this.SeriesList[index].Tint = color;
		this.ArrangeItems(false);
	}

	public void SetSeriesStyle(int index, LineShape style)
	{
		if (index >= this.SeriesList.Count)
		{
			return;
		}
		this.SeriesList[index].Style = style;
		this.ArrangeItems(false);
	}

	public void SetSeriesVisible(int index, bool visible)
	{
		if (index >= this.SeriesList.Count)
		{
			return;
		}
		this.SeriesList[index].Enabled = visible;
		this.ArrangeItems(false);
	}

	public void SetSeriesAxis(int index, int axisIndex)
	{
		if (index >= this.SeriesList.Count)
		{
			return;
		}
		// An axis index outside 0..Axes.Count-1 leaves the series unchanged and skips the layout.
		if (axisIndex >= 0 && axisIndex < this.Axes.Count)
		{
			this.SeriesList[index].AxisIndex = axisIndex;
			this.ArrangeItems(false);
		}
	}

	public void SetAxisLimits(int axisIndex, double upperLimit, double lowerLimit)
	{
		if (axisIndex < 0)
		{
			return;
		}
		if (axisIndex < this.Axes.Count)
		{
			bool flag = false;
			try
			{
				Monitor.Enter(this, ref flag);
				// The limits are stored as given, without comparing upper to lower.
				this.Axes[axisIndex].UpperLimit = upperLimit;
				this.Axes[axisIndex].LowerLimit = lowerLimit;
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(this);
				}
			}
			// ArrangeItems runs after the control lock is released.
			this.ArrangeItems(false);
		}
	}

	public void UpdateScrollOffset(int addedItems)
	{
		// When the whole range fits in ContentWidth, or X is auto-fitted, there is nothing to
		// scroll, so the offset is pinned to 0.
		if (this.ContentWidth >= this.ScrollMaximum || this.autoFitX)
		{
			this.ScrollOffset = 0L;
			return;
		}
		if (!this.autoScrollToEnd)
		{
			// addedItems=3, ItemInterval=2, ContentWidth=100, ScrollMinimum=10 adds 6 - 90 = -84.
			this.ScrollOffset += (long)(addedItems * this.ItemInterval - (this.ContentWidth - (long)this.ScrollMinimum));
			return;
		}
		// ScrollMaximum=500, ContentWidth=100 gives 400, showing the last 100 units.
		this.ScrollOffset = this.ScrollMaximum - this.ContentWidth;
	}
}
