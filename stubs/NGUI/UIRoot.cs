// Stands in for NGUI's UIRoot: the top of the UI, which scales it to the screen.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	/// <summary>
	/// The UI's height in virtual pixels whatever the screen's; 0 keeps one virtual pixel per
	/// screen pixel.
	/// </summary>
	public int manualHeight;

	/// <summary>
	/// Virtual pixels per screen pixel.
	/// </summary>
	public float pixelSizeAdjustment
	{
		get { return manualHeight > 0 && Screen.height > 0 ? (float)manualHeight / Screen.height : 1f; }
	}
}
