// Stands in for NGUI's UILocalize: when enabled, puts the localized text of its key into the
// label on the same object (a new key shows once the script is enabled again). The strings come
// from the program's Priteza.WP.Localization, found when first needed: it lives in PritezaWP,
// which this assembly does not reference.
using System;
using System.Reflection;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class UILocalize : MonoBehaviour
{
	private static MethodInfo _get;

	public string key;

	private void OnEnable()
	{
		OnLocalize();
	}

	/// <summary>
	/// Shows the key's text again; also sent when the language changes.
	/// </summary>
	private void OnLocalize()
	{
		UILabel label = GetComponent<UILabel>();
		if (label == null || string.IsNullOrEmpty(key))
		{
			return;
		}
		if (_get == null)
		{
			Type localization = Type.GetType("Priteza.WP.Localization, PritezaWP", true);
			_get = localization.GetMethod("Get", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
		}
		label.text = (string)_get.Invoke(null, new object[] { key });
	}
}
