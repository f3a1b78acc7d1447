// Stands in for NGUI's AnimatedAlpha: an alpha an animation drives, given to the widget on the
// same object each frame.
using UnityEngine;

public class AnimatedAlpha : MonoBehaviour
{
	public float alpha = 1f;

	private void LateUpdate()
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
		{
			Color c = widget.color;
			c.a = alpha;
			widget.color = c;
		}
	}
}
