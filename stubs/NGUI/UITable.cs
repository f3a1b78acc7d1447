// Stands in for NGUI's UITable: lays its children out by their sizes. Nothing is measured here,
// so repositioning leaves them where they are.
using UnityEngine;

public class UITable : MonoBehaviour
{
	public void Reposition()
	{
	}
}
