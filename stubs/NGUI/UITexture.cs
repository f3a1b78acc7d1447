// Stands in for NGUI's UITexture: a widget showing a texture.
using UnityEngine;

public class UITexture : UIWidget
{
	private Texture _mainTexture;

	public Texture mainTexture
	{
		get { return _mainTexture; }
		set { _mainTexture = value; }
	}
}
