// Stands in for NGUI's UIDragResize: lets dragging a handle resize a widget, never below the
// minimum size. Nothing is dragged here; the limits are kept.
using UnityEngine;

public class UIDragResize : MonoBehaviour
{
	public UIWidget target;
	public int minWidth = 100;
	public int minHeight = 100;
}
