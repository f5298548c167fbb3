/*
 * Declares a line-shape choice and shared numeric constants: int-range bounds as doubles, plus and
 * minus ten, bits per byte, and percentages.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

public enum LineShape { Line, Stairs }
public static class Limits
{
    /// <summary>
    /// Equals int.MaxValue as a double; the minimum bound is its negation, one above int.MinValue.
    /// </summary>
    public const double IntMaxBound = 2.147483647e+9d;
    public const double IntMinBound = -2.147483647e+9d;
    public const double PlusTen = 10;
    public const double MinusTen = -10;
    public const int ByteWidth = 8;
    public const uint MaxPercent = 100;
    public const uint HalfPercent = 50;
}
