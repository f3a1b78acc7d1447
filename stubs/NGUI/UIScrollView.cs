// Stands in for NGUI's UIScrollView: a clipped area whose content scrolls. Nothing is measured
// here, so the content always fits (no vertical movement) and the scroll position is a plain
// number from 0 (top) to 1 (bottom).
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	private float _verticalValue;

	/// <summary>
	/// Whether the content is taller than the view.
	/// </summary>
	public bool shouldMoveVertically
	{
		get { return false; }
	}

	/// <summary>
	/// The vertical scroll position, 0 at the top and 1 at the bottom.
	/// </summary>
	public float GetVerticalScrollingValue()
	{
		return _verticalValue;
	}

	/// <summary>
	/// Back to the top.
	/// </summary>
	public void ResetPosition()
	{
		_verticalValue = 0f;
	}

	/// <summary>
	/// A mouse wheel step: positive scrolls up, negative down; a step of 1 is a tenth of the way.
	/// </summary>
	public void Scroll(float delta)
	{
		_verticalValue = Mathf.Clamp(_verticalValue - delta * 0.1f, 0f, 1f);
	}
}
