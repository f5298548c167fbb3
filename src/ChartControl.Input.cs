/*
 * Turns mouse and keyboard input into chart state changes. A left press hit-tests three regions in
 * turn (the strip left of the content, the footer scroll bar, then the stacked axis rows) and sets
 * a drag flag that the left release clears. A right press starts a cut range, and the right
 * release orders the range, snaps it and raises a selection event. The wheel zooms one axis row
 * vertically, or zooms horizontally by trading LabelStep against ItemInterval and rescaling
 * ScrollOffset. Ctrl+A refits the axes. Horizontal zoom and the fit take syncLock and then the
 * control itself, and release them in reverse order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public partial class ChartControl : Control
{
    /// <summary>
    /// Both MouseLocation and MouseDownLocation are set from the same press, so a later move can be
    /// measured against where the press began.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs b)
    {
        Rectangle bounds;
        FocusControl(this);
        MouseLocation = GetMouseLocation(b);
        MouseDownLocation = GetMouseLocation(b);

        if (GetMouseButton(b) == MouseButtons.Left)
        {
            // This strip runs from x = 0 to ContentLeft and spans the plot height. It is tested
            // first, so the footer and row tests only run for presses outside it.
            bounds = new Rectangle(0, ContentTop, ContentLeft, GetHeight(this) - ContentTop - BottomMargin);
            if (bounds.Contains(MouseLocation))
            {
                IsDraggingLeftHead = true;
            }
            else
            {
                // The footer band sits directly below the plot, FooterHeight tall, starting at
                // ContentLeft.
                bounds = new Rectangle(ContentLeft, GetHeight(this) - BottomMargin, GetWidth(this) - ContentLeft, FooterHeight);
                if (bounds.Contains(MouseLocation))
                {
                    if (IsOverThumb)
                    {
                        IsThumbGrabbed = true;
                        // Keeps the distance between the pointer and the thumb's left edge, so
                        // dragging moves the thumb without jumping it under the pointer.
                        DragOffsetX = MouseLocation.X - ThumbBounds.X;
                    }
                    else
                    {
                        IsThumbGrabbed = false;
                    }

                    // Runs whether or not the thumb was hit, so a press on the bare track also
                    // scrolls to the pointer.
                    ScrollToPointer(MouseLocation.X);
                    IsDraggingScrollBar = true;
                }
                else
                {
                    bounds = new Rectangle(ContentLeft, ContentTop, GetWidth(this) - ContentLeft, GetHeight(this) - ContentTop - BottomMargin);
                    if (bounds.Contains(MouseLocation))
                    {
                        // Axis rows share the plot height with 8-pixel gaps between them. For
                        // example, height 400, ContentTop 20, BottomMargin 40 and 3 axes give (400
                        // - 20 - 40 - 16) / 3 = 108, so rows start at 20, 136 and 252.
                        int rowHeight = (GetHeight(this) - ContentTop - BottomMargin - (Axes.Count - 1) * 8) / Axes.Count;
                        int index = 0;
                        while (index < Axes.Count)
                        {
                            int rowTop = ContentTop + index * rowHeight + index * 8;
                            var rowBounds = new Rectangle(ContentLeft, rowTop, GetWidth(this) - ContentLeft, rowHeight);
                            // A press in one of the 8-pixel gaps matches no row, which leaves
                            // DraggedRow as it was.
                            if (rowBounds.Contains(MouseLocation))
                            {
                                DraggedRow = index;
                                break;
                            }

                            index += 1;
                        }
                    }
                }
            }
        }

        // This is a separate test rather than an else branch, so left and right presses are
        // handled independently.
        if (GetMouseButton(b) == MouseButtons.Right)
        {
            bounds = new Rectangle(ContentLeft, ContentTop, GetWidth(this) - ContentLeft, GetHeight(this) - ContentTop - BottomMargin);
            // A right-drag range only starts when cutting is enabled and sampleCount is
            // non-zero.
            if (bounds.Contains(MouseLocation) && allowRightClickCut && sampleCount != 0L)
            {
                IsCutting = true;
                ArrangeItems(false);
            }
        }

        base.OnMouseDown(b);
    }

    protected override void OnMouseUp(MouseEventArgs b)
    {
        if (GetMouseButton(b) == MouseButtons.Left)
        {
            // A left release ends every left-button drag at once. DraggedRow goes back to -1, and
            // the hover and pressed flags are cleared too.
            IsDraggingLeftHead = false;
            IsDraggingScrollBar = false;
            DraggedRow = -1;
            IsOverThumb = false;

            IsHot = false;
            IsPressed = false;
            ArrangeItems(false);
        }
        else if (GetMouseButton(b) == MouseButtons.Right && allowRightClickCut)
        {
            var lockObject = syncLock;
            bool lockTaken = false;
            try
            {
                // The range is read, reordered and snapped under syncLock, so these steps see one
                // consistent pair of ends.
                EnterLock(lockObject, ref lockTaken);
                // A zero-width range, or a release when no cut was started, raises nothing.
                if (CutEnd != CutStart && IsCutting)
                {
                    // Orders the ends so CutEnd is the larger one, whichever way the user
                    // dragged.
                    if (CutEnd < CutStart)
                    {
                        int swap = CutEnd;
                        CutEnd = CutStart;
                        CutStart = swap;
                    }

                    if (LabelStep > 1)
                    {
                        // With LabelStep above 1 the ends are rounded to blocks of 2 * LabelStep.
                        // For example, LabelStep 4 gives step 8; CutStart 5 becomes 8 * (5 / 2) =
                        // 16, and CutEnd 9 becomes 8 * 4 + 7 = 39.
                        int step = 2 * LabelStep;
                        CutStart = step * (CutStart / 2);
                        CutEnd = step * (CutEnd / 2) + step - 1;
                    }

                    // Raised only for a non-empty range that starts at or above 0 and ends below
                    // sampleCount.
                    if (CutEnd > CutStart && CutStart >= 0 && CutEnd < sampleCount)
                    {
                        RaiseSelectionChanged(CutStart, CutEnd);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    ExitLock(lockObject);
                }
            }

            // These resets run after the lock is released and on every right release, whether or
            // not an event was raised.
            IsCutting = false;
            IsBusy = false;
            CutStart = 0;
            CutEnd = 0;
        }

        base.OnMouseUp(b);
    }

    protected override void OnMouseLeave(EventArgs b)
    {
        IsOverThumb = false;
        IsHot = false;
        IsPressed = false;
        IsPointerInPlot = false;
        ArrangeItems(false);
        base.OnMouseLeave(b);
    }

    protected override void OnMouseWheel(MouseEventArgs b)
    {
        // The Ctrl state is read once, and both the vertical and horizontal paths rely on it.
        bool controlPressed = (GetModifierKeys() & Keys.Control) == Keys.Control;
        if (!allowHorizontalZoom && !allowVerticalZoom)
        {
            return;
        }

        MouseLocation = GetMouseLocation(b);

        // Vertical zoom uses the wheel without Ctrl and changes only the axis row under the
        // pointer.
        if (allowVerticalZoom && !controlPressed)
        {
            Rectangle area = new Rectangle(ContentLeft, ContentTop, GetWidth(this), GetHeight(this) - ContentTop - BottomMargin);
            if (area.Contains(MouseLocation))
            {
                int rowHeight = (GetHeight(this) - ContentTop - BottomMargin - (Axes.Count - 1) * 8) / Axes.Count;
                int index = 0;
                while (index < Axes.Count)
                {
                    int rowTop = ContentTop + index * rowHeight + index * 8;
                    var rowBounds = new Rectangle(ContentLeft, rowTop, GetWidth(this) - ContentLeft, rowHeight);
                    if (rowBounds.Contains(MouseLocation))
                    {
                        if (GetWheelDelta(b) > 0)
                        {
                            // Wheel up shrinks the range by a factor of 1.2 around its midpoint.
                            // For example, limits 0 to 120 give middle 60 and halfRange 50, so the
                            // new limits are 10 to 110.
                            double halfRange = (Axes[index].UpperLimit - Axes[index].LowerLimit) / 2d / 1.2;
                            double middle = Axes[index].UpperLimit - (Axes[index].UpperLimit - Axes[index].LowerLimit) / 2d;
                            // Below a half range of 0.0001 the handler returns at once and leaves
                            // the limits unchanged.
                            if (halfRange < 0.0001)
                            {
                                return;
                            }

                            Axes[index].UpperLimit = middle + halfRange;
                            Axes[index].LowerLimit = middle - halfRange;
                            // Both limits are clamped to plus or minus int.MaxValue.
                            if (Axes[index].UpperLimit >= int.MaxValue)
                            {
                                Axes[index].UpperLimit = int.MaxValue;
                            }

                            if (Axes[index].LowerLimit <= -int.MaxValue)
                            {
                                Axes[index].LowerLimit = -int.MaxValue;
                            }
                        }
                        else if (GetWheelDelta(b) < 0)
                        {
                            // Wheel down widens the range by a factor of 1.2. For example, 0 to
                            // 120 becomes -12 to 132.
                            double halfRange = 1.2 * (Axes[index].UpperLimit - Axes[index].LowerLimit) / 2d;
                            double middle = Axes[index].UpperLimit - (Axes[index].UpperLimit - Axes[index].LowerLimit) / 2d;
                            Axes[index].UpperLimit = middle + halfRange;
                            Axes[index].LowerLimit = middle - halfRange;
                            if (Axes[index].UpperLimit >= int.MaxValue)
                            {
                                Axes[index].UpperLimit = int.MaxValue;
                            }

                            if (Axes[index].LowerLimit <= -int.MaxValue)
                            {
                                Axes[index].LowerLimit = -int.MaxValue;
                            }
                        }

                        break;
                    }

                    index += 1;
                }

                ArrangeItems(false);
            }
        }

        // Horizontal zoom needs at least one series with samples, because the zoom-out step
        // compares LabelStep against the sample count of SeriesList[0].
        if (!allowHorizontalZoom || SeriesList.Count == 0 || SeriesList[0].Samples.Count == 0)
        {
            base.OnMouseWheel(b);
            return;
        }

        Rectangle zoomArea = new Rectangle(ContentLeft, ContentTop, GetWidth(this), GetHeight(this) - ContentTop - BottomMargin);
        // Horizontal zoom applies with Ctrl over the plot, or with or without Ctrl over the
        // footer. Any other position falls through to the base handler.
        if (!controlPressed || !zoomArea.Contains(MouseLocation))
        {
            zoomArea = new Rectangle(ContentLeft, GetHeight(this) - BottomMargin, GetWidth(this) - ContentLeft, FooterHeight);
            if (!zoomArea.Contains(MouseLocation))
            {
                base.OnMouseWheel(b);
                return;
            }
        }

        // No horizontal zoom runs while a right-drag cut is in progress.
        if (IsCutting && allowRightClickCut)
        {
            base.OnMouseWheel(b);
            return;
        }

        // Locks are taken as syncLock first, then this, the order OnKeyDown and the data path
        // keep too.
        var lockObject = syncLock;
        bool lockTaken = false;
        try
        {
            EnterLock(lockObject, ref lockTaken);
            bool selfLockTaken = false;
            try
            {
                EnterLock(this, ref selfLockTaken);
                // The old ScrollMaximum is captured before zooming, so the scroll offset can be
                // rescaled by the change.
                long previousScrollMaximum = ScrollMaximum;

                if (GetWheelDelta(b) > 0)
                {
                    // Zooming in first lowers LabelStep toward 1 and rebuilds the series. A
                    // LabelStep that is not a power of two goes through FloorLog2 rather than
                    // being halved.
                    if (LabelStep > 1)
                    {
                        if (!IsPowerOfTwo(LabelStep))
                        {
                            LabelStep = FloorLog2(LabelStep);
                        }
                        else
                        {
                            LabelStep /= 2;
                        }

                        RebuildSeries();
                    }
                    else
                    {
                        // Once LabelStep is 1, zooming in widens ItemInterval instead. It only
                        // doubles while it is at most half the content width; a value that is not
                        // a power of two goes through CeilingLog2.
                        if (!IsPowerOfTwo(ItemInterval))
                        {
                            ItemInterval = CeilingLog2(ItemInterval);
                        }
                        else if (ItemInterval <= (GetWidth(this) - ContentLeft) / 2)
                        {
                            ItemInterval *= 2;
                        }

                        // The scroll extent spans every item gap plus one pixel. For example, 101
                        // items at interval 4 give 100 * 4 + 1 = 401.
                        ScrollMaximum = (ItemCount - 1L) * ItemInterval + 1L;
                    }
                }
                else if (GetWheelDelta(b) < 0)
                {
                    // Zooming out reverses the order: ItemInterval narrows first, and LabelStep
                    // only grows once the interval is at most 1, stopping below a quarter of the
                    // first series' sample count.
                    if (ItemInterval <= 1)
                    {
                        if (LabelStep < SeriesList[0].Samples.Count / 4)
                        {
                            if (!IsPowerOfTwo(LabelStep))
                            {
                                LabelStep = CeilingLog2(LabelStep);
                            }
                            else
                            {
                                LabelStep *= 2;
                            }

                            RebuildSeries();
                        }
                    }
                    else
                    {
                        if (IsPowerOfTwo(ItemInterval))
                        {
                            ItemInterval /= 2;
                        }
                        else
                        {
                            ItemInterval = FloorLog2(ItemInterval);
                        }

                        ScrollMaximum = (ItemCount - 1L) * ItemInterval + 1L;
                    }
                }

                // Rescales the scroll position so the sample under the cursor stays put. For
                // example, ScrollMaximum going from 400 to 800 gives a ratio of 2; with ScrollOffset
                // 100 and the cursor 50 pixels into the content, the new offset is 2 * 150 - 50 =
                // 250.
                double ratio = (double)ScrollMaximum / (double)previousScrollMaximum;
                int offset = MouseLocation.X - ContentLeft;
                // When the content overflows the view or is already scrolled, the cursor position
                // is held fixed. Otherwise the plain offset is scaled, which keeps an offset of 0
                // at 0.
                if (ScrollMaximum > ScrollOffset + ContentWidth || ScrollOffset != 0L)
                {
                    ScrollOffset = (long)RoundValue(ratio * (ScrollOffset + offset)) - offset;
                }
                else
                {
                    ScrollOffset = (long)RoundValue(ratio * ScrollOffset);
                }

                // Rounding can push the offset below zero near the left edge, so it is floored at
                // 0.
                if (ScrollOffset < 0L)
                {
                    ScrollOffset = 0L;
                }

                ArrangeItems(false);
            }
            finally
            {
                if (selfLockTaken)
                {
                    ExitLock(this);
                }
            }
        }
        finally
        {
            if (lockTaken)
            {
                ExitLock(lockObject);
            }
        }

        base.OnMouseWheel(b);
    }

    protected override void OnKeyDown(KeyEventArgs b)
    {
        if (allowCtrlAFit)
        {
            // The key data must equal Ctrl+A exactly, so the same key with Shift or Alt added does
            // not fit.
            if (GetKeyData(b) == (Keys.A | Keys.Control))
            {
                // Fitting is skipped when sampleCount is zero. The key is marked handled only
                // when a fit ran.
                if (sampleCount != 0L)
                {
                    var lockObject = syncLock;
                    bool syncLockTaken = false;
                    bool lockTaken = false;
                    try
                    {
                        // syncLock first, then this, as the data path takes them: the layout
                        // rebuilds the series under syncLock.
                        EnterLock(lockObject, ref syncLockTaken);
                        EnterLock(this, ref lockTaken);
                        // The layout is recalculated before the axes are fitted, and the items are
                        // arranged last, all while both locks are held.
                        RecalculateLayout(false);
                        FitAxesToData();
                        ArrangeItems(false);
                        SetHandled(b, true);
                    }
                    finally
                    {
                        // The locks are released in the reverse order they were taken: this first,
                        // then syncLock.
                        if (lockTaken)
                        {
                            ExitLock(this);
                        }
                        if (syncLockTaken)
                        {
                            ExitLock(lockObject);
                        }
                    }
                }
            }
        }

        // The base handler runs even when the key was marked handled.
        base.OnKeyDown(b);
    }
}
