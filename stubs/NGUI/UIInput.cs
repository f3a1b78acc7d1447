// Stands in for NGUI's UIInput: a text field. It holds a value, takes typed characters through
// onValidate, has the focus while it is UICamera's selected object, and on submit runs onSubmit.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	/// <summary>
	/// Decides a typed character: the character to insert, or 0 to drop it.
	/// </summary>
	public delegate char OnValidate(string text, int charIndex, char addedChar);

	/// <summary>
	/// The input whose onChange or onSubmit list is running.
	/// </summary>
	public static UIInput current;

	/// <summary>
	/// The input that has the focus, or null.
	/// </summary>
	public static UIInput selection;

	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	public List<EventDelegate> onChange = new List<EventDelegate>();

	public OnValidate onValidate;

	private string _value = "";

	/// <summary>
	/// The text. Setting a different one runs onChange; onValidate is not asked.
	/// </summary>
	public string value
	{
		get { return _value; }
		set
		{
			string v = value ?? "";
			if (_value == v)
			{
				return;
			}
			_value = v;
			Run(onChange);
		}
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (value)
			{
				UICamera.selectedObject = gameObject;
			}
			else if (selection == this)
			{
				UICamera.selectedObject = null;
			}
		}
	}

	/// <summary>
	/// Takes the focus.
	/// </summary>
	public void SetFocus()
	{
		isSelected = true;
	}

	public void RemoveFocus()
	{
		isSelected = false;
	}

	/// <summary>
	/// Types text at the end of the value, character by character through onValidate (a disabled
	/// input takes nothing); onChange runs once if anything was taken.
	/// </summary>
	public void Insert(string text)
	{
		if (!enabled || string.IsNullOrEmpty(text))
		{
			return;
		}
		var sb = new StringBuilder(_value);
		foreach (char c in text)
		{
			char ch = onValidate != null ? onValidate(sb.ToString(), sb.Length, c) : c;
			if (ch != 0)
			{
				sb.Append(ch);
			}
		}
		value = sb.ToString();
	}

	/// <summary>
	/// What pressing Return in the field does: runs onSubmit.
	/// </summary>
	public void Submit()
	{
		Run(onSubmit);
	}

	/// <summary>
	/// UICamera tells the object when it gains or loses the selection.
	/// </summary>
	private void OnSelect(bool selected)
	{
		if (selected)
		{
			selection = this;
		}
		else if (selection == this)
		{
			selection = null;
		}
	}

	private void Run(List<EventDelegate> list)
	{
		UIInput previous = current;
		current = this;
		try
		{
			EventDelegate.Execute(list);
		}
		finally
		{
			current = previous;
		}
	}
}
