// Stands in for NGUI's UIToggle: a checkbox; a click flips it and a change runs its onChange list.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	/// <summary>
	/// The toggle whose onChange list is running.
	/// </summary>
	public static UIToggle current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	private bool _value;

	public bool value
	{
		get { return _value; }
		set
		{
			if (_value == value)
			{
				return;
			}
			_value = value;
			UIToggle previous = current;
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

	private void OnClick()
	{
		if (enabled)
		{
			value = !value;
		}
	}
}
