// Stands in for the Time of Day asset's TOD_Components: the parts of the sky dome, of which the
// code turns the billboards' parent. Nothing is drawn.
using UnityEngine;

public class TOD_Components : MonoBehaviour
{
	public Transform BillboardTransform;

	/// <summary>
	/// Without one set in the scene, the billboards' parent is a new child "Billboards".
	/// </summary>
	private void Awake()
	{
		if (BillboardTransform == null)
		{
			var billboards = new GameObject("Billboards");
			billboards.transform.SetParent(transform, false);
			BillboardTransform = billboards.transform;
		}
	}
}
