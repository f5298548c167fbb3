public class Limits2
{
	/// <summary>
	/// Default window is symmetric, from -10 to 10.
	/// </summary>
	public double UpperLimit = 10.0;

	public double LowerLimit = -10.0;

	public uint Seed;

	public double Amplitude;

	public int Count;

	public int Step;

	public uint Mask;
}
