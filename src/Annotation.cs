using System.Drawing;

public class Annotation
{
	public string Text = "";

	public bool HasSwatch;

	public bool IsNearPointer = false;

	public Color Highlight = Color.White;

	/// <summary>
	/// isNearPointer is optional and defaults to false.
	/// </summary>
	public Annotation(string text, bool hasSwatch, Color highlight, bool isNearPointer = false)
	{
		Text = text;
		HasSwatch = hasSwatch;
		Highlight = highlight;
		IsNearPointer = isNearPointer;
	}
}
