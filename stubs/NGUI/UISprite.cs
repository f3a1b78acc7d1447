// Stands in for NGUI's UISprite: a widget showing a sprite of an atlas, chosen by name.
public class UISprite : UIWidget
{
	public string spriteName;
}
