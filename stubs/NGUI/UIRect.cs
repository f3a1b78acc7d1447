// Stands in for NGUI's UIRect: the base of widgets, with the four edge anchors. There is no
// layout pass here: anchors hold their offsets and UpdateAnchors moves nothing.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>
	/// One edge's anchor: its offset in pixels from the anchor target.
	/// </summary>
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public int absolute;
	}

	public enum AnchorUpdate
	{
		OnEnable,
		OnUpdate,
		OnStart,
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();

	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

	public void UpdateAnchors()
	{
	}
}
