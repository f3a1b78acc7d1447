// Part of the Unity stand-in (not a Unity type): the engine's driver, which the host calls instead of
// a Unity player. It keeps the scene's objects, loads scenes through a builder the host registers,
// and runs frames with Unity's order of messages.
//
// Host use:
//   Engine.SceneBuilder = index => { ... new GameObject(...), AddComponent, set fields ... };
//   Engine.SceneNames = new[] { "Startup", "Editor" };   // only for SceneManager.LoadScene(string)
//   Engine.SetScreen(1280, 720, 96);                      // Screen.width/height/dpi
//   Engine.LoadScene(0);                                  // builds scene 0, then Awake/OnEnable
//   Engine.RunFrame();  / Engine.RunFrames(n);
//   HostInput.* between frames feeds Input and the OnGUI events.
// Folders: Engine.ResourcesPath (Resources.Load) and Engine.PersistentDataPath
// (Application.persistentDataPath, PlayerPrefs) default to the environment variables
// UNITY_RESOURCES_PATH and UNITY_PERSISTENT_DATA_PATH; see there.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.StandIn
{
	public static class Engine
	{
		private static readonly List<GameObject> _gameObjects = new List<GameObject>();
		private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		private static readonly List<Object> _pendingDestroy = new List<Object>();
		private static readonly List<(int Index, AsyncOperation Op)> _pendingLoads = new List<(int, AsyncOperation)>();
		private static List<GameObject> _loadedObjects;
		private static string _resourcesPath;
		private static string _persistentDataPath;

		/// <summary>
		/// Called by LoadScene with the scene's build index; it creates the scene's objects the way the
		/// scene file would (objects, components, field values, inactive objects left inactive). Their
		/// Awake and OnEnable run only after it returns, as after Unity deserializes a scene.
		/// </summary>
		public static Action<int> SceneBuilder { get; set; }

		/// <summary>
		/// Scene names by build index, for SceneManager.LoadScene(string).
		/// </summary>
		public static string[] SceneNames { get; set; } = new string[0];

		/// <summary>
		/// The build index of the scene loaded last (-1 before any).
		/// </summary>
		public static int ActiveSceneIndex { get; private set; } = -1;

		/// <summary>
		/// Game time per frame (Time.deltaTime), 1/30 s by default; frames take no real time.
		/// </summary>
		public static float DeltaTime { get; set; } = 1f / 30f;

		internal static float GameTime { get; private set; }

		internal static int FrameCount { get; private set; }

		/// <summary>
		/// The folder Resources.Load reads: UNITY_RESOURCES_PATH, else the nearest
		/// 003_FrontEndUnityGL/Resources above the program's folder or the working folder.
		/// </summary>
		public static string ResourcesPath
		{
			get { return _resourcesPath ?? (_resourcesPath = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH") ?? FindResources()); }
			set { _resourcesPath = value; }
		}

		/// <summary>
		/// Application.persistentDataPath, where PlayerPrefs are kept too: UNITY_PERSISTENT_DATA_PATH,
		/// else "unity-persistent" in the temp folder. Made when first asked for.
		/// </summary>
		public static string PersistentDataPath
		{
			get
			{
				if (_persistentDataPath == null)
				{
					_persistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
						?? Path.Combine(Path.GetTempPath(), "unity-persistent");
				}
				Directory.CreateDirectory(_persistentDataPath);
				return _persistentDataPath;
			}
			set { _persistentDataPath = value; }
		}

		/// <summary>
		/// Application.internetReachability.
		/// </summary>
		public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>
		/// Application.isMobilePlatform: the program runs on a handheld device (touch input).
		/// </summary>
		public static bool MobilePlatform { get; set; }

		/// <summary>
		/// Set once Application.Quit was called.
		/// </summary>
		public static bool QuitRequested { get; internal set; }

		public static void SetScreen(int width, int height, float dpi = 96f)
		{
			Screen.SetSize(width, height, dpi);
		}

		private static string FindResources()
		{
			foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			{
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					string candidate = Path.Combine(d.FullName, "003_FrontEndUnityGL", "Resources");
					if (Directory.Exists(candidate))
					{
						return candidate;
					}
				}
			}
			return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
		}

		/// <summary>
		/// Destroys every object but the DontDestroyOnLoad ones, then builds the scene through
		/// SceneBuilder and runs Awake and OnEnable on what it made active. Start follows in the
		/// next frame.
		/// </summary>
		public static void LoadScene(int index)
		{
			if (SceneBuilder == null)
			{
				throw new InvalidOperationException("No scene builder: set Engine.SceneBuilder first.");
			}
			foreach (GameObject go in AllGameObjects())
			{
				if (!go.IsDestroyed && go.transform.parent == null && !go.KeepOnLoad)
				{
					DestroyNow(go);
				}
			}
			ActiveSceneIndex = index;
			_loadedObjects = new List<GameObject>();
			List<GameObject> loaded = _loadedObjects;
			try
			{
				SceneBuilder(index);
			}
			finally
			{
				_loadedObjects = null;
			}
			foreach (GameObject go in loaded)
			{
				ActivateComponents(go);
			}
		}

		/// <summary>
		/// One frame: Start (scripts not started yet), FixedUpdate, Update, coroutines, LateUpdate,
		/// delayed destroys, rendering (OnPreRender/OnPostRender of scripts on enabled cameras, by
		/// depth), OnGUI (once per queued input event, then a Repaint), WaitForEndOfFrame coroutines,
		/// a requested scene load; then the per-frame input is cleared.
		/// </summary>
		public static void RunFrame()
		{
			FrameCount++;
			GameTime += DeltaTime;
			foreach (MonoBehaviour mb in _behaviours.ToArray())
			{
				if (!mb.IsDestroyed && !mb.Started && mb.Awoken && mb.isActiveAndEnabled)
				{
					mb.Started = true;
					Messages.Invoke(mb, "Start");
				}
			}
			CallAll("FixedUpdate");
			CallAll("Update");
			ResumeCoroutines(false);
			CallAll("LateUpdate");
			ProcessDestroys();
			foreach (Camera cam in AllGameObjects().Where(go => go.activeInHierarchy)
				.SelectMany(go => go.GetComponents<Camera>()).Where(c => c.enabled).OrderBy(c => c.depth))
			{
				RenderCamera(cam);
			}
			foreach (Event e in Input.TakeEvents().Append(new Event { type = EventType.Repaint }))
			{
				Event.current = e;
				CallAll("OnGUI");
			}
			Event.current = null;
			ResumeCoroutines(true);
			ProcessSceneLoads();
			ProcessDestroys();
			Input.EndFrame();
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				RunFrame();
			}
		}

		/// <summary>
		/// Destroys every object, stops all coroutines and forgets pending loads, time and input, so
		/// one process can start a scene again from nothing.
		/// </summary>
		public static void Reset()
		{
			foreach (GameObject go in AllGameObjects())
			{
				if (!go.IsDestroyed && go.transform.parent == null)
				{
					DestroyNow(go);
				}
			}
			_coroutines.Clear();
			_pendingDestroy.Clear();
			_pendingLoads.Clear();
			ActiveSceneIndex = -1;
			FrameCount = 0;
			GameTime = 0f;
			QuitRequested = false;
			Input.Reset();
			Resources.ClearCache();
		}

		internal static void RenderCamera(Camera cam)
		{
			foreach (MonoBehaviour mb in cam.gameObject.GetComponents<MonoBehaviour>())
			{
				if (mb.isActiveAndEnabled && mb.Awoken)
				{
					Messages.Invoke(mb, "OnPreRender");
				}
			}
			foreach (MonoBehaviour mb in cam.gameObject.GetComponents<MonoBehaviour>())
			{
				if (mb.isActiveAndEnabled && mb.Awoken)
				{
					Messages.Invoke(mb, "OnPostRender");
				}
			}
		}

		private static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in _behaviours.ToArray())
			{
				if (!mb.IsDestroyed && mb.Started && mb.isActiveAndEnabled)
				{
					Messages.Invoke(mb, message);
				}
			}
		}

		// ---- objects ----

		internal static void Register(GameObject go)
		{
			_gameObjects.Add(go);
			_loadedObjects?.Add(go);
		}

		internal static GameObject[] AllGameObjects()
		{
			return _gameObjects.ToArray();
		}

		internal static void ComponentAdded(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				_behaviours.Add(mb);
				if (_loadedObjects == null && c.gameObject.activeInHierarchy)
				{
					AwakeAndEnable(mb);
				}
			}
		}

		internal static void ActiveInHierarchyChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (now == was || _loadedObjects != null)
			{
				return;
			}
			if (now)
			{
				ActivateTree(go);
			}
			else
			{
				DeactivateTree(go);
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || !mb.Awoken || !mb.gameObject.activeInHierarchy || _loadedObjects != null)
			{
				return;
			}
			if (mb.enabled && !mb.EnableCalled)
			{
				mb.EnableCalled = true;
				Messages.Invoke(mb, "OnEnable");
			}
			else if (!mb.enabled && mb.EnableCalled)
			{
				mb.EnableCalled = false;
				Messages.Invoke(mb, "OnDisable");
			}
		}

		private static void AwakeAndEnable(MonoBehaviour mb)
		{
			if (!mb.Awoken)
			{
				mb.Awoken = true;
				Messages.Invoke(mb, "Awake");
			}
			if (!mb.IsDestroyed && mb.enabled && !mb.EnableCalled && mb.gameObject.activeInHierarchy)
			{
				mb.EnableCalled = true;
				Messages.Invoke(mb, "OnEnable");
			}
		}

		private static void ActivateComponents(GameObject go)
		{
			foreach (Component c in go.Components.ToArray())
			{
				if (c is MonoBehaviour mb && !mb.IsDestroyed && go.activeInHierarchy)
				{
					AwakeAndEnable(mb);
				}
			}
		}

		private static void ActivateTree(GameObject go)
		{
			ActivateComponents(go);
			foreach (Transform child in go.transform)
			{
				if (child.gameObject.activeInHierarchy)
				{
					ActivateTree(child.gameObject);
				}
			}
		}

		private static void DeactivateTree(GameObject go)
		{
			foreach (Component c in go.Components.ToArray())
			{
				if (c is MonoBehaviour mb)
				{
					if (mb.EnableCalled)
					{
						mb.EnableCalled = false;
						Messages.Invoke(mb, "OnDisable");
					}
					StopAllCoroutines(mb);
				}
			}
			// Inactive children too: one that an OnDisable above switched off still has its scripts
			// enabled (EnableCalled), as the SaveOpenUI pages do.
			foreach (Transform child in go.transform)
			{
				DeactivateTree(child.gameObject);
			}
		}

		// ---- destroying ----

		internal static void QueueDestroy(Object obj)
		{
			if (!(obj is null) && !_pendingDestroy.Contains(obj))
			{
				_pendingDestroy.Add(obj);
			}
		}

		private static void ProcessDestroys()
		{
			while (_pendingDestroy.Count > 0)
			{
				Object obj = _pendingDestroy[0];
				_pendingDestroy.RemoveAt(0);
				DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj.IsDestroyed)
			{
				return;
			}
			switch (obj)
			{
				case GameObject go:
					if (go.activeInHierarchy)
					{
						DeactivateTree(go);
					}
					DestroyTree(go);
					go.transform.DetachFromParent();
					break;
				case Transform t:
					Debug.LogError("Can't destroy Transform component of '" + t.name + "'; destroy the GameObject instead.");
					break;
				case Component c:
					DestroyComponent(c);
					c.gameObject.RemoveComponent(c);
					break;
				default:
					obj.IsDestroyed = true;
					break;
			}
		}

		private static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform)
			{
				DestroyTree(child.gameObject);
			}
			foreach (Component c in go.Components.ToArray())
			{
				DestroyComponent(c);
			}
			go.IsDestroyed = true;
			_gameObjects.Remove(go);
		}

		private static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				if (mb.EnableCalled)
				{
					mb.EnableCalled = false;
					Messages.Invoke(mb, "OnDisable");
				}
				StopAllCoroutines(mb);
				if (mb.Awoken)
				{
					Messages.Invoke(mb, "OnDestroy");
				}
				_behaviours.Remove(mb);
			}
			c.IsDestroyed = true;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine(owner, routine);
			_coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutine(Coroutine co)
		{
			if (co != null)
			{
				Finish(co, false);
			}
		}

		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in _coroutines.Where(c => c.Owner == owner && c.Routine == routine).ToArray())
			{
				Finish(co, false);
			}
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in _coroutines.Where(c => ReferenceEquals(c.Owner, owner)).ToArray())
			{
				Finish(co, false);
			}
		}

		/// <summary>
		/// Runs the coroutine until it yields something to wait for, or ends. A yielded IEnumerator
		/// runs nested, at once; a yielded finished Coroutine does not wait.
		/// </summary>
		private static void Step(Coroutine co)
		{
			while (!co.Done)
			{
				IEnumerator top = co.Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co, true);
					return;
				}
				if (co.Done)
				{
					return;
				}
				if (!moved)
				{
					co.Stack.Pop();
					if (co.Stack.Count == 0)
					{
						Finish(co, true);
					}
					continue;
				}
				object yielded = top.Current;
				if (yielded is IEnumerator nested)
				{
					co.Stack.Push(nested);
					continue;
				}
				if (yielded is Coroutine other && other.Done)
				{
					continue;
				}
				co.Waiting = yielded;
				co.WaitFrame = FrameCount;
				if (yielded is WaitForSeconds wait)
				{
					co.WaitUntil = GameTime + wait.Seconds;
				}
				return;
			}
		}

		/// <summary>
		/// Ends a coroutine; when it ran to its end, the coroutines that yielded it resume at once.
		/// </summary>
		private static void Finish(Coroutine co, bool resumeWaiters)
		{
			co.Done = true;
			_coroutines.Remove(co);
			if (resumeWaiters)
			{
				foreach (Coroutine waiter in _coroutines.Where(c => c.Waiting == co).ToArray())
				{
					waiter.Waiting = null;
					Step(waiter);
				}
			}
		}

		private static bool Ready(Coroutine co, bool endOfFrame)
		{
			object waiting = co.Waiting;
			if (waiting is WaitForEndOfFrame)
			{
				return endOfFrame;
			}
			if (endOfFrame)
			{
				return false;
			}
			switch (waiting)
			{
				case WaitForSeconds _:
					return GameTime >= co.WaitUntil && FrameCount > co.WaitFrame;
				case Coroutine other:
					return other.Done;
				case AsyncOperation op:
					return op.isDone;
				case WWW www:
					// A yielded request is awaited here, so the frame it resumes in doesn't depend on timing.
					www.WaitForCompletion();
					return true;
				default:
					return FrameCount > co.WaitFrame;
			}
		}

		private static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in _coroutines.ToArray())
			{
				if (!co.Done && Ready(co, endOfFrame))
				{
					co.Waiting = null;
					Step(co);
				}
			}
		}

		// ---- scene loads asked for by the game ----

		internal static AsyncOperation RequestLoad(int index)
		{
			var op = new AsyncOperation();
			_pendingLoads.Add((index, op));
			return op;
		}

		/// <summary>
		/// At the end of a frame the first requested load runs if its activation is allowed; while it
		/// isn't, it waits at progress 0.9 and the loads behind it wait too.
		/// </summary>
		private static void ProcessSceneLoads()
		{
			if (_pendingLoads.Count == 0)
			{
				return;
			}
			(int index, AsyncOperation op) = _pendingLoads[0];
			if (!op.allowSceneActivation)
			{
				op.progress = 0.9f;
				return;
			}
			_pendingLoads.RemoveAt(0);
			LoadScene(index);
			op.progress = 1f;
			op.isDone = true;
		}
	}
}
