/*
 * Paints the chart's fixed chrome and its scroll thumb, turns a pointer position into a scroll
 * offset, and registers and announces series. DrawChart fills the left header column and draws the
 * axis borders. It splits the plot height into equal stacked axis bands with 8-pixel gaps, labels
 * each band's value ticks, and writes a status line under the footer showing ItemInterval and
 * LabelStep. DrawScrollBar derives ThumbBounds from ScrollOffset, ScrollMaximum and ContentWidth.
 * ScrollToPointer reads ThumbBounds back, including its width from the last paint, recomputes
 * ScrollMaximum and ScrollOffset, then calls ArrangeItems. AddSeries appends to SeriesList and
 * raises SeriesAdded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

public partial class ChartControl : Control
{
   [MethodImpl(MethodImplOptions.NoInlining)]
   protected virtual void DrawChart(Graphics b)
   {
      int width = GetWidth(this);
      int height = GetHeight(this);
      // One pixel left of ContentLeft, so the vertical axis lines sit just outside the plot area.
      int axisX = ContentLeft - 1;

      SolidBrush background = CreateBrush(GetBackColor(this));
      try
      {
         // Fills only the left header column, from ContentTop down to the top of the bottom
         // margin.
         FillRect(b, background, new Rectangle(0, ContentTop, ContentLeft, height - ContentTop - BottomMargin));
      }
      finally
      {
         if (background != null)
         {
            DisposeObject(background);
         }
      }

      if (showLeftHead)
      {
         // The first caption sits 30 pixels above the content; the second sits beside the footer
         // and needs the horizontal scroll bar as well.
         DrawText(b, Module.bv<string>(487083359), CreateFont(Module.bz<string>(-276992913), 13f, GraphicsUnit.Pixel), CreateBrush(rowHeaderColor), new Point(5, ContentTop - 30));
         if (showHorizontalScrollBar)
         {
            DrawText(b, Module.bv<string>(1133616334), CreateFont(Module.bv<string>(2010912838), 13f, GraphicsUnit.Pixel), CreateBrush(rowHeaderColor), new Point(5, height - BottomMargin + FooterHeight - 11));
         }
      }

      Pen borderPen = CreatePenFromColor(rowHeaderLineColor);
      try
      {
         // Horizontal line along the bottom edge of the footer, from ContentLeft to the right
         // edge.
         DrawLineCoords(b, borderPen, ContentLeft, height - BottomMargin + FooterHeight, width, height - BottomMargin + FooterHeight);
         // The band height is what remains after the gaps, shared equally by integer division. For
         // example, height 600, ContentTop 40, BottomMargin 60 and 3 axes give (600 - 40 - 60 -
         // 16) / 3 = 161, with band tops at 40, 209 and 378.
         int axisHeight = (height - ContentTop - BottomMargin - (Axes.Count - 1) * 8) / Axes.Count;
         for (int i = 0; i < Axes.Count; i++)
         {
            int top = ContentTop + i * axisHeight + i * 8;
            int bottom = top + axisHeight - 1;
            // One vertical line per band, so the axis line breaks at each 8-pixel gap.
            DrawLineCoords(b, borderPen, axisX, top, axisX, bottom);
         }
      }
      finally
      {
         if (borderPen != null)
         {
            DisposeObject(borderPen);
         }
      }

      Pen accentPen = CreatePenFromColor(rowHeaderSegmentColor);
      try
      {
         // Same formula as for the borders, so labels and separators line up with them.
         int axisHeight = (height - ContentTop - BottomMargin - (Axes.Count - 1) * 8) / Axes.Count;
         uint step = 0u;
         long value = 0L;
         int y = 0;
         for (int index = 0; index < Axes.Count; index++)
         {
            int top = ContentTop + index * axisHeight + index * 8;
            // Y labels need both flags, but the separators below are drawn either way.
            if (showLeftHead && showYLabels)
            {
               Limits2 axis = Axes[index];
               // The first decrement brings value onto a multiple of LabelInterval. For example,
               // TopLabel 23 with LabelInterval 10 gives step 3, so labels fall at 20, 10, 0.
               // TopLabel -23 gives step 7, so labels fall at -30, -40.
               step = (uint)AbsoluteInt(axis.TopLabel) % axis.LabelInterval;
               if (step == 0u)
               {
                  step = axis.LabelInterval;
               }
               else if (axis.TopLabel > 0)
               {
                  // Below one interval the step is TopLabel itself. For example, TopLabel 5 with
                  // interval 10 steps straight to 0.
                  if (axis.TopLabel < axis.LabelInterval)
                  {
                     step = (uint)axis.TopLabel;
                  }
               }
               else if (axis.TopLabel > -axis.LabelInterval)
               {
                  // For example, TopLabel -3 with interval 10 gives step 7, reaching -10.
                  step = (uint)(axis.LabelInterval - -axis.TopLabel);
               }
               else
               {
                  step = axis.LabelInterval - step;
               }

               // The loop starts at TopLabel itself, so the first pass draws nothing unless
               // TopLabel is already a multiple.
               value = axis.TopLabel;
               // Labels run downward from TopLabel until value drops below axis.BottomLabel.
               while (value >= axis.BottomLabel)
               {
                  // Only multiples of LabelInterval get a tick and a label. Once one is reached,
                  // step becomes LabelInterval, so every later value stays on a multiple.
                  if (value % axis.LabelInterval == 0L)
                  {
                     step = axis.LabelInterval;
                     // Maps value linearly from UpperLimit at the band top to LowerLimit at its
                     // bottom. For example, limits 100 and 0, band height 161 and value 20 give
                     // (100 - 20) / 100 * 160 = 128, so y is top + 128.
                     y = (int)(top + (long)CeilingValue((double)(((double)axis.UpperLimit - value) / (axis.UpperLimit - axis.LowerLimit) * (axisHeight - 1))));
                     // Labels whose y falls outside 0 to 100000 are skipped.
                     if (y >= 0 && y <= 100000)
                     {
                        if (!showGrid)
                        {
                           // A 5-pixel tick left of the axis, drawn only when the grid is off.
                           DrawLineCoords(b, accentPen, axisX, y, axisX - 5, y);
                        }
                        using (SolidBrush labelBrush = CreateBrush(rowHeaderColor))
                        {
                           // Padding to DigitCount characters aligns the numbers at the right, and
                           // the vertical offset centres the text on y.
                           DrawTextFormatted(b, PadLeftWith(value.ToString(), DigitCount, ' '), GetControlFont(this), labelBrush, new Point(7, y - GetFontHeight(GetControlFont(this)) / 2 + 2), GetTypographicFormat());
                        }
                     }
                  }
                  // Steps down by the current step, which is LabelInterval from the first multiple
                  // onward.
                  value -= (int)step;
               }
            }

            // Every band but the last gets the 8-pixel gap below it filled.
            if (index < Axes.Count - 1)
            {
               // Alpha 55 makes the separator a faint tint of rowHeaderLineColor. The footer below uses the
               // same tint.
               SolidBrush separator = CreateBrush(Color.FromArgb(55, rowHeaderLineColor.R, rowHeaderLineColor.G, rowHeaderLineColor.B));
               try
               {
                  FillRect(b, separator, new Rectangle(axisX, top + axisHeight, width, 8));
               }
               finally
               {
                  if (separator != null)
                  {
                     DisposeObject(separator);
                  }
               }
            }
         }

         SolidBrush footer = CreateBrush(Color.FromArgb(55, rowHeaderLineColor.R, rowHeaderLineColor.G, rowHeaderLineColor.B));
         try
         {
            // The footer band starts at the top of the bottom margin and spans from axisX across
            // the width.
            FillRect(b, footer, new Rectangle(axisX, height - BottomMargin, width, FooterHeight));
         }
         finally
         {
            if (footer != null)
            {
               DisposeObject(footer);
            }
         }

         // X ticks need showXLabels and exactly one channel. For example, width 800, ContentLeft
         // 60 and ColumnWidth 100 give ceiling(7.4) = 8 ticks, at 60 through 760, each 3 pixels
         // tall.
         if (showXLabels && ChannelCount == 1)
         {
            for (int tick = 0; tick < (int)CeilingValue((double)(width - ContentLeft) / (double)ColumnWidth); tick++)
            {
               DrawLineCoords(b, accentPen, ContentLeft + ColumnWidth * tick, height - BottomMargin + FooterHeight, ContentLeft + ColumnWidth * tick, height - BottomMargin + FooterHeight - 3);
            }
         }

         // x collects measured widths, so each status text starts where the previous one ended.
         int x = 0;
         DrawText(b, Module.bz<string>(1701486128), GetControlFont(this), CreateBrush(rowHeaderColor), new Point(ContentLeft + x, height - BottomMargin + FooterHeight + 10));
         x += MeasureTextWidth(Module.bz<string>(1701486128), GetControlFont(this));

         Color color = rowHeaderColor;
         Font font = GetControlFont(this);
         int textY = height - BottomMargin + FooterHeight + 10;
         // An ItemInterval above 1 is drawn red, bold and 5 pixels larger, raised 5 pixels to keep
         // it on the line.
         if (ItemInterval > 1)
         {
            color = Color.Red;
            font = CreateFontFromFamily(GetFontFamily(font), GetFontSize(font) + 5f, FontStyle.Bold, GraphicsUnit.Pixel);
            textY = height - BottomMargin + FooterHeight + 5;
         }
         DrawText(b, ItemInterval.ToString(), font, CreateBrush(color), new Point(ContentLeft + x, textY));
         x += MeasureTextWidth(ItemInterval.ToString(), font);
         DrawText(b, Module.bz<string>(201766325), GetControlFont(this), CreateBrush(rowHeaderColor), new Point(ContentLeft + x, height - BottomMargin + FooterHeight + 10));
         x += MeasureTextWidth(Module.bv<string>(-2099048541), GetControlFont(this));
         DrawText(b, Module.ca<string>(736997081), GetControlFont(this), CreateBrush(rowHeaderColor), new Point(ContentLeft + x, height - BottomMargin + FooterHeight + 10));

         color = rowHeaderColor;
         font = GetControlFont(this);
         textY = height - BottomMargin + FooterHeight + 10;
         // The same highlight rule applies to LabelStep.
         if (LabelStep > 1)
         {
            color = Color.Red;
            font = CreateFontFromFamily(GetFontFamily(font), GetFontSize(font) + 5f, FontStyle.Bold, GraphicsUnit.Pixel);
            textY = height - BottomMargin + FooterHeight + 5;
         }
         x += MeasureTextWidth(Module.bw<string>(647753457), GetControlFont(this));

         string text;
         if (LabelStep == 1)
         {
            text = Module.bx<string>(-403929686);
         }
         else
         {
            // The shown factor is twice LabelStep. For example, LabelStep 3 shows 6 after the
            // prefix.
            int factor = 2 * LabelStep;
            text = ConcatTwo(Module.bw<string>(1111758118), factor.ToString());
         }
         DrawText(b, text, font, CreateBrush(color), new Point(ContentLeft + x, textY));
      }
      finally
      {
         if (accentPen != null)
         {
            DisposeObject(accentPen);
         }
      }
   }

   /// <summary>
   /// Recomputes ThumbBounds on each paint and fills it with scrollThumbColor; ScrollToPointer
   /// later reads this width.
   /// </summary>
   protected virtual void DrawScrollBar(Graphics b)
   {
      int overflow;
      SolidBrush brush = CreateBrush(scrollBackColor);
      try
      {
         // The thumb occupies the footer band; only its width and X are derived below.
         ThumbBounds = new Rectangle(ContentLeft, GetHeight(this) - BottomMargin, 0, FooterHeight);

         // When the offset plus the visible width pass ScrollMaximum, the excess widens the range, so
         // the thumb shrinks instead of running past the track.
         if (ScrollOffset + ContentWidth > ScrollMaximum)
         {
            overflow = (int)(ScrollOffset + ContentWidth - ScrollMaximum);
         }
         else
         {
            overflow = 0;
         }

         if (ScrollMaximum == 0L)
         {
            ThumbBounds.Width = 0;
         }
         else
         {
            // The thumb width is ContentWidth squared over the scroll range. For example,
            // ContentWidth 200 and ScrollMaximum 1000 give 40.
            ThumbBounds.Width = (int)((double)ContentWidth / (double)(ScrollMaximum + overflow) * ContentWidth);
            // A thumb as wide as the track becomes width 0, meaning there is nothing to scroll;
            // otherwise it is never narrower than 40 pixels.
            if (ThumbBounds.Width >= ContentWidth)
            {
               ThumbBounds.Width = 0;
            }
            else if (ThumbBounds.Width <= 40)
            {
               ThumbBounds.Width = 40;
            }
         }

         if (ScrollMaximum - ScrollMinimum == 0L)
         {
            ThumbBounds.X = 0;
         }
         else
         {
            // The offset is mapped onto the track left after the thumb. For example, offset 400,
            // range 1000, ContentWidth 200 and thumb 40 give 400 / 1000 * 160 = 64, so X is
            // ContentLeft + 64.
            ThumbBounds.X = (int)CeilingValue((double)ScrollOffset / (double)(ScrollMaximum - ScrollMinimum) * (ContentWidth - ThumbBounds.Width)) + ContentLeft;
         }

         if (ThumbBounds.X < 0)
         {
            ThumbBounds.X = 0;
         }

         SetBrushColor(brush, scrollThumbColor);
         FillRect(b, brush, ThumbBounds);
      }
      finally
      {
         if (brush != null)
         {
            DisposeObject(brush);
         }
      }
   }

   /// <summary>
   /// Turns a pointer x into ScrollOffset, the inverse of the mapping in DrawScrollBar.
   /// </summary>
   public virtual void ScrollToPointer(int x)
   {
      int offset;
      if (!IsThumbGrabbed)
      {
         // Without a grab the thumb centres on the pointer; during a drag, the point grabbed
         // (DragOffsetX) stays under the pointer.
         offset = x - ContentLeft - ThumbBounds.Width / 2;
      }
      else
      {
         offset = x - ContentLeft - DragOffsetX;
      }

      // For example, 101 items at interval 2 give ScrollMaximum 201.
      ScrollMaximum = (ItemCount - 1L) * ItemInterval + 1L;

      // When the whole range fits or the thumb has no room to move, the offset stays 0, and the
      // division below is never reached with a zero or negative divisor.
      if (ContentWidth >= ScrollMaximum || ContentWidth <= ThumbBounds.Width)
      {
         ScrollOffset = 0L;
      }
      else
      {
         // For example, offset 80, ContentWidth 200, thumb 40 and range 1000 give 80 / 160 * 1000
         // = 500, then clamped to 0 through the range.
         ScrollOffset = (long)((double)offset / (double)(ContentWidth - ThumbBounds.Width) * (ScrollMaximum - ScrollMinimum));
         if (ScrollOffset < 0L)
         {
            ScrollOffset = 0L;
         }
         else if (ScrollOffset > ScrollMaximum - ScrollMinimum)
         {
            ScrollOffset = ScrollMaximum - ScrollMinimum;
         }
      }

      // Lays the items out again for the new offset.
      ArrangeItems(false);
   }

   /// <summary>
   /// Each accessor reads the field, builds the new delegate and swaps it in only if the field is
   /// still unchanged, retrying otherwise, so concurrent subscribers do not overwrite each other.
   /// </summary>
   public event LabelSelectedHandler SeriesAdded
   {
      add
      {
         LabelSelectedHandler current = seriesAdded;
         LabelSelectedHandler previous;
         do
         {
            previous = current;
            LabelSelectedHandler combined = (LabelSelectedHandler)CombineDelegates(previous, value);
            current = Interlocked.CompareExchange(ref seriesAdded, combined, previous);
         }
         while ((object)current != (object)previous);
      }
      remove
      {
         LabelSelectedHandler current = seriesAdded;
         LabelSelectedHandler previous;
         do
         {
            previous = current;
            LabelSelectedHandler remaining = (LabelSelectedHandler)RemoveDelegate(previous, value);
            current = Interlocked.CompareExchange(ref seriesAdded, remaining, previous);
         }
         while ((object)current != (object)previous);
      }
   }

   /// <summary>
   /// Builds a series with empty coordinate and sample lists, appends it, and reports its index in
   /// SeriesList to SeriesAdded subscribers.
   /// </summary>
   [MethodImpl(MethodImplOptions.NoInlining)]
   public void AddSeries(string label, Color color, LineShape style = LineShape.Line, bool enabled = true, int axisIndex = 0)
   {
      int position = 0;
      Series series = new Series();
      series.XCoordinates = new List<double>();
      series.Points = new List<double>();
      series.Samples = new List<double>();
      series.PendingSamples = new List<double>();
      series.Label = label;
      // A label that is empty once four substrings are removed is replaced by a default prefix
      // plus the count taken before the add. For example, with two series already present the
      // suffix is 2, the new series' own index.
      if (AreEqual(ReplaceText(ReplaceText(ReplaceText(ReplaceText(label, Module.bx<string>(1065508590), ""), Module.bz<string>(532842616), ""), Module.bz<string>(1969120330), ""), Module.bv<string>(1871664533), ""), ""))
      {
         int count = SeriesList.Count;
         series.Label = ConcatTwo(Module.ca<string>(117690296), count.ToString());
      }
      series.Tint = color;
      series.Style = style;
      series.Enabled = enabled;
      // An axis index past the last axis falls back to axis 0.
      if (axisIndex >= Axes.Count)
      {
         axisIndex = 0;
      }
      series.AxisIndex = axisIndex;
      SeriesList.Add(series);
      position = SeriesList.Count - 1;
      // The event fires only when a handler is subscribed.
      if (seriesAdded != null)
      {
         // The event receives the caller's label, not any substituted one.
         ItemRemovedEventArgs args = new ItemRemovedEventArgs(label, color, position);
         seriesAdded.Invoke(this, args);
      }
   }

   public event ItemRemovedHandler SeriesRemoved
   {
      add
      {
         ItemRemovedHandler current = seriesRemoved;
         ItemRemovedHandler previous;
         do
         {
            previous = current;
            ItemRemovedHandler combined = (ItemRemovedHandler)CombineDelegates(previous, value);
            current = Interlocked.CompareExchange(ref seriesRemoved, combined, previous);
         }
         while ((object)current != (object)previous);
      }
      // Removal uses the same retry loop as add, so a handler removed concurrently is not lost.
      remove
      {
         ItemRemovedHandler current = seriesRemoved;
         ItemRemovedHandler previous;
         do
         {
            previous = current;
            ItemRemovedHandler remaining = (ItemRemovedHandler)RemoveDelegate(previous, value);
            current = Interlocked.CompareExchange(ref seriesRemoved, remaining, previous);
         }
         while ((object)current != (object)previous);
      }
   }
}
