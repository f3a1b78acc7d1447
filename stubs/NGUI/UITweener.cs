// Stands in for NGUI's UITweener: moves a value from its start to its end over `duration` seconds
// of game time (linearly), after `delay`, while the script is enabled; at the end it runs
// onFinished and disables itself. Subclasses apply the value in OnUpdate.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	/// <summary>
	/// The tweener whose onFinished list is running.
	/// </summary>
	public static UITweener current;

	public float delay;

	public float duration = 1f;

	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private float _factor;
	private float _direction = 1f;
	private bool _started;
	private float _waited;

	/// <summary>
	/// How far the tween is, 0 at the start value and 1 at the end value.
	/// </summary>
	public float tweenFactor
	{
		get { return _factor; }
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	protected virtual void Update()
	{
		if (!_started)
		{
			_started = true;
			_waited = 0f;
		}
		if (_waited < delay)
		{
			_waited += Time.deltaTime;
			return;
		}
		_factor = duration > 0f ? _factor + _direction * Time.deltaTime / duration : (_direction > 0f ? 1f : 0f);
		bool finished = _direction > 0f ? _factor >= 1f : _factor <= 0f;
		_factor = Mathf.Clamp(_factor, 0f, 1f);
		Sample(_factor, finished);
		if (finished)
		{
			enabled = false;
			UITweener previous = current;
			current = this;
			try
			{
				EventDelegate.Execute(onFinished);
			}
			finally
			{
				current = previous;
			}
		}
	}

	/// <summary>
	/// Applies the value at a factor at once.
	/// </summary>
	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp(factor, 0f, 1f), isFinished);
	}

	/// <summary>
	/// Plays towards the end value, from where the tween is.
	/// </summary>
	public void PlayForward()
	{
		Play(true);
	}

	/// <summary>
	/// Plays back towards the start value, from where the tween is.
	/// </summary>
	public void PlayReverse()
	{
		Play(false);
	}

	public void Play(bool forward)
	{
		_direction = forward ? 1f : -1f;
		_started = false;
		enabled = true;
	}

	/// <summary>
	/// Goes back to the start of the direction last played (the start value when playing forward,
	/// the end value in reverse) and applies it; the delay counts again.
	/// </summary>
	public void ResetToBeginning()
	{
		_started = false;
		_factor = _direction > 0f ? 0f : 1f;
		Sample(_factor, false);
	}

	/// <summary>
	/// Gets (or adds) the tweener of that type on an object and starts it from the beginning.
	/// </summary>
	public static T Begin<T>(GameObject go, float duration, float delay) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		comp._started = false;
		comp._factor = 0f;
		comp._direction = 1f;
		comp.duration = duration;
		comp.delay = delay;
		comp.enabled = true;
		return comp;
	}
}
