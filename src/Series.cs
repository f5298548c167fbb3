using System.Collections.Generic;
using System.Drawing;

public class Series
{
	public List<double> XCoordinates;

	public List<double> Points;

	public List<double> Samples;

	public List<double> PendingSamples;

	public string Label;

	public Color Tint;

	public LineShape Style;

	public bool Enabled;

	public int AxisIndex;

	/// <summary>
	/// The largest and the smallest value stored; both stay 0.0 until assigned.
	/// </summary>
	public double Maximum;

	public double Minimum;
}
