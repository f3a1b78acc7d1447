// Stands in for NGUI's UIButton: runs its onClick list when its object is clicked (UICamera sends
// it the OnClick message).
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	/// <summary>
	/// The button whose onClick list is running.
	/// </summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	private bool _interactive = true;

	/// <summary>
	/// A button reacts only while both the script and its interactivity are on.
	/// </summary>
	public bool isEnabled
	{
		get { return enabled && _interactive; }
		set { _interactive = value; }
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled)
		{
			return;
		}
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = null;
		}
	}
}
