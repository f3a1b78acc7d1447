// Stands in for Unity's UnityEngine.Behaviour: a component that can be switched on and off.
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		private bool _enabled = true;

		/// <summary>
		/// Switching a script on or off on an active object runs its OnEnable or OnDisable.
		/// </summary>
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
				{
					return;
				}
				_enabled = value;
				Engine.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return _enabled && gameObject.activeInHierarchy; }
		}
	}
}
