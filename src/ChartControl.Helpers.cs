/*
 * Recomputes the chart's point spacing and vertical axis limits from the current samples. It also
 * holds thin static wrappers around framework calls, plus the event-argument, delegate and enum
 * types the control exposes. RecalculateLayout sets the spacing under a lock on SeriesList, resets
 * scrolling, then calls RebuildSeries. FitAxesToData widens or slides each axis so that the
 * enabled series assigned to it stay inside its middle band.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

public partial class ChartControl : Control
{
	/// <summary>
	/// Chooses between two modes from sampleCount and ContentWidth. With more samples than pixels,
	/// points sit one pixel apart and LabelStep thins the labels. With fewer samples, ItemInterval
	/// spreads the points across the width. With grow set, the dense case raises the current
	/// LabelStep by about ten percent instead of recomputing it.
	/// </summary>
	private void RecalculateLayout(bool grow = false)
	{
		lock (SeriesList)
		{
			if (sampleCount > ContentWidth)
			{
				ItemInterval = 1;
				if (grow)
				{
					// Example: a LabelStep of 4 becomes ceil(4.4) = 5, and ceil(1.1) still lifts 1
					// to 2, so a positive step always rises.
					LabelStep = (int)Math.Ceiling(LabelStep * 1.1);
				}
				else
				{
					// Example: 1000 samples over 300 pixels gives ceil(3.33) = 4.
					LabelStep = (int)Math.Ceiling((double)sampleCount / (double)ContentWidth);
				}
			}
			else if (sampleCount != ContentWidth)
			{
				LabelStep = 1;
				// No point or a single point would make the divisor negative or zero.
				if (ContentWidth != 1 && sampleCount > 1L)
				{
					// Floor keeps the last point within the width: 11 samples over 301 pixels give
					// floor(300 / 10) = 30 pixels between points.
					ItemInterval = (int)Math.Floor((ContentWidth - 1d) / (sampleCount - 1L));
				}
				else
				{
					ItemInterval = 1;
				}
			}
			else
			{
				ItemInterval = 1;
				LabelStep = 1;
			}
			// A change of spacing makes the old scroll position meaningless, so scrolling restarts
			// before the series are rebuilt inside the same lock.
			ScrollOffset = 0L;
			RebuildSeries();
		}
	}

	/// <summary>
	/// For each axis, takes the highest Maximum and lowest Minimum over its enabled series. It
	/// moves the axis limits only when the data crowds the axis: a data span above two thirds of
	/// the axis widens it, and data past the 1/6 or 5/6 marks slides it. Apart from the final
	/// clamp, the axis span never shrinks here.
	/// </summary>
	private void FitAxesToData()
	{
		for (int axisIndex = 0; axisIndex < Axes.Count; axisIndex++)
		{
			double upper = 0d;
			double lower = 0d;
			bool first = true;
			for (int seriesIndex = 0; seriesIndex < SeriesList.Count; seriesIndex++)
			{
				Series series = SeriesList[seriesIndex];
				if (series.AxisIndex != axisIndex)
				{
					continue;
				}
				// The first enabled series seeds the bounds. After that, upper keeps the largest
				// Maximum and lower keeps the smallest Minimum.
				if (first)
				{
					if (series.Enabled)
					{
						upper = series.Maximum;
						lower = series.Minimum;
						first = false;
					}
				}
				else if (series.Enabled)
				{
					if (upper < series.Maximum)
					{
						upper = series.Maximum;
					}
					if (lower > series.Minimum)
					{
						lower = series.Minimum;
					}
				}
			}
			// No enabled series sits on this axis, so there are no bounds to fit and its limits
			// stay as they are.
			if (first)
			{
				continue;
			}

			// Bounds are clamped to plus or minus int.MaxValue, and the opposite bound follows if
			// it would cross.
			if (upper >= int.MaxValue)
			{
				upper = int.MaxValue;
				if (lower > upper)
				{
					lower = upper;
				}
			}
			if (lower <= -int.MaxValue)
			{
				lower = -int.MaxValue;
				if (upper < lower)
				{
					upper = lower;
				}
			}

			Limits2 axis = Axes[axisIndex];
			// The new span is 1.5 times the data span, centred on the data. Example: data 0 to 100
			// on an axis 0 to 120 exceeds 80, so the span becomes 150 and the limits become -25 to
			// 125.
			if (upper - lower > (axis.UpperLimit - axis.LowerLimit) * 2d / 3d)
			{
				double dataRange = upper - lower;
				double expandedRange = dataRange * 3d / 2d;
				axis.UpperLimit = upper + (expandedRange - dataRange) / 2d;
				axis.LowerLimit = axis.UpperLimit - expandedRange;
			}
			else
			{
				double upperThreshold = axis.LowerLimit + (axis.UpperLimit - axis.LowerLimit) * 5d / 6d;
				double lowerThreshold = axis.LowerLimit + (axis.UpperLimit - axis.LowerLimit) * 1d / 6d;
				// Keeps the span and recentres the axis on the data. Example: axis 0 to 600, data
				// 450 to 550; 550 passes the 5/6 mark at 500, so the upper limit becomes 550 +
				// (600 - 100) / 2 = 800 and the lower limit 200.
				if (upper > upperThreshold)
				{
					double dataRange = upper - lower;
					double axisRange = axis.UpperLimit - axis.LowerLimit;
					axis.UpperLimit = upper + (axisRange - dataRange) / 2d;
					axis.LowerLimit = axis.UpperLimit - axisRange;
				}
				else if (lower < lowerThreshold)
				{
					// Same recentring, anchored on the low bound when the data falls below the 1/6
					// mark.
					double dataRange = upper - lower;
					double axisRange = axis.UpperLimit - axis.LowerLimit;
					axis.LowerLimit = lower - (axisRange - dataRange) / 2d;
					axis.UpperLimit = axis.LowerLimit + axisRange;
				}
			}

			// The shifts above can push the limits past the int range again, so they are clamped
			// once more; this can narrow the span.
			if (axis.UpperLimit >= int.MaxValue)
			{
				axis.UpperLimit = int.MaxValue;
			}
			if (axis.LowerLimit <= -int.MaxValue)
			{
				axis.LowerLimit = -int.MaxValue;
			}
		}
	}

	protected override void Dispose(bool disposing)
	{
		// Disposes the component container only on an explicit Dispose, not from a finalizer, then
		// lets Control release its own resources.
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeChart()
	{
		// ResumeLayout(false) applies the default 600 by 300 size without forcing an immediate
		// layout pass.
		SuspendLayout();
		Size = new Size(600, 300);
		ResumeLayout(false);
	}

	private void RaiseAxisTooMuch()
	{
		// Reports AxisTooMuch, the only value AxisEvent defines, to the dataChanged handler.
		dataChanged.Invoke(this, ChartControl.AxisEvent.AxisTooMuch);
	}

	internal static Delegate CombineDelegates(Delegate first, Delegate second)
	{
		return Delegate.Combine(first, second);
	}

	internal static Delegate RemoveDelegate(Delegate source, Delegate value)
	{
		return Delegate.Remove(source, value);
	}

	internal static void InitializeArrayFromHandle(Array array, RuntimeFieldHandle fieldHandle)
	{
		RuntimeHelpers.InitializeArray(array, fieldHandle);
	}

	internal static object CreateObject()
	{
		return new object();
	}

	internal static Font CreateFont(string familyName, float emSize, GraphicsUnit unit)
	{
		return new Font(familyName, emSize, unit);
	}

	internal void SetFont(Font font)
	{
		base.Font = font;
	}

	internal static void SetBackColor(Control control, Color color)
	{
		control.BackColor = color;
	}

	/// <summary>
	/// Monitor.Enter sets lockTaken to true only once the lock is held; ExitLock should follow only
	/// in that case, because exiting a monitor the thread does not hold throws
	/// SynchronizationLockException.
	/// </summary>
	internal static void EnterLock(object lockObject, ref bool lockTaken)
	{
		Monitor.Enter(lockObject, ref lockTaken);
	}

	internal static void ExitLock(object lockObject)
	{
		Monitor.Exit(lockObject);
	}

	internal Font GetFont()
	{
		return base.Font;
	}

	internal static ArgumentOutOfRangeException NewArgumentOutOfRange(string paramName)
	{
		return new ArgumentOutOfRangeException(paramName);
	}

	internal static int GetWidth(Control control)
	{
		return control.Width;
	}

	internal static Point GetMouseLocation(MouseEventArgs args)
	{
		return args.Location;
	}

	internal static int GetHeight(Control control)
	{
		return control.Height;
	}

	internal static bool FocusControl(Control control)
	{
		return control.Focus();
	}

	internal static MouseButtons GetMouseButton(MouseEventArgs args)
	{
		return args.Button;
	}

	internal static Keys GetModifierKeys()
	{
		return Control.ModifierKeys;
	}

	internal static int GetWheelDelta(MouseEventArgs args)
	{
		return args.Delta;
	}

	/// <summary>
	/// Math.Round rounds halves to even by default, so 2.5 gives 2 and 3.5 gives 4.
	/// </summary>
	internal static double RoundValue(double value)
	{
		return Math.Round(value);
	}

	internal static Keys GetKeyData(KeyEventArgs args)
	{
		return args.KeyData;
	}

	internal static void SetHandled(KeyEventArgs args, bool handled)
	{
		args.Handled = handled;
	}

	internal static Graphics GetGraphics(PaintEventArgs args)
	{
		return args.Graphics;
	}

	internal static Thread CreateThread(ThreadStart start)
	{
		return new Thread(start);
	}

	internal static void StartThread(Thread thread)
	{
		thread.Start();
	}

	/// <summary>
	/// Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on .NET Core and
	/// later, so the bytes depend on the runtime.
	/// </summary>
	internal static Encoding GetDefaultEncoding()
	{
		return Encoding.Default;
	}

	internal static byte[] ToBytes(Encoding encoding, string text)
	{
		return encoding.GetBytes(text);
	}

	internal static Font GetControlFont(Control control)
	{
		return control.Font;
	}

	internal static int GetFontHeight(Font font)
	{
		return font.Height;
	}

	internal static double CeilingValue(double value)
	{
		return Math.Ceiling(value);
	}

	/// <summary>
	/// Math.Abs throws OverflowException for long.MinValue; AbsoluteInt does the same for
	/// int.MinValue.
	/// </summary>
	internal static long AbsoluteLong(long value)
	{
		return Math.Abs(value);
	}

	internal static string ConcatFour(string first, string second, string third, string fourth)
	{
		return first + second + third + fourth;
	}

	internal static string ConcatTwo(string first, string second)
	{
		return first + second;
	}

	internal static string ConcatAll(string[] values)
	{
		return string.Concat(values);
	}

	internal static float GetFontSize(Font font)
	{
		return font.Size;
	}

	internal static Pen CreatePen(Color color, float width)
	{
		return new Pen(color, width);
	}

	internal static void SetDashPattern(Pen pen, float[] pattern)
	{
		pen.DashPattern = pattern;
	}

	internal static void DrawLineSegment(Graphics graphics, Pen pen, Point start, Point end)
	{
		graphics.DrawLine(pen, start, end);
	}

	internal static void DisposeObject(IDisposable disposable)
	{
		disposable.Dispose();
	}

	internal static SolidBrush CreateBrush(Color color)
	{
		return new SolidBrush(color);
	}

	internal static void FillRect(Graphics graphics, Brush brush, Rectangle rectangle)
	{
		graphics.FillRectangle(brush, rectangle);
	}

	internal static void DrawText(Graphics graphics, string text, Font font, Brush brush, PointF location)
	{
		graphics.DrawString(text, font, brush, location);
	}

	internal static void FillPolygon(Graphics graphics, Brush brush, PointF[] points)
	{
		graphics.FillPolygon(brush, points);
	}

	internal static double FloorValue(double value)
	{
		return Math.Floor(value);
	}

	internal static double AbsoluteValue(double value)
	{
		return Math.Abs(value);
	}

	internal static int GetLength(string text)
	{
		return text.Length;
	}

	internal static int MaxOf(int first, int second)
	{
		return Math.Max(first, second);
	}

	internal static double PowerOf(double value, double exponent)
	{
		return Math.Pow(value, exponent);
	}

	internal static void InvalidateControl(Control control)
	{
		control.Invalidate();
	}

	internal static bool IsBold(Font font)
	{
		return font.Bold;
	}

	internal static Color GetBackColor(Control control)
	{
		return control.BackColor;
	}

	internal static Encoding GetAsciiEncoding()
	{
		return Encoding.ASCII;
	}

	internal static string DecodeBytes(Encoding encoding, byte[] bytes)
	{
		return encoding.GetString(bytes);
	}

	internal static Font CreateStyledFont(string familyName, float emSize, FontStyle style)
	{
		return new Font(familyName, emSize, style);
	}

	/// <summary>
	/// TextRenderer draws with GDI, while DrawText and DrawTextFormatted use GDI+ DrawString, so
	/// the same text can be placed slightly differently.
	/// </summary>
	internal static void DrawTextWithRenderer(IDeviceContext deviceContext, string text, Font font, Point location, Color color)
	{
		TextRenderer.DrawText(deviceContext, text, font, location, color);
	}

	internal static Pen CreatePenFromColor(Color color)
	{
		return new Pen(color);
	}

	internal static int AbsoluteInt(int value)
	{
		return Math.Abs(value);
	}

	internal static void DrawLineCoords(Graphics graphics, Pen pen, int x1, int y1, int x2, int y2)
	{
		graphics.DrawLine(pen, x1, y1, x2, y2);
	}

	internal static void DrawPolyline(Graphics graphics, Pen pen, Point[] points)
	{
		graphics.DrawLines(pen, points);
	}

	internal static string PadLeftWith(string text, int totalWidth, char paddingChar)
	{
		return text.PadLeft(totalWidth, paddingChar);
	}

	internal static StringFormat GetTypographicFormat()
	{
		return StringFormat.GenericTypographic;
	}

	internal static void DrawTextFormatted(Graphics graphics, string text, Font font, Brush brush, PointF location, StringFormat format)
	{
		graphics.DrawString(text, font, brush, location, format);
	}

	internal static FontFamily GetFontFamily(Font font)
	{
		return font.FontFamily;
	}

	internal static Font CreateFontFromFamily(FontFamily family, float emSize, FontStyle style, GraphicsUnit unit)
	{
		return new Font(family, emSize, style, unit);
	}

	internal static void SetBrushColor(SolidBrush brush, Color color)
	{
		brush.Color = color;
	}

	internal static string ReplaceText(string text, string oldValue, string newValue)
	{
		return text.Replace(oldValue, newValue);
	}

	internal static bool AreEqual(string first, string second)
	{
		// The == operator compares ordinally and accepts null on either side.
		return first == second;
	}

	/// <summary>
	/// Throws InvalidOperationException on an empty sequence. MinOfValues does the same.
	/// </summary>
	internal static double MaxOfValues(IEnumerable<double> values)
	{
		return Enumerable.Max(values);
	}

	internal static double MinOfValues(IEnumerable<double> values)
	{
		return Enumerable.Min(values);
	}

	/// <summary>
	/// Math.Log gives NaN for negative values and negative infinity for zero.
	/// </summary>
	internal static double LogarithmOf(double value, double newBase)
	{
		return Math.Log(value, newBase);
	}

	internal static void SuspendControlLayout(Control control)
	{
		control.SuspendLayout();
	}

	internal static void SetControlSize(Control control, Size size)
	{
		control.Size = size;
	}

	internal static void ResumeControlLayout(Control control, bool performLayout)
	{
		control.ResumeLayout(performLayout);
	}

	/// <summary>
	/// Describes one chart item by its text, fill colour and index; ItemRemovedHandler and
	/// LabelSelectedHandler both receive it.
	/// </summary>
	public class ItemRemovedEventArgs : EventArgs
	{
		public string Text;

		public Color FillColor;

		public int Index;

		public ItemRemovedEventArgs(string text, Color fillColor, int index)
		{
			Text = text;
			FillColor = fillColor;
			Index = index;
		}
	}

	public delegate void ItemRemovedHandler(object sender, ChartControl.ItemRemovedEventArgs e);

	public delegate void AxisEventHandler(object sender, ChartControl.AxisEvent e);

	public delegate void PanState(object sender);

	public delegate void LabelSelectedHandler(object sender, ChartControl.ItemRemovedEventArgs e);

	public enum AxisEvent
	{
		AxisTooMuch = 0
	}

	/// <summary>
	/// Passes the two row indices of a move, with the sender typed as ChartControl rather than
	/// object.
	/// </summary>
	public delegate void RowMovedHandler(ChartControl sender, int index1, int index2);
}
