// Stands in for NGUI's UIProgressBar: a bar filled to a value between 0 and 1; a change runs its
// onChange list.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	/// <summary>
	/// The bar whose onChange list is running.
	/// </summary>
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	private float _value = 1f;

	/// <summary>
	/// Clamped to 0..1.
	/// </summary>
	public float value
	{
		get { return _value; }
		set
		{
			float v = Mathf.Clamp(value, 0f, 1f);
			if (_value == v)
			{
				return;
			}
			_value = v;
			UIProgressBar previous = current;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = previous;
			}
		}
	}
}
