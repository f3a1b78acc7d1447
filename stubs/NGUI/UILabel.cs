// Stands in for NGUI's UILabel: a widget showing a text, which may carry [url=...] links.
using System.Text.RegularExpressions;
using UnityEngine;

public class UILabel : UIWidget
{
	private static readonly Regex UrlPattern = new Regex(@"\[url=([^\]]*)\]");

	private string _text = "";

	public string text
	{
		get { return _text; }
		set { _text = value ?? ""; }
	}

	/// <summary>
	/// The link under a world position. Nothing is laid out here, so any position counts as over
	/// the text's first link; a text without links gives null.
	/// </summary>
	public string GetUrlAtPosition(Vector3 worldPos)
	{
		Match m = UrlPattern.Match(_text);
		return m.Success ? m.Groups[1].Value : null;
	}
}
