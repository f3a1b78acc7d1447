// Stands in for NGUI's UIPopupList: a drop-down of text items, each with optional data; choosing
// one (setting value) runs the onChange list.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	/// <summary>
	/// The list whose onChange list is running.
	/// </summary>
	public static UIPopupList current;

	public List<string> items = new List<string>();

	/// <summary>
	/// Data for the items, by the same index.
	/// </summary>
	public List<object> itemData = new List<object>();

	public List<EventDelegate> onChange = new List<EventDelegate>();

	private string _value;

	/// <summary>
	/// The chosen item's text. Choosing a different one runs onChange.
	/// </summary>
	public string value
	{
		get { return _value; }
		set
		{
			if (_value == value)
			{
				return;
			}
			_value = value;
			UIPopupList previous = current;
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

	/// <summary>
	/// The data of the chosen item, null if it has none.
	/// </summary>
	public object data
	{
		get
		{
			int index = items.IndexOf(_value);
			return index >= 0 && index < itemData.Count ? itemData[index] : null;
		}
	}

	public void Clear()
	{
		items.Clear();
		itemData.Clear();
	}
}
