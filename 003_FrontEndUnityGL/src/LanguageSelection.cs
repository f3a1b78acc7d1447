/*
 * Fills an NGUI popup list with the known localization languages and writes the user's choice back
 * to Localization.language.
 */
using UnityEngine;
using Priteza.WP;

/// <summary>
/// Localization example.
/// </summary>

[RequireComponent(typeof(UIPopupList))]
[AddComponentMenu("NGUI/Interaction/Language Selection")]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;

	void Awake ()
	{
		mList = GetComponent<UIPopupList>();
		Refresh();
	}

	/// <summary>
	/// Subscribes in Start, after Awake has already filled the list and set its value.
	/// </summary>
	void Start ()
	{
		EventDelegate.Add( mList.onChange, () => {
			Localization.language = UIPopupList.current.value;
		});
	}

	/// <summary>
	/// Synchronize the UI list with the available languages.
	/// </summary>

	public void Refresh ()
	{
		// Does nothing if the popup or the language list is missing.
		if (mList != null && Localization.KnownLanguages != null)
		{
			mList.Clear();
			for (int i = 0, imax = Localization.KnownLanguages.Length; i < imax; ++i)
				mList.items.Add(Localization.KnownLanguages[i]);
			mList.value = Localization.language;
		}
	}
}
