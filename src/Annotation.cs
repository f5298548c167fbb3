using System.Drawing;

public class Annotation
{
	public string Text = "";

	public bool IsActive;

	public bool IsLocked = false;

	public Color Highlight = Color.White;

	/// <summary>
	/// isLocked is optional and defaults to false.
	/// </summary>
	public Annotation(string text, bool isActive, Color highlight, bool isLocked = false)
	{
		Text = text;
		IsActive = isActive;
		Highlight = highlight;
		IsLocked = isLocked;
	}
}
