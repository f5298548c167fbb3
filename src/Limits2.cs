public class Limits2
{
	/// <summary>
	/// Default window is symmetric, from -10 to 10.
	/// </summary>
	public double UpperLimit = 10.0;

	public double LowerLimit = -10.0;

	public uint LabelInterval;

	public double Amplitude;

	public int TopLabel;

	public int BottomLabel;

	public uint Mask;
}
