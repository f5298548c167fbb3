/*
 * Plain mutable state for an overlay: bounds, annotation list, drag flag and points, box and
 * pointer positions, and text color.
 */
using System.Collections.Generic;
using System.Drawing;

public class Overlay
{
	public Rectangle Bounds = Rectangle.Empty;

	public List<Annotation> Annotations = new List<Annotation>();

	public bool IsDragging;

	public Point StartPoint = Point.Empty;

	public Point EndPoint = Point.Empty;

	public Point BoxLocation = Point.Empty;

	public Point PointerLocation = Point.Empty;

	public Color TextColor = Color.White;
}
