// Stands in for Unity's UnityEngine.Camera: a view into the scene with its screen area and
// projection. Rendering draws nothing; it only runs the OnPreRender/OnPostRender of the scripts on
// the camera's GameObject (see StandIn.Engine).
using System;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>
		/// The first enabled camera tagged "MainCamera" on an active object.
		/// </summary>
		public static Camera main
		{
			get
			{
				return Engine.AllGameObjects().Where(go => go.activeInHierarchy && go.CompareTag("MainCamera"))
					.Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
			}
		}

		/// <summary>
		/// The screen area, as fractions of the target (the screen or targetTexture).
		/// </summary>
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public RenderTexture targetTexture { get; set; }

		public float depth { get; set; }

		public bool orthographic { get; set; }

		public float orthographicSize { get; set; } = 5f;

		public float fieldOfView { get; set; } = 60f;

		public float nearClipPlane { get; set; } = 0.3f;

		public float farClipPlane { get; set; } = 1000f;

		public Color backgroundColor { get; set; } = Color.black;

		public int cullingMask { get; set; } = -1;

		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
		}

		public int pixelWidth { get { return (int)pixelRect.width; } }

		public int pixelHeight { get { return (int)pixelRect.height; } }

		public float aspect { get { return pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f; } }

		/// <summary>
		/// A world point in pixels (z: the distance along the view), through the orthographic or
		/// perspective projection, looking along the camera's forward (+z).
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 d = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Rect r = pixelRect;
			float scale;
			if (orthographic)
			{
				scale = r.height / (2f * orthographicSize);
			}
			else
			{
				scale = r.height / 2f / (float)Math.Tan(fieldOfView * Math.PI / 360.0) / (d.z != 0f ? d.z : 1e-6f);
			}
			return new Vector3(r.x + r.width / 2f + d.x * scale, r.y + r.height / 2f + d.y * scale, d.z);
		}

		/// <summary>
		/// Renders now: runs the camera's OnPreRender and OnPostRender scripts.
		/// </summary>
		public void Render()
		{
			Engine.RenderCamera(this);
		}
	}
}
