// Stands in for NGUI's UIDragScrollView: lets dragging an item scroll the scroll view it is in.
// Nothing is dragged here; the script only marks the item.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
}
