/*
 * Paints the chart while holding a lock on the series list, and builds and draws the hover box
 * that shows the item under the pointer. OnPaint first checks that the control is tall enough for
 * every axis. If it is not, it moves all series onto one axis, refits, re-lays out and may raise a
 * notice on a new thread, then paints the plot, chart and overlay layers. BuildValueBoxRows turns
 * the mouse position into an item index, a snapped cursor X, the row list and the box size, all
 * stored in fields. PaintValueBox reads those fields back to draw a dashed cursor line and a
 * translucent box, with a colour swatch and an optional triangle marker on each series row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

public partial class ChartControl : Control
{

    protected override void OnPaint(PaintEventArgs e)
    {
        Graphics g = GetGraphics(e);
        // The list is kept in a local so the exact object that was locked is the one released in
        // the finally block, even if SeriesList is reassigned meanwhile.
        List<Series> paintLock = SeriesList;
        bool lockTaken = false;

        try
        {
            // EnterLock sets lockTaken through the ref argument, so the finally block releases
            // only a lock that was actually acquired.
            EnterLock(paintLock, ref lockTaken);

            //not enough room for every axis, fall back to a single channel
            if (GetHeight(this) < Axes.Count * 10 + (Axes.Count - 1) * 8 + ContentTop + BottomMargin)
            {
                // Indices are reset before the channel count drops to 1, so every later
                // Axes[series.AxisIndex] lookup still finds an axis.
                foreach (Series series in SeriesList)
                {
                    series.AxisIndex = 0;
                }
                // The check above allows 10 px per axis plus an 8 px gap between axes. For
                // example, 3 axes need 3*10 + 2*8 = 46 px plus ContentTop and BottomMargin.
                ChannelCount = 1;

                // The axes are refit and the items rearranged for the new single channel before
                // any drawing, so this same paint already uses the collapsed layout.
                FitAxesToData();
                ArrangeItems(false);
                if (dataChanged != null)
                {
                    // The notice runs on its own thread, so OnPaint does not wait for it while it
                    // holds the lock.
                    StartThread(CreateThread(new ThreadStart(RaiseAxisTooMuch)));
                }
            }//end if

            PaintPlot(g);
            DrawChart(g);
            PaintOverlay(g);
            // The base call comes last, so handlers of the Paint event draw on top of the chart
            // and overlay.
            base.OnPaint(e);
        }
        finally
        {
            if (lockTaken)
            {
                ExitLock(paintLock);
            }
        }

    }// end OnPaint 


    /// <summary>
    /// Builds the rows shown in the cursor box for the item under the pointer
    /// </summary>
    private void BuildValueBoxRows()
    {
        int enabledCount = 0;
        string labelText = "";
        string rangeText = "";
        RowIndex = 0;

        // The list is cleared first, so every early return below leaves the box with fewer rows
        // and none left over from the previous position.
        ValueBoxRows.Clear();
        if (!IsPointerInPlot)
        {
            return;
        }

        //	Calculate the item under the pointer
        PointerX = MouseLocation.X;
        // The pointer X is mapped to an item index by rounding. For example, with ScrollOffset
        // 100, PointerX 250, ContentLeft 50 and ItemInterval 20, the result is 300/20 = 15. An
        // index past the end is clamped to the last item.
        PointerItem = (int)RoundValue(((double)ScrollOffset + (double)PointerX - ContentLeft) / ItemInterval);
        if (PointerItem > ItemCount - 1L)
        {
            PointerItem = (int)ItemCount - 1;
        }

        // The cursor snaps to the exact X of the chosen item rather than following the raw mouse
        // X.
        CursorX = ContentLeft + (PointerItem - FirstVisible) * ItemInterval + FirstVisibleX;
        if (CursorX < ContentLeft)
        {
            return;
        }
        if (CursorX >= ContentWidth + ContentLeft)
        {
            return;
        }

        ValueBoxRows.Add(new Annotation(Module.bv<string>(2008937369), false, rowHeaderColor, false));
        // TextWidth counts encoded bytes of the longest row, not pixels; it becomes a pixel width
        // at the end of the method.
        TextWidth = ToBytes(GetDefaultEncoding(), ValueBoxRows[0].Text).Length;
        RowIndex = 0;

        foreach (Series series in SeriesList)
        {
            if (series.Enabled)
            {
                enabledCount++;
            }
        }

        // This estimate allows one row per enabled series plus five more, at font height each,
        // plus 10 px of padding. For example, 4 series at height 12 give 9*12 + 10 = 118. It only
        // decides whether every series gets a row; the final height is computed again below.
        BoxHeight = (enabledCount + 5) * GetFontHeight(GetControlFont(this));
        BoxHeight += 10;
        bool fits = BoxHeight <= GetHeight(this) - BottomMargin;

        foreach (Series series in SeriesList)
        {
            if (!series.Enabled)
            {
                continue;
            }

            Limits2 axis = Axes[series.AxisIndex];
            int axisHeight = (GetHeight(this) - ContentTop - BottomMargin - (Axes.Count - 1) * 8) / Axes.Count;
            // Each axis gets an equal band of the free height, with 8 px gaps between bands.
            // Within its band, a point's Y is its distance below the upper limit, scaled to the
            // band. For example, with a band height of 101, limits 0..10 and a value of 7.5, the
            // point lies ceil(0.25*100) = 25 px below the band top.
            long pointY = ContentTop + series.AxisIndex * axisHeight + series.AxisIndex * 8 + (long)CeilingValue(((double)axis.UpperLimit - series.Points[PointerItem]) / (axis.UpperLimit - axis.LowerLimit) * (axisHeight - 1));
            bool isNear = AbsoluteLong(MouseLocation.Y - pointY) < 20L;

            if (fits | isNear)
            {
                double value = series.Points[PointerItem];
                // Series rows carry a swatch in the series tint. isNear marks the row for a
                // triangle marker when the point is within 20 px of the pointer vertically.
                ValueBoxRows.Add(new Annotation(ConcatFour(Module.ca<string>(-958184401), series.Label, Module.ca<string>(-389607384), value.ToString()), true, series.Tint, isNear));
                // ValueBoxRows[0] is the header and series rows follow it, so RowIndex + 1 is the
                // row just added. The later rows use offsets +2, +3 and +4.
                if (TextWidth < ToBytes(GetDefaultEncoding(), ValueBoxRows[RowIndex + 1].Text).Length)
                {
                    TextWidth = ToBytes(GetDefaultEncoding(), ValueBoxRows[RowIndex + 1].Text).Length;
                }
                RowIndex++;
            }
        }

        // The two fixed rows after the series rows land at RowIndex + 1 and RowIndex + 2, because
        // RowIndex now equals the number of series rows.
        ValueBoxRows.Add(new Annotation(Module.ca<string>(-1476031650), false, rowHeaderColor, false));
        if (TextWidth < ToBytes(GetDefaultEncoding(), ValueBoxRows[RowIndex + 1].Text).Length)
        {
            TextWidth = ToBytes(GetDefaultEncoding(), ValueBoxRows[RowIndex + 1].Text).Length;
        }

        ValueBoxRows.Add(new Annotation(Module.bx<string>(1915615080), false, rowHeaderColor, false));
        if (TextWidth < ToBytes(GetDefaultEncoding(), ValueBoxRows[RowIndex + 2].Text).Length)
        {
            TextWidth = ToBytes(GetDefaultEncoding(), ValueBoxRows[RowIndex + 2].Text).Length;
        }

        labelText = "";
        rangeText = "";

        if (LabelStep == 1)
        {
            if (!useInputAsXAxis)
            {
                labelText = PointerItem.ToString();
            }
            else if (PointerItem < Labels.Count)
            {
                labelText = ConcatFour(Labels[PointerItem], Module.bx<string>(-203531685), PointerItem.ToString(), Module.bv<string>(-1685254564));
            }
            else
            {
                // With no label for this item the method returns before the final sizing, so
                // BoxHeight keeps the estimate from above and BoxWidth keeps its previous value.
                return;
            }

            ValueBoxRows.Add(new Annotation(ConcatTwo(Module.bv<string>(-392188614), labelText), false, rowHeaderColor, false));
            if (TextWidth < ToBytes(GetDefaultEncoding(), ValueBoxRows[RowIndex + 3].Text).Length)
            {
                TextWidth = ToBytes(GetDefaultEncoding(), ValueBoxRows[RowIndex + 3].Text).Length;
            }
        }
        else
        {
            // The index is grouped in pairs of items. For example, with LabelStep 3 and PointerItem
            // 5, span = 6, firstLabel = 12 and lastLabel = 17.
            int labelSpan = 2 * LabelStep;
            // Integer division floors PointerItem to an even pair before scaling by labelSpan.
            int firstLabel = labelSpan * (PointerItem / 2);
            int lastLabel = firstLabel + labelSpan - 1;

            if (!useInputAsXAxis)
            {
                labelText = firstLabel.ToString();
                rangeText = ConcatTwo(Module.bz<string>(-1572520603), lastLabel.ToString());
            }
            else
            {
                // Both ends of the range need a label; otherwise the method returns early, the
                // same way as in the single-label case.
                if (firstLabel >= Labels.Count)
                {
                    return;
                }
                if (lastLabel >= Labels.Count)
                {
                    return;
                }
                labelText = ConcatFour(Labels[firstLabel], Module.bz<string>(328650503), firstLabel.ToString(), Module.bv<string>(-1685254564));
                rangeText = ConcatAll(new string[] { Module.ca<string>(-247967649), Labels[lastLabel], Module.bz<string>(328650503), lastLabel.ToString(), Module.ca<string>(1265393899) });
            }

            ValueBoxRows.Add(new Annotation(ConcatTwo(Module.bv<string>(-392188614), labelText), false, rowHeaderColor, false));
            if (TextWidth < ToBytes(GetDefaultEncoding(), ValueBoxRows[RowIndex + 3].Text).Length)
            {
                TextWidth = ToBytes(GetDefaultEncoding(), ValueBoxRows[RowIndex + 3].Text).Length;
            }

            // Only this branch adds a fifth trailing row, the range end, at RowIndex + 4.
            ValueBoxRows.Add(new Annotation(rangeText, false, rowHeaderColor, false));
            if (TextWidth < ToBytes(GetDefaultEncoding(), ValueBoxRows[RowIndex + 4].Text).Length)
            {
                TextWidth = ToBytes(GetDefaultEncoding(), ValueBoxRows[RowIndex + 4].Text).Length;
            }
        }

        // Each byte is taken as half the font size in pixels, with integer division, plus 17 px.
        // For example, TextWidth 20 and size 9 give 20*4 + 17 = 97, and 107 after the extra 10
        // below.
        BoxWidth = TextWidth * ((int)GetFontSize(GetControlFont(this)) / 2) + 5 + 12;
        // The final height uses the real row count. For example, 7 rows at height 12 give 94.
        BoxHeight = ValueBoxRows.Count * GetFontHeight(GetControlFont(this));
        BoxHeight += 10;
        BoxWidth += 10;
    }// end BuildValueBoxRows


    /// <summary>
    /// Draws the cursor line and the box with the rows for the item under the pointer
    /// </summary>
    private void PaintValueBox(Graphics g)
    {
        int boxX = 0;
        int boxY = 0;
        Overlay overlay = new Overlay();

        if (!IsPointerInPlot)
        {
            return;
        }

        //check if cursor position is valid
        if (CursorX < ContentLeft)
        {
            return;
        }
        if (CursorX >= ContentWidth + ContentLeft)
        {
            return;
        }

        overlay.IsDragging = true;
        overlay.StartPoint = new Point(CursorX, ContentTop);
        overlay.EndPoint = new Point(CursorX, GetHeight(this) - BottomMargin);

        // The box sits 11 px right of the cursor and 20 px below the pointer. It is then pushed
        // left or up to stay on the control. For example, with width 500, BoxWidth 107 and CursorX
        // 420, the box at 431 would end at 538, so it moves to 393.
        boxX = CursorX + 11;
        boxY = MouseLocation.Y + 20;
        if (boxX + BoxWidth > GetWidth(this))
        {
            boxX = GetWidth(this) - BoxWidth;
        }
        if (boxY + BoxHeight > GetHeight(this) - BottomMargin)
        {
            boxY = GetHeight(this) - BottomMargin - BoxHeight;
        }

        overlay.BoxLocation = new Point(boxX, boxY);
        overlay.PointerLocation = MouseLocation;
        overlay.Bounds = new Rectangle(boxX, boxY, BoxWidth, BoxHeight);
        // The overlay shares the same list as ValueBoxRows, not a copy.
        overlay.Annotations = ValueBoxRows;

        using (Pen dashedPen = CreatePen(Color.LightGray, 1f))
        {
            // The dash pattern is 6 px drawn, then 3 px gap.
            SetDashPattern(dashedPen, new float[]
            {
                6f,
                3f
            });
            DrawLineSegment(g, dashedPen, overlay.StartPoint, overlay.EndPoint);
        }

        // Create solid brush.
        using (SolidBrush boxBrush = CreateBrush(Color.FromArgb(200, 100, 65, 70)))
        {
            FillRect(g, boxBrush, overlay.Bounds);
        }//end brush

        //for each row
        var counter = 0;
        foreach (Annotation annotation in overlay.Annotations)
        {
            using (SolidBrush textBrush = CreateBrush(overlay.TextColor))
            {
                // Each row's top is 5 px into the box plus counter times the font height; the
                // swatch and marker below use the same row top plus 6 px.
                DrawText(g, annotation.Text, GetControlFont(this), textBrush, new Point(5 + overlay.BoxLocation.X, 5 + overlay.BoxLocation.Y + counter * GetFontHeight(GetControlFont(this))));
            }
            if (annotation.HasSwatch)
            {
                using (Pen linePen = CreatePen(annotation.Highlight, 6f))
                {
                    // The swatch is a 6 px thick line, 15 px long, starting one font-size width in
                    // from the box's text edge.
                    DrawLineSegment(g, linePen, new Point(5 + overlay.BoxLocation.X + (int)GetFontSize(GetControlFont(this)), 5 + overlay.BoxLocation.Y + counter * GetFontHeight(GetControlFont(this)) + 6), new Point(5 + overlay.BoxLocation.X + (int)GetFontSize(GetControlFont(this)) + 15, 5 + overlay.BoxLocation.Y + counter * GetFontHeight(GetControlFont(this)) + 6));
                }
            }

            //if the row is locked, paint the marker
            if (annotation.IsNearPointer)
            {
                using (SolidBrush markerBrush = CreateBrush(annotation.Highlight))
                {

                    PointF[] points = new PointF[3];

                    //first triangle point
                    points[0] = new Point(5 + overlay.BoxLocation.X + (int)GetFontSize(GetControlFont(this)) - 3, 5 + overlay.BoxLocation.Y + counter * GetFontHeight(GetControlFont(this)) + 6 - 3);

                    //second triangle points
                    points[1] = new Point(5 + overlay.BoxLocation.X + (int)GetFontSize(GetControlFont(this)) - 3, 5 + overlay.BoxLocation.Y + counter * GetFontHeight(GetControlFont(this)) + 6 + 3);

                    //third triangle points
                    points[2] = new Point(5 + overlay.BoxLocation.X + (int)GetFontSize(GetControlFont(this)) - 9, 5 + overlay.BoxLocation.Y + counter * GetFontHeight(GetControlFont(this)) + 6);

                    // Draw polygon to screen.
                    FillPolygon(g, markerBrush, points);

                }//end colour
            }

            // The counter advances for every row, headers included, so the rows stay evenly
            // spaced.
            counter++;
        }//end for
    }// end PaintValueBox
}
