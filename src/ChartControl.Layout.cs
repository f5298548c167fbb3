using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

public partial class ChartControl : Control
{
	public ChartControl()
	{
		syncLock = CreateObject();
		SeriesList = new List<Series>();
		Labels = new List<string>();
		ValueBoxRows = new List<Annotation>();
		// ChannelCount defaults to 1, so there is one axis from the start.
		Axes = new List<Limits2>();
		Axes.Add(new Limits2());

		// Each field takes the value its property's [DefaultValue] names. The fields are set
		// directly because the layout setters call ArrangeItems.
		autoScrollToEnd = true;
		showValuesOnHover = true;
		allowRightClickCut = true;
		maxCacheSize = int.MaxValue;
		showTopHead = true;
		showLeftHead = true;
		showBottomHead = true;
		showHorizontalScrollBar = true;
		showYLabels = true;
		showXLabels = true;
		showGrid = true;
		allowHorizontalPan = true;
		allowVerticalPan = true;
		allowHorizontalZoom = true;
		allowVerticalZoom = true;
		allowCtrlAFit = true;
		scrollThumbHighlightColor = Color.LightGray;
		scrollThumbColor = Color.Gray;
		scrollBackColor = Color.Transparent;
		headBackColor = Color.Black;
		rowHeaderColor = Color.White;
		rowHeaderLineColor = Color.FromArgb(163, 72, 165);
		rowHeaderSegmentColor = Color.FromArgb(115, 191, 250);
		plotBackColor = Color.Black;
		plotForeColor = Color.White;
		gridColor = Color.FromArgb(126, 126, 126);

		ItemInterval = 1;
		LabelStep = 1;
		LastVisible = -1;
		DraggedRow = -1;
		// DrawChart writes the axis title 30 px above ContentTop, so the top head is 40 px high.
		headHeight = 2 * DefaultMargin;
		headWidth = 60;
		FooterHeight = DefaultMargin;
		ColumnWidth = 100;

		SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		// Setting the size raises OnResize, which lays the control out.
		InitializeChart();
		// CommitVersion is this timer's callback: every 100 ms it commits processedCount to
		// lastSyncVersion, which ArrangeItems reads on the data path.
		refreshTimer = new System.Threading.Timer(CommitVersion, null, 100, 100);
		// The timer's callback holds this control, so the timer would outlive it if left running.
		Disposed += delegate
		{
			DisposeObject(refreshTimer);
		};
	}

	/// <summary>
	/// Lays the control out from the Show* flags and the axis limits, then repaints on the
	/// control's own thread. isDataUpdate is true on the data path (PopulateSeries and AddSample),
	/// which may run on the import thread.
	/// </summary>
	public void ArrangeItems(bool isDataUpdate)
	{
		ulong version;
		bool lockTaken = false;
		try
		{
			// The layout is computed under the lock on this, the one OnResize takes. Callers that
			// hold syncLock took it first, so the order stays syncLock, then this.
			EnterLock(this, ref lockTaken);
			ContentTop = showTopHead ? headHeight : 0;
			ContentLeft = showLeftHead ? headWidth : 0;
			// The scroll strip is FooterHeight high; DrawChart writes the bottom text from 10 px
			// below it, in a line up to 5 px larger than the font.
			BottomMargin = (showHorizontalScrollBar ? FooterHeight : 0) + (showBottomHead ? 2 * DefaultMargin : 0);
			ContentWidth = GetWidth(this) - ContentLeft;

			int rowHeight = (GetHeight(this) - ContentTop - BottomMargin - (Axes.Count - 1) * 8) / Axes.Count;
			int fontHeight = GetFontHeight(GetControlFont(this));
			DigitCount = 0;
			foreach (Limits2 axis in Axes)
			{
				// Labels run from the highest whole value under UpperLimit down to the lowest one
				// over LowerLimit, kept within plus or minus int.MaxValue as the limits are.
				axis.TopLabel = (int)Math.Max(-int.MaxValue, Math.Min(int.MaxValue, FloorValue(axis.UpperLimit)));
				axis.BottomLabel = (int)Math.Max(-int.MaxValue, Math.Min(int.MaxValue, CeilingValue(axis.LowerLimit)));
				// The interval goes 1, 2, 5, 10, 20, 50 ... until two labels are at least a line of
				// text apart. For example, 0..100 over 200 px with a 13 px font gives 10.
				long seed = 1L;
				while (seed < 1000000000L && seed * (rowHeight - 1d) < fontHeight * (axis.UpperLimit - axis.LowerLimit))
				{
					seed = seed.ToString()[0] == '2' ? seed / 2L * 5L : seed * 2L;
				}
				axis.LabelInterval = (uint)seed;
				DigitCount = MaxOf(DigitCount, MaxOf(GetLength(axis.TopLabel.ToString()), GetLength(axis.BottomLabel.ToString())));
			}

			ComputeVisibleRange();
			version = processedCount;
		}
		finally
		{
			if (lockTaken)
			{
				ExitLock(this);
			}
		}

		// Nothing is shown before the handle exists, and there is no pointer for the value box.
		if (!IsHandleCreated)
		{
			return;
		}

		MethodInvoker repaint = delegate
		{
			bool selfLockTaken = false;
			try
			{
				EnterLock(this, ref selfLockTaken);
				// refreshTimer commits processedCount to lastSyncVersion. Once it has committed a
				// later version than the one this data repaint was posted for, the data call that
				// made that version has posted its own repaint behind this one, so this one would
				// show nothing new.
				if (isDataUpdate && lastSyncVersion > version)
				{
					return;
				}
				BuildValueBoxRows();
			}
			finally
			{
				if (selfLockTaken)
				{
					ExitLock(this);
				}
			}
			InvalidateControl(this);
		};

		// The value box rows and the repaint belong to the control's own thread, which also
		// paints them.
		if (InvokeRequired)
		{
			BeginInvoke(repaint);
		}
		else
		{
			repaint();
		}
	}

	/// <summary>
	/// Paints what DrawChart and PaintOverlay leave: the plot rows with their grid and curves, the
	/// top head, the x values and the marked range.
	/// </summary>
	private void PaintPlot(Graphics g)
	{
		int width = GetWidth(this);
		int height = GetHeight(this);
		Font font = GetControlFont(this);
		// The same rows as DrawChart and OnMouseDown: equal heights, 8 px apart.
		int rowHeight = (height - ContentTop - BottomMargin - (Axes.Count - 1) * 8) / Axes.Count;

		for (int index = 0; index < Axes.Count; index++)
		{
			Limits2 axis = Axes[index];
			int top = ContentTop + index * rowHeight + index * 8;
			Rectangle row = new Rectangle(ContentLeft, top, width - ContentLeft, rowHeight);
			SolidBrush background = CreateBrush(plotBackColor);
			try
			{
				FillRect(g, background, row);
			}
			finally
			{
				DisposeObject(background);
			}

			g.SetClip(row);
			if (showGrid)
			{
				Pen gridPen = CreatePen(gridColor, 1f);
				try
				{
					// A line at each multiple of LabelInterval that DrawChart labels, placed as DrawChart
					// places the label.
					for (long value = (long)FloorValue((double)axis.TopLabel / axis.LabelInterval) * axis.LabelInterval; value >= axis.BottomLabel; value -= axis.LabelInterval)
					{
						int y = top + (int)CeilingValue((axis.UpperLimit - value) / (axis.UpperLimit - axis.LowerLimit) * (rowHeight - 1));
						DrawLineCoords(g, gridPen, ContentLeft, y, width, y);
					}
					for (int x = ContentLeft; x < width; x += ColumnWidth)
					{
						DrawLineCoords(g, gridPen, x, top, x, top + rowHeight - 1);
					}
				}
				finally
				{
					DisposeObject(gridPen);
				}
			}

			foreach (Series series in SeriesList)
			{
				if (!series.Enabled || series.AxisIndex != index)
				{
					continue;
				}
				List<Point> points = new List<Point>();
				// The count bounds the loop too, since the import thread may be refilling the
				// coordinates while this paints.
				for (int i = FirstVisible; i <= LastVisible && i < series.Points.Count; i++)
				{
					int x = ContentLeft + (i - FirstVisible) * ItemInterval + FirstVisibleX;
					// Scaled as DrawChart scales its labels. Values far off the axis are held 100000
					// px away, which the clip hides, so the pixel stays within what GDI+ draws.
					double offset = CeilingValue((axis.UpperLimit - series.Points[i]) / (axis.UpperLimit - axis.LowerLimit) * (rowHeight - 1));
					int y = top + (int)Math.Max(-100000d, Math.Min(100000d, offset));
					// Stairs hold each value until the next item, then step.
					if (series.Style == LineShape.Stairs && points.Count > 0)
					{
						points.Add(new Point(x, points[points.Count - 1].Y));
					}
					points.Add(new Point(x, y));
				}
				if (points.Count > 1)
				{
					Pen pen = CreatePen(series.Tint, 1f);
					try
					{
						DrawPolyline(g, pen, points.ToArray());
					}
					finally
					{
						DisposeObject(pen);
					}
				}
			}
			g.ResetClip();
		}

		SolidBrush textBrush = CreateBrush(rowHeaderColor);
		try
		{
			if (showTopHead)
			{
				SolidBrush head = CreateBrush(headBackColor);
				try
				{
					FillRect(g, head, new Rectangle(0, 0, width, ContentTop));
				}
				finally
				{
					DisposeObject(head);
				}
				// The labels follow one another on the line of DrawChart's axis title.
				int x = ContentLeft;
				foreach (Series series in SeriesList)
				{
					SolidBrush brush = CreateBrush(series.Tint);
					try
					{
						DrawText(g, series.Label, font, brush, new Point(x, ContentTop - 30));
					}
					finally
					{
						DisposeObject(brush);
					}
					x += MeasureTextWidth(series.Label, font) + LineGapPixels;
				}
			}

			// Beside each x tick DrawChart draws, on the line of its x-axis title: the item at that
			// tick, as a sample index like the value box gives it, or its input label.
			if (showXLabels && ChannelCount == 1)
			{
				for (int tick = 0; tick < (int)CeilingValue((double)(width - ContentLeft) / (double)ColumnWidth); tick++)
				{
					int item = (int)RoundValue(((double)ScrollOffset + ColumnWidth * tick) / ItemInterval);
					if (item > LastVisible)
					{
						break;
					}
					int sample = LabelStep == 1 ? item : 2 * LabelStep * (item / 2);
					string text = sample.ToString();
					if (useInputAsXAxis)
					{
						if (sample >= Labels.Count)
						{
							break;
						}
						text = Labels[sample];
					}
					DrawText(g, text, font, textBrush, new Point(ContentLeft + ColumnWidth * tick + 2, height - BottomMargin + FooterHeight - 11));
				}
			}
		}
		finally
		{
			DisposeObject(textBrush);
		}

		if (IsCutting && CutStart != CutEnd)
		{
			int left = ContentLeft + (Math.Min(CutStart, CutEnd) - FirstVisible) * ItemInterval + FirstVisibleX;
			int right = ContentLeft + (Math.Max(CutStart, CutEnd) - FirstVisible) * ItemInterval + FirstVisibleX;
			SolidBrush mark = CreateBrush(Color.FromArgb(55, plotForeColor));
			try
			{
				FillRect(g, mark, new Rectangle(left, ContentTop, right - left + 1, height - ContentTop - BottomMargin));
			}
			finally
			{
				DisposeObject(mark);
			}
		}
	}

	/// <summary>
	/// Paints over DrawChart: the scroll strip's thumb, then the value box.
	/// </summary>
	private void PaintOverlay(Graphics g)
	{
		if (showHorizontalScrollBar)
		{
			DrawScrollBar(g);
			if (IsOverThumb)
			{
				SolidBrush highlight = CreateBrush(scrollThumbHighlightColor);
				try
				{
					FillRect(g, highlight, ThumbBounds);
				}
				finally
				{
					DisposeObject(highlight);
				}
			}
		}

		if (showValuesOnHover)
		{
			PaintValueBox(g);
		}
	}

	protected override void OnMouseMove(MouseEventArgs b)
	{
		Point location = GetMouseLocation(b);
		int moveX = location.X - MouseLocation.X;
		int moveY = location.Y - MouseLocation.Y;
		MouseLocation = location;
		int rowHeight = (GetHeight(this) - ContentTop - BottomMargin - (Axes.Count - 1) * 8) / Axes.Count;

		if (GetMouseButton(b) == MouseButtons.None)
		{
			Rectangle plot = new Rectangle(ContentLeft, ContentTop, GetWidth(this) - ContentLeft, GetHeight(this) - ContentTop - BottomMargin);
			IsPointerInPlot = ItemCount > 0L && plot.Contains(location);
			// ThumbBounds is only where the thumb is while the scroll strip is shown.
			IsOverThumb = showHorizontalScrollBar && ThumbBounds.Contains(location);
			ArrangeItems(false);
		}
		else if (GetMouseButton(b) == MouseButtons.Left)
		{
			// ScrollOffset and the limits are changed under the lock on this, as the data path
			// changes them. syncLock is not needed: nothing here rebuilds the series, and the
			// import thread takes syncLock before this.
			bool lockTaken = false;
			try
			{
				EnterLock(this, ref lockTaken);
				if (IsDraggingScrollBar)
				{
					ScrollToPointer(location.X);
				}
				else if (DraggedRow >= 0 && DraggedRow < Axes.Count)
				{
					// Dragging right shows earlier items. The offset stays within the range
					// ScrollToPointer keeps it in.
					if (allowHorizontalPan)
					{
						ScrollOffset -= moveX;
						if (ScrollOffset > ScrollMaximum - ScrollMinimum)
						{
							ScrollOffset = ScrollMaximum - ScrollMinimum;
						}
						if (ScrollOffset < 0L)
						{
							ScrollOffset = 0L;
						}
					}
					if (allowVerticalPan)
					{
						PanAxis(Axes[DraggedRow], moveY, rowHeight);
					}
					ArrangeItems(false);
				}
				else if (IsDraggingLeftHead && allowVerticalPan)
				{
					for (int index = 0; index < Axes.Count; index++)
					{
						int rowTop = ContentTop + index * rowHeight + index * 8;
						if (location.Y >= rowTop && location.Y < rowTop + rowHeight)
						{
							PanAxis(Axes[index], moveY, rowHeight);
							ArrangeItems(false);
							break;
						}
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					ExitLock(this);
				}
			}
		}
		else if (GetMouseButton(b) == MouseButtons.Right && IsCutting)
		{
			// Display items, which OnMouseUp orders and widens to samples.
			CutStart = ItemAt(MouseDownLocation.X);
			CutEnd = ItemAt(location.X);
			ArrangeItems(false);
		}

		base.OnMouseMove(b);
	}

	/// <summary>
	/// Moves both limits by the value a move of moveY pixels spans in a row, so the curve follows
	/// the pointer: down raises the limits.
	/// </summary>
	private static void PanAxis(Limits2 axis, int moveY, int rowHeight)
	{
		double shift = moveY * (axis.UpperLimit - axis.LowerLimit) / (rowHeight - 1);
		axis.UpperLimit += shift;
		axis.LowerLimit += shift;
	}

	/// <summary>
	/// The item under x, found and clamped as BuildValueBoxRows finds the item under the pointer.
	/// </summary>
	private int ItemAt(int x)
	{
		int item = (int)RoundValue(((double)ScrollOffset + x - ContentLeft) / ItemInterval);
		if (item > ItemCount - 1L)
		{
			item = (int)ItemCount - 1;
		}
		return item;
	}
}
