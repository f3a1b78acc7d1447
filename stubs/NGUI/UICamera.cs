// Stands in for NGUI's UICamera: the UI's event system. There is no ray casting here: the host
// says which object the pointer is over and what happens to it (Hover, Press, Click, Notify),
// and UICamera keeps the state NGUI would (hovered and selected object, current touch) and sends
// the objects NGUI's messages (OnHover, OnPress, OnSelect, OnClick).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public delegate void BoolDelegate(GameObject go, bool state);

	/// <summary>
	/// A pointer: the mouse (one per button) or a touch.
	/// </summary>
	public class MouseOrTouch
	{
		public Vector2 pos;

		/// <summary>
		/// The object the drag's events go to: the pressed one, or what its OnDragStart put
		/// in its place (a copy).
		/// </summary>
		public GameObject dragged;
	}

	private static readonly List<UICamera> _list = new List<UICamera>();
	private static readonly MouseOrTouch[] _mouse = { new MouseOrTouch(), new MouseOrTouch(), new MouseOrTouch() };
	private static GameObject _hoveredObject;
	private static GameObject _selectedObject;

	/// <summary>
	/// Told of every press and release.
	/// </summary>
	public static BoolDelegate onPress;

	/// <summary>
	/// Told when the pointer comes over an object and leaves it.
	/// </summary>
	public static BoolDelegate onHover;

	/// <summary>
	/// The pointer of the event being sent: -1, -2, -3 for the left, right and middle mouse
	/// button, 0 and up for touches.
	/// </summary>
	public static int currentTouchID = -100;

	/// <summary>
	/// The pointer of the event being sent.
	/// </summary>
	public static MouseOrTouch currentTouch = new MouseOrTouch();

	/// <summary>
	/// Where the last event hit the UI, in world space.
	/// </summary>
	public static Vector3 lastWorldPosition;

	/// <summary>
	/// The touches now down; the host adds and removes them.
	/// </summary>
	public static List<MouseOrTouch> activeTouches = new List<MouseOrTouch>();

	/// <summary>
	/// The camera drawing the UI: the first enabled UICamera's, else the main camera.
	/// </summary>
	public static Camera mainCamera
	{
		get
		{
			foreach (UICamera uic in _list)
			{
				if (uic != null && uic.enabled)
				{
					Camera cam = uic.GetComponent<Camera>();
					if (cam != null)
					{
						return cam;
					}
				}
			}
			return Camera.main;
		}
	}

	/// <summary>
	/// The object under the pointer. Setting it tells the old one it lost the pointer and the
	/// new one it has it (OnHover, onHover).
	/// </summary>
	public static GameObject hoveredObject
	{
		get { return _hoveredObject; }
		set
		{
			if (_hoveredObject == value)
			{
				return;
			}
			GameObject old = _hoveredObject;
			_hoveredObject = value;
			if (old != null)
			{
				Notify(old, "OnHover", false);
				onHover?.Invoke(old, false);
			}
			if (value != null)
			{
				Notify(value, "OnHover", true);
				onHover?.Invoke(value, true);
			}
		}
	}

	/// <summary>
	/// The object that has the selection (keyboard focus). Setting it sends OnSelect(false) to
	/// the old one and OnSelect(true) to the new one.
	/// </summary>
	public static GameObject selectedObject
	{
		get { return _selectedObject; }
		set
		{
			if (_selectedObject == value)
			{
				return;
			}
			GameObject old = _selectedObject;
			_selectedObject = value;
			if (old != null)
			{
				Notify(old, "OnSelect", false);
			}
			if (value != null)
			{
				Notify(value, "OnSelect", true);
			}
		}
	}

	/// <summary>
	/// True while a text input has the focus: keys then belong to it.
	/// </summary>
	public static bool inputHasFocus
	{
		get { return UIInput.selection != null; }
	}

	/// <summary>
	/// The mouse of a button (0 left, 1 right, 2 middle), at Input.mousePosition.
	/// </summary>
	public static MouseOrTouch GetMouse(int button)
	{
		MouseOrTouch mouse = _mouse[button];
		mouse.pos = Input.mousePosition;
		return mouse;
	}

	/// <summary>
	/// Sends a message to the scripts of an active object; no receiver is fine.
	/// </summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy)
		{
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// The pointer (the left mouse button unless touchId says otherwise) moves onto an object.
	/// </summary>
	public static void Hover(GameObject go, int touchId = -1)
	{
		currentTouchID = touchId;
		SetLastWorldPosition(go);
		hoveredObject = go;
	}

	/// <summary>
	/// The pointer goes down (true) or up (false) on an object: OnPress and onPress; going down
	/// also selects the object.
	/// </summary>
	public static void Press(GameObject go, bool pressed, int touchId = -1)
	{
		currentTouchID = touchId;
		SetLastWorldPosition(go);
		if (pressed)
		{
			selectedObject = go;
		}
		Notify(go, "OnPress", pressed);
		onPress?.Invoke(go, pressed);
	}

	/// <summary>
	/// A click on an object as the user makes it: hover, press, release, then OnClick, which
	/// buttons, toggles and scripts answer (UIButton runs its onClick list).
	/// </summary>
	public static void Click(GameObject go, int touchId = -1)
	{
		Hover(go, touchId);
		Press(go, true, touchId);
		Press(go, false, touchId);
		currentTouchID = touchId;
		Notify(go, "OnClick", null);
		currentTouchID = -100;
	}

	private static void SetLastWorldPosition(GameObject go)
	{
		if (go != null)
		{
			lastWorldPosition = go.transform.position;
		}
	}

	private void Awake()
	{
		_list.Add(this);
	}

	private void OnDestroy()
	{
		_list.Remove(this);
	}
}
