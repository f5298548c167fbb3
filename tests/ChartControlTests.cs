/*
 * Exercises ChartControl through a derived Probe that exposes its protected layout fields and
 * input handlers. Rendering is checked by drawing the control to a bitmap and scanning pixel
 * regions for series tints, grid, strip and text colors. Filled builds a standard 800 by 400
 * chart, Draw renders it, Find and Is inspect pixels, and Pump runs the message loop for the
 * threading test. Other tests drive the mouse and key handlers directly and read axis limits, the
 * visible item range and raised events. Reflection reaches private fields such as ValueBoxRows and
 * lastSyncVersion.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class ChartControlTests
{
    // Reaches the protected handlers and layout fields, as a derived control may.
    class Probe : ChartControl
    {
        /// <summary>
        /// Packs ContentTop, ContentLeft and BottomMargin into one array so that a layout can be
        /// compared in one assertion; the defaults are 40, 60 and 60.
        /// </summary>
        public int[] Margins => new[] { ContentTop, ContentLeft, BottomMargin };
        public int Digits => DigitCount;
        public int First => FirstVisible;
        public int Last => LastVisible;
        /// <summary>
        /// Sends one click to the matching protected handler; any word other than down, move or up
        /// goes to OnMouseWheel, with delta as the wheel amount.
        /// </summary>
        public void Mouse(string what, MouseButtons button, int x, int y, int delta = 0)
        {
            var e = new MouseEventArgs(button, 1, x, y, delta);
            if (what == "down") OnMouseDown(e);
            else if (what == "move") OnMouseMove(e);
            else if (what == "up") OnMouseUp(e);
            else OnMouseWheel(e);
        }
        /// <summary>
        /// A drag is one down, one move and one up with the button held, so the handlers see a
        /// single jump from the start point to the end point.
        /// </summary>
        public void Drag(MouseButtons button, int x1, int y1, int x2, int y2)
        {
            Mouse("down", button, x1, y1);
            Mouse("move", button, x2, y2);
            Mouse("up", button, x2, y2);
        }
        public void Key(KeyEventArgs e) => OnKeyDown(e);
    }

    /// <summary>
    /// Series k gets Tints[k], so a Filled chart takes at most four series, and each curve can be
    /// found by its exact color.
    /// </summary>
    static readonly Color[] Tints = { Color.Lime, Color.Yellow, Color.Red, Color.Cyan };

    // An 800 x 400 chart on a black ground with one series per function, series k on axis k % axes.
    static Probe Filled(int n, int axes, params Func<int, double>[] f)
    {
        var c = new Probe { Size = new Size(800, 400), BackColor = Color.Black };
        c.ChannelCount = axes;
        for (int k = 0; k < f.Length; k++) c.AddSeries("series number " + k, Tints[k], LineShape.Line, true, k % axes);
        // IsOpen is set before the data goes in, because the PopulateSeries test shows that a
        // closed chart stores nothing.
        c.IsOpen = true;
        // Series k gets f[k](0) to f[k](n - 1); an empty string back means the data was accepted.
        Assert.Equal("", c.PopulateSeries(f.Select(g => Enumerable.Range(0, n).Select(g).ToList()).ToList()));
        return c;
    }

    static Bitmap Draw(Control c)
    {
        var bmp = new Bitmap(c.Width, c.Height);
        c.DrawToBitmap(bmp, new Rectangle(0, 0, c.Width, c.Height));
        return bmp;
    }

    /// <summary>
    /// Compares ARGB values because Color equality also compares names, so a named color never
    /// equals a pixel read back by GetPixel.
    /// </summary>
    static bool Is(Bitmap b, int x, int y, Color c) => b.GetPixel(x, y).ToArgb() == c.ToArgb();

    /// <summary>
    /// Right and Bottom are exclusive, so Rectangle(430, 40, 1, 300) scans only column 430, rows 40
    /// to 339.
    /// </summary>
    static List<Point> Find(Bitmap b, Rectangle r, Func<Color, bool> match)
    {
        var found = new List<Point>();
        for (int x = r.Left; x < r.Right; x++)
            for (int y = r.Top; y < r.Bottom; y++)
                if (match(b.GetPixel(x, y))) found.Add(new Point(x, y));
        return found;
    }

    /// <summary>
    /// Runs up to times rounds of message handling plus a 20 ms sleep and stops early once done
    /// holds; Pump(10, () =&gt; false) just waits about 200 ms.
    /// </summary>
    static void Pump(int times, Func<bool> done)
    {
        for (int i = 0; i < times && !done(); i++)
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
    }

    /// <summary>
    /// Near white picks out text against the black ground and the colored curves.
    /// </summary>
    static bool Bright(Color c) => c.R > 200 && c.G > 200 && c.B > 200;

    [Fact]
    public void TwoSeriesOnTwoAxesDrawEachCurveInItsRowWithYLabelsGridStripAndFooter()
    {
        // A constant 5 on axis 0 and a constant -5 on axis 1 give one flat line in each row.
        var c = Filled(300, 2, i => 5, i => -5);
        var bmp = Draw(c);
        // Rows: (400 - 40 - 60 - 8) / 2 = 146 high, at 40 and 194.
        var lime = Find(bmp, new Rectangle(60, 40, 740, 300), p => p.ToArgb() == Color.Lime.ToArgb());
        var yellow = Find(bmp, new Rectangle(60, 40, 740, 300), p => p.ToArgb() == Color.Yellow.ToArgb());
        Assert.NotEmpty(lime);
        Assert.NotEmpty(yellow);
        // 185 is 40 + 146 - 1, the last pixel of row one; the second row starts 8 px lower, at
        // 194.
        Assert.All(lime, p => Assert.InRange(p.Y, 40, 185));
        Assert.All(yellow, p => Assert.InRange(p.Y, 194, 339));
        // With one item per pixel, the 300 samples run from the plot's left edge at 60 to x 359.
        Assert.Contains(lime, p => p.X == 359);
        Assert.True(Is(bmp, 160, 100, c.GridColor));
        // The Y labels sit left of the plot, in x 0 to 57.
        Assert.NotEmpty(Find(bmp, new Rectangle(0, 40, 58, 300), Bright));
        // Footer text lies below the strip, in y 370 to 389.
        Assert.NotEmpty(Find(bmp, new Rectangle(60, 370, 400, 20), Bright));
        Color strip = bmp.GetPixel(700, 350);
        // The strip's tint is checked by its channel relations rather than an exact color.
        Assert.True(strip.R > 10 && Math.Abs(strip.R - strip.B) <= 2 && strip.G < strip.R);
        // The series labels in their tints in the top head.
        Assert.NotEmpty(Find(bmp, new Rectangle(80, 0, 720, 40), p => p.ToArgb() == Color.Lime.ToArgb()));
        Assert.NotEmpty(Find(bmp, new Rectangle(80, 0, 720, 40), p => p.ToArgb() == Color.Yellow.ToArgb()));
    }

    [Fact]
    public void ArrangeItemsLaysOutFromTheShowFlagsAndSpacesYLabelsALineApart()
    {
        var c = new Probe { Size = new Size(800, 400) };
        Assert.Equal(new[] { 40, 60, 60 }, c.Margins);
        c.ShowTopHead = false;
        c.ShowLeftHead = false;
        c.ShowBottomHead = false;
        // With every head hidden, only the 20 px scroll strip stays at the bottom.
        Assert.Equal(new[] { 0, 0, 20 }, c.Margins);
        c.ShowHorizontalScrollBar = false;
        c.ShowBottomHead = true;
        // Without the strip, the bottom head alone takes 40 px.
        Assert.Equal(40, c.Margins[2]);

        // Labels fall on whole numbers inside the limits (1000.5 gives 1000 and -20.5 gives -20),
        // and DigitCount is 4, the width of 1000.
        c.SetAxisLimits(0, 1000.5, -20.5);
        Limits2 axis = c.Axes[0];
        Assert.Equal(new[] { 1000, -20, 4 }, new[] { axis.TopLabel, axis.BottomLabel, c.Digits });
        // Labels are at least one text line apart and, stepping 1-2-5, under 2.5 lines.
        double spacing = axis.LabelInterval * 359 / 1021d;
        Assert.InRange(spacing, c.Font.Height, 2.5 * c.Font.Height);
        // Here one unit spans far more than 2.5 lines, yet the interval doesn't go below 1.
        c.SetAxisLimits(0, 0.5, -0.5);
        Assert.Equal(1u, axis.LabelInterval);
    }

    [Fact]
    public void CurvesAreStraightOrStairsClippedToTheRowAndHiddenWhenDisabledWithXValuesBesideTicks()
    {
        // Two items per series: lime as a line and yellow as stairs, each from 8 to -8; red from 0
        // to -1e12; and cyan, flat at 0 and then hidden.
        var c = Filled(2, 1, i => i == 0 ? 8 : -8, i => i == 0 ? 8 : -8, i => i == 0 ? 0 : -1e12, i => 0);
        c.SetSeriesStyle(1, LineShape.Stairs);
        c.SetSeriesVisible(3, false);
        c.FitToWidth();
        var bmp = Draw(c);
        // Two items at the plot's edges; at x 430, 8 is at y 70, the middle at 190.
        var lime = Find(bmp, new Rectangle(430, 40, 1, 300), p => p.ToArgb() == Color.Lime.ToArgb());
        // The straight line from 8 to -8 passes the middle, y 190, halfway across.
        Assert.Contains(lime, p => Math.Abs(p.Y - 190) <= 2);
        // Stairs hold 8 until the second item, so column 430 has yellow only at y 70.
        Assert.Equal(new[] { 70 }, Find(bmp, new Rectangle(430, 40, 1, 300), p => p.ToArgb() == Color.Yellow.ToArgb()).Select(p => p.Y));
        // The drop to -1e12 leaves the row downward and stops at its edge.
        Assert.NotEmpty(Find(bmp, new Rectangle(60, 191, 10, 149), p => p.ToArgb() == Color.Red.ToArgb()));
        // No red appears above the middle, where the line starts at 0.
        Assert.Empty(Find(bmp, new Rectangle(60, 40, 10, 150), p => p.ToArgb() == Color.Red.ToArgb()));
        Assert.Empty(Find(bmp, new Rectangle(60, 341, 10, 19), p => p.R > 150 && p.G < 100));
        // Series 3 was hidden with SetSeriesVisible, so no cyan appears anywhere in the plot.
        Assert.Empty(Find(bmp, new Rectangle(60, 40, 740, 300), p => p.ToArgb() == Color.Cyan.ToArgb()));
        // This footer area beside an x tick is where an x value is written.
        var xValues = new Rectangle(161, 349, 40, 14);
        Assert.NotEmpty(Find(bmp, xValues, Bright));
        c.ShowXLabels = false;
        // Turning ShowXLabels off clears that text on the next draw.
        Assert.Empty(Find(Draw(c), xValues, Bright));
    }

    [Fact]
    public void HoverBuildsTheValueBoxForTheItemUnderThePointerAndPaintsItWhenShown()
    {
        var c = Filled(100, 1, i => i * 1.5);
        // With the grid off, the plot is black apart from the curve, so the value-box pixel stands
        // out.
        c.ShowGrid = false;
        // Reading Handle creates the window handle before any pointer event is sent.
        var handle = c.Handle;
        // x 70 is 10 px into the plot, so with one item per pixel it hits item 10, whose value is
        // 10 * 1.5 = 15.
        c.Mouse("move", MouseButtons.None, 70, 205);
        // The same list object is checked again at the end, which shows that the control clears it
        // in place rather than replacing it.
        var rows = (List<Annotation>)typeof(ChartControl).GetField("ValueBoxRows", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c);
        Assert.Contains(rows, r => r.HasSwatch && r.Text.Contains("series number 0") && r.Text.EndsWith("15"));
        // A pixel inside the value box is checked by channel ranges.
        Color box = Draw(c).GetPixel(83, 227);
        Assert.True(box.R > 60 && box.R < 90 && box.G > 40 && box.G < 60);
        c.ShowValuesOnHover = false;
        // With ShowValuesOnHover off, the same pixel shows the black ground, so the box is painted
        // only when it is enabled.
        Assert.True(Is(Draw(c), 83, 227, Color.Black));
        // y 390 is in the footer, below the plot, so no item is under the pointer and the rows are
        // emptied.
        c.Mouse("move", MouseButtons.None, 70, 390);
        Assert.Empty(rows);
    }

    [Fact]
    public void ThumbLightsUnderThePointerAndFollowsALeftDrag()
    {
        var c = Filled(2000, 1, i => 0);
        Assert.True(Is(Draw(c), 500, 350, c.ScrollThumbColor));
        c.Mouse("move", MouseButtons.None, 500, 350);
        // Hovering over the thumb switches it to ScrollThumbHighlightColor.
        Assert.True(Is(Draw(c), 500, 350, c.ScrollThumbHighlightColor));
        int first = c.First;
        c.Drag(MouseButtons.Left, 500, 350, 400, 350);
        // 100 px of track over a 2000 px range is about 428 items.
        Assert.InRange(first - c.First, 420, 436);
        // After the button is released, the thumb under x 400 is drawn in its normal color, not
        // the highlight.
        Assert.True(Is(Draw(c), 400, 350, c.ScrollThumbColor));
        // 100 items fit in the 740 px, so a drag on the strip scrolls nothing.
        c = Filled(100, 1, i => 0);
        c.Drag(MouseButtons.Left, 500, 350, 400, 350);
        Assert.Equal(0, c.First);
    }

    [Fact]
    public void LeftDragPansTimeAndTheRowsAxisAndFromTheLeftHeadTheAxisUnderThePointer()
    {
        var c = Filled(2000, 1, i => 0);
        int first = c.First;
        c.Drag(MouseButtons.Left, 400, 100, 450, 130);
        // Dragging right by 50 px shows earlier data, one item per pixel, so First falls by 50.
        Assert.Equal(first - 50, c.First);
        // Dragging down 30 px raises the limits by 30 px worth of the 20-unit range over 299 px,
        // about 2.007.
        Assert.Equal(10 + 30 * 20 / 299d, c.Axes[0].UpperLimit, 9);
        c.Drag(MouseButtons.Left, 30, 100, 30, 70);
        // Starting in the left head at x 30, dragging up 30 px moves that axis back by the same
        // amount, to exactly plus and minus 10.
        Assert.Equal(10, c.Axes[0].UpperLimit, 9);
        Assert.Equal(-10, c.Axes[0].LowerLimit, 9);
        c.AllowHorizontalPan = false;
        c.AllowVerticalPan = false;
        c.Drag(MouseButtons.Left, 400, 100, 450, 130);
        // With both pan flags off, the same drag changes neither First nor the limits.
        Assert.Equal(first - 50, c.First);
        Assert.Equal(10, c.Axes[0].UpperLimit, 9);
    }

    [Fact]
    public void RightDragMarksTheRangeAndRaisesSelectionChangedWidenedWhenItemsAreGrouped()
    {
        var c = Filled(100, 1, i => 0);
        var got = new List<int[]>();
        c.SelectionChanged += (s, a, b) => got.Add(new[] { a, b });
        c.Mouse("down", MouseButtons.Right, 90, 100);
        // Pressing at x 90 and moving to 70 marks items 10 to 30.
        c.Mouse("move", MouseButtons.Right, 70, 100);
        Color band = Draw(c).GetPixel(80, 150);
        // The band is a gray, with equal nonzero channels, over the black ground.
        Assert.True(band.R > 0 && band.R == band.G && band.G == band.B);
        c.Mouse("up", MouseButtons.Right, 70, 100);
        // Releasing the button removes the band.
        Assert.True(Is(Draw(c), 80, 150, Color.Black));

        c.AutoFitX = true;
        // PopulateSeries appends to the 100 samples already held, giving the 3000 that the next
        // comment counts.
        c.PopulateSeries(new List<List<double>> { Enumerable.Repeat(1d, 2900).ToList() });
        c.Drag(MouseButtons.Right, 70, 100, 90, 100);
        // 3000 samples over 740 px give LabelStep 5: display items 10 and 30 become 50 and 159.
        Assert.Equal(new[] { new[] { 10, 30 }, new[] { 50, 159 } }, got);
    }

    [Fact]
    public void ArrangeItemsFromAnotherThreadLaysOutBeforeTheHandleAndAfterItRepaintsOnceOnTheControlsThread()
    {
        var c = new Probe { Dock = DockStyle.Fill };
        // The setter runs off the control's thread while no handle exists, so the layout is
        // updated right there.
        var worker = new Thread(() => c.ShowTopHead = false);
        worker.Start();
        worker.Join();
        Assert.Equal(0, c.Margins[0]);
        // Setting a layout flag didn't create the handle as a side effect.
        Assert.False(c.IsHandleCreated);

        using (var form = new Form { Size = new Size(500, 300) })
        {
            form.Controls.Add(c);
            c.AddSeries("s", Color.Lime);
            c.IsOpen = true;
            form.Show();
            // Lets the form lay out and paint before the handlers are attached, so startup
            // repaints are not counted.
            Pump(10, () => false);
            // Invalidated is raised on the thread that invalidates, Paint where it paints.
            var seen = new List<int>();
            c.Invalidated += (s, e) => seen.Add(Thread.CurrentThread.ManagedThreadId);
            c.Paint += (s, e) => seen.Add(-Thread.CurrentThread.ManagedThreadId);
            var results = new List<string>();
            // Twenty calls from the worker, each passing one value; every call must return an
            // empty string.
            worker = new Thread(() => { for (int k = 0; k < 20; k++) results.Add(c.PopulateSeries(new List<List<double>> { new List<double> { k } })); });
            worker.Start();
            worker.Join();
            Assert.All(results, r => Assert.Equal("", r));
            // Once refreshTimer has committed the last version, only the last of the 20 posted
            // repaints has something new to show.
            FieldInfo committed = typeof(ChartControl).GetField("lastSyncVersion", BindingFlags.NonPublic | BindingFlags.Instance);
            // Waits up to 500 rounds of 20 ms for the committed version to reach 20, the count of
            // calls made.
            for (int i = 0; i < 500 && (ulong)committed.GetValue(c) < 20; i++) Thread.Sleep(20);
            Pump(100, () => seen.Any(id => id < 0));
            int ui = Thread.CurrentThread.ManagedThreadId;
            // Exactly one Invalidated on the UI thread: the 20 updates end in one repaint.
            Assert.Equal(1, seen.Count(id => id == ui));
            // No event came from the worker's thread, and Invalidated was seen before Paint.
            Assert.Equal(new[] { ui, -ui }, seen.Distinct());
        }
    }

    [Fact]
    public void PopulateSeriesRefusesBadInputAndAClosedChartStoresNothing()
    {
        var c = Filled(3, 2, i => i, i => i);
        List<double> L(params double[] v) => v.ToList();
        // An empty outer list.
        Assert.Equal("Error 1", c.PopulateSeries(new List<List<double>>()));
        // An empty inner list.
        Assert.Equal("Error 2", c.PopulateSeries(new List<List<double>> { L(), L(1) }));
        // One list for two series.
        Assert.Equal("Error 3", c.PopulateSeries(new List<List<double>> { L(1) }));
        // Lists of different lengths.
        Assert.Equal("Error 4", c.PopulateSeries(new List<List<double>> { L(1), L(1, 2) }));
        // Two labels for one sample per series.
        Assert.Equal("Error 6", c.PopulateSeries(new List<List<double>> { L(1), L(2) }, new List<string> { "a", "b" }));
        c.IsOpen = false;
        // A closed chart returns an empty string but keeps its old 3 samples and 3 labels.
        Assert.Equal("", c.PopulateSeries(new List<List<double>> { L(1), L(2) }));
        Assert.Equal(3, c.SeriesList[1].Samples.Count);
        Assert.Equal(3, c.Labels.Count);
    }

    [Fact]
    public void AutoFitXGroupsMoreSamplesThanPixelsIntoMinMaxPairsInTimeOrder()
    {
        var c = new Probe { Size = new Size(800, 400), AutoFitX = true, IsOpen = true };
        c.AddSeries("s", Color.Lime);
        // Groups of 10: even groups peak before their trough, odd ones after.
        c.PopulateSeries(new List<List<double>> { Enumerable.Range(0, 3000).Select(i => (i / 10 % 2 == 0 ? 1 : -1) * (i % 10 == 3 ? 100d : i % 10 == 7 ? -100d : 0d)).ToList() });
        // As in the selection test, 3000 samples on 740 px give 5 samples per point, so 300 groups
        // of 10 each give a min and a max, 600 points in all.
        Assert.Equal(600, c.SeriesList[0].Points.Count);
        // Group 0 gives 100 then -100 and group 1 gives -100 then 100, in the order the samples
        // came.
        Assert.Equal(new double[] { 100, -100, -100, 100 }, c.SeriesList[0].Points.Take(4));
        Assert.Equal(599, c.Last - c.First);
    }

    [Fact]
    public void AutoFitYExpandsAWideDataRangeAndShiftsANarrowOne()
    {
        var c = new Probe { Size = new Size(800, 400), AutoFitY = true, IsOpen = true, ChannelCount = 2 };
        c.AddSeries("a", Color.Lime, LineShape.Line, true, 0);
        c.AddSeries("b", Color.Yellow, LineShape.Line, true, 1);
        c.SetAxisLimits(1, 120, 0);
        c.PopulateSeries(new List<List<double>> { new List<double> { 0, 100 }, new List<double> { 30, 110 } });
        // Axis 0 data, 0 to 100, spreads past each end by a quarter of its span, giving 125 and
        // -25; axis 1 keeps its 120-unit height centered on its data middle, 70, giving 130 and
        // 10.
        Assert.Equal(new double[] { 125, -25, 130, 10 }, new[] { c.Axes[0].UpperLimit, c.Axes[0].LowerLimit, c.Axes[1].UpperLimit, c.Axes[1].LowerLimit });
    }

    [Fact]
    public void WheelZoomsTheAxisUnderThePointerAndTimeOverTheStrip()
    {
        var c = Filled(1000, 1, i => 0);
        c.Mouse("wheel", MouseButtons.None, 300, 100, 120);
        // One notch in divides the limits by 1.2, taking the top from 10 to about 8.333.
        Assert.Equal(10 / 1.2, c.Axes[0].UpperLimit, 9);
        c.Mouse("wheel", MouseButtons.None, 300, 100, -120);
        // A notch out multiplies them back, returning the bottom to -10.
        Assert.Equal(-10, c.Axes[0].LowerLimit, 9);
        // The wheel over the plot leaves time alone: 740 items still fill 740 px.
        Assert.Equal(739, c.Last - c.First);
        c.Mouse("wheel", MouseButtons.None, 300, 350, 120);
        // Over the strip, the same notch about halves the visible items and leaves the axis alone.
        Assert.InRange(c.Last - c.First, 369, 371);
        Assert.Equal(10, c.Axes[0].UpperLimit, 9);
    }

    [Fact]
    public void CtrlAFitsTimeAndValuesOnlyWhenAllowed()
    {
        var c = Filled(100, 1, i => i);
        var key = new KeyEventArgs(Keys.A | Keys.Control);
        c.AllowCtrlAFit = false;
        c.Key(key);
        // When fitting isn't allowed, the key is left unhandled for other handlers.
        Assert.False(key.Handled);
        c.AllowCtrlAFit = true;
        c.Key(key);
        Assert.True(key.Handled);
        Assert.Equal(new[] { 0, 99 }, new[] { c.First, c.Last });
        // Data from 0 to 99 has middle 49.5 and span 99, so the limits reach a quarter span past
        // each end: 49.5 ± 74.25.
        Assert.Equal(new[] { 123.75, -24.75 }, new[] { c.Axes[0].UpperLimit, c.Axes[0].LowerLimit });
    }

    [Fact]
    public void ChannelCountGrowsShrinksAndRefusesZeroAndAddSeriesFallsBack()
    {
        var c = new Probe();
        Limits2 first = c.Axes[0];
        c.ChannelCount = 3;
        Assert.Equal(3, c.Axes.Count);
        c.ChannelCount = 2;
        // Shrinking drops only the extra axis; the remaining two are the same objects as before.
        Assert.Equal(new[] { first, c.Axes[1] }, c.Axes);
        Assert.Throws<ArgumentOutOfRangeException>(() => c.ChannelCount = 0);

        var added = new List<string>();
        c.SeriesAdded += (s, e) => added.Add(e.Text + "@" + e.Index);
        c.AddSeries("a", Color.Red, LineShape.Line, true, 1);
        // Axis 2 doesn't exist with two channels, so the series falls back to axis 0.
        c.AddSeries("", Color.Red, LineShape.Line, true, 2);
        // An empty label is replaced by the text from Module.ca followed by the series index.
        Assert.Equal(new[] { "a", Module.ca<string>(117690296) + "1" }, c.SeriesList.Select(s => s.Label));
        Assert.Equal(new[] { 1, 0 }, c.SeriesList.Select(s => s.AxisIndex));
        // SeriesAdded carries the label as passed, which is empty for the second series, along
        // with its index in the list.
        Assert.Equal(new[] { "a@0", "@1" }, added);
    }

    [Fact]
    public void RemovingTheLastSeriesOrResettingTheViewClearsTheData()
    {
        var c = Filled(50, 1, i => i, i => -i);
        string removed = null;
        int views = 0;
        c.SeriesRemoved += (s, e) => removed = e.Text;
        c.RemoveSeriesAt(0);
        Assert.Equal("series number 0", removed);
        // Labels stay while any series remains.
        Assert.Equal(50, c.Labels.Count);
        c.RemoveSeriesAt(0);
        Assert.Empty(c.Labels);
        // Removing the last series clears the labels and leaves Last at -1, the empty value.
        Assert.Equal(-1, c.Last);

        c = Filled(50, 1, i => i);
        c.ViewChanged += s => views++;
        c.ResetView();
        Assert.Equal(new[] { 0, 0, 0, -1 }, new[] { c.SeriesList.Count, c.Labels.Count, c.First, c.Last });
        // ResetView raises ViewChanged exactly once.
        Assert.Equal(1, views);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AddingDataThatRebuildsTheSeriesWhileAResetRunsOnAnotherThreadDoesNotDeadlock(bool oneSample)
    {
        var c = new Probe { Size = new Size(800, 400), AutoFitX = true, IsOpen = true };
        c.AddSeries("s", Color.Lime);
        // Background threads, so that a hung thread can't keep the test process alive.
        var adder = new Thread(() => { if (oneSample) c.AddSample(new List<double> { 1 }); else c.PopulateSeries(new List<List<double>> { new List<double> { 1, 2 } }); }) { IsBackground = true };
        var reset = new Thread(c.ClearSamples) { IsBackground = true };
        // Holding the series lock stops the adder at its layout step, then the reset starts.
        lock (c.SeriesList)
        {
            foreach (var t in new[] { adder, reset })
            {
                t.Start();
                // Waits up to 250 rounds of 20 ms for each thread to block, so the adder is
                // waiting before the reset starts.
                for (int i = 0; i < 250 && (t.ThreadState & ThreadState.WaitSleepJoin) == 0; i++) Thread.Sleep(20);
            }
        }
        // After the lock is released, each thread must finish within 5 s.
        Assert.True(adder.Join(5000) && reset.Join(5000));
    }

    [Fact]
    public void AddSampleAppendsOneSamplePerSeriesAndRefusesAMismatch()
    {
        var c = Filled(3, 1, i => i, i => -i);
        // One value per series, here two, plus the item's label; an empty string means it was
        // accepted.
        Assert.Equal("", c.AddSample(new List<double> { 7, -7 }, "x"));
        Assert.Equal(new double[] { 0, 1, 2, 7 }, c.SeriesList[0].Points);
        Assert.Equal(new double[] { 0, -1, -2, -7 }, c.SeriesList[1].Points);
        Assert.Equal("x", c.Labels[3]);
        // One value for two series is refused with this message, and nothing is appended.
        Assert.Equal("Dimension error B and Out_Data.Count!", c.AddSample(new List<double> { 1 }));
        Assert.Equal(4, c.SeriesList[0].Samples.Count);
    }
}
