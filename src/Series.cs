using System.Collections.Generic;
using System.Drawing;

public class Series
{
	public List<double> XCoordinates;

	public List<double> YCoordinates;

	public List<double> XOffsets;

	public List<double> YOffsets;

	public string Label;

	public Color Tint;

	public LineShape Style;

	public bool Enabled;

	public int Index;

	/// <summary>
	/// Both limits stay 0.0 until assigned. Minimum holds the largest value stored and Maximum the
	/// smallest: PopulateSeries and AddSample write them so, and FitAxesToData reads them so.
	/// </summary>
	public double Minimum;

	public double Maximum;
}
