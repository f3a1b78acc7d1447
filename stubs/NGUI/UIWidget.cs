// Stands in for NGUI's UIWidget: a rectangle of the UI with a size in pixels and a tint.
using UnityEngine;

public class UIWidget : UIRect
{
	private int _width = 100;
	private int _height = 100;

	public Color color = Color.white;

	public int width
	{
		get { return _width; }
		set { _width = value; }
	}

	public int height
	{
		get { return _height; }
		set { _height = value; }
	}
}
