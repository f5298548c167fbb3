/// <summary>
/// Plain field container; UpperLimit and LowerLimit start from the shared Limits constants.
/// </summary>
public class Limits2
{
	public double UpperLimit = Limits.PlusTen;

	public double LowerLimit = Limits.MinusTen;

	public uint LabelInterval;

	public double Amplitude;

	public int TopLabel;

	public int BottomLabel;

	public uint Mask;
}
