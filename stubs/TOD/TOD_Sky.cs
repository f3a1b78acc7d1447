// Stands in for the Time of Day asset's TOD_Sky: the sky dome script, which hands out the
// objects it is built of. Nothing is drawn.
using UnityEngine;

public class TOD_Sky : MonoBehaviour
{
	public TOD_Components Components;

	/// <summary>
	/// Without parts set in the scene the dome uses (or makes) the TOD_Components beside it.
	/// </summary>
	private void Awake()
	{
		if (Components == null)
		{
			Components = GetComponent<TOD_Components>() ?? gameObject.AddComponent<TOD_Components>();
		}
	}
}
