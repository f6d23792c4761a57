// Stand-in for the Unity engine's player loop: the host calls Engine.Frame to run one frame in the
// engine's order (Start, fixed steps with physics, Update, coroutines and invokes, LateUpdate,
// visibility messages, destruction, scene load), and sets the scene builder and the prefs file.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Builds the scene that Application.LoadLevel named.</summary>
		public static Action<string> SceneLoader;
		private static string prefsPath;

		/// <summary>The file PlayerPrefs are kept in, read again when set; null keeps them in memory only.</summary>
		public static string PrefsPath
		{
			get { return prefsPath; }
			set
			{
				prefsPath = value;
				PlayerPrefs.Load();
			}
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
		internal static readonly List<Collider> colliders = new List<Collider>();
		internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		internal static readonly List<Renderer> renderers = new List<Renderer>();
		internal static readonly List<Camera> cameras = new List<Camera>();
		internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<Invocation> invokes = new List<Invocation>();
		private static List<Action> posted = new List<Action>();
		private static float fixedTimeLeft;
		internal static string levelToLoad;

		private class Invocation
		{
			public MonoBehaviour owner;
			public string methodName;
			public float due;
			public float repeatRate;
			public bool cancelled;
		}

		/// <summary>Runs an action at the start of the next frame, as a report from outside arrives.</summary>
		public static void Post(Action action)
		{
			posted.Add(action);
		}

		/// <summary>Every object of the scene that is not destroyed.</summary>
		public static IEnumerable<GameObject> Objects
		{
			get { return objects.ToArray(); }
		}

		/// <summary>Destroys every object at once and clears time, input and queues, as a fresh start.</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray())
				DestroyNow(g);
			destroyQueue.Clear();
			coroutines.Clear();
			invokes.Clear();
			posted.Clear();
			levelToLoad = null;
			fixedTimeLeft = 0f;
			Time.time = 0f;
			Time.timeScale = 1f;
			Time.frameCount = 0;
			Input.Clear();
			RenderSettings.skybox = null;
			Application.loadedLevelName = string.Empty;
			Application.platform = RuntimePlatform.LinuxPlayer;
		}

		/// <summary>Runs one frame of dt seconds.</summary>
		public static void Frame(float dt)
		{
			Time.frameCount++;
			List<Action> reports = posted;
			posted = new List<Action>();
			foreach (Action a in reports)
				a();
			float scaled = dt * Time.timeScale;
			Time.time += scaled;
			Time.deltaTime = scaled;
			RunStarts();
			fixedTimeLeft += scaled;
			// Nothing caps how many fixed steps one frame runs, and the scaled dt is not capped
			// either, so a long dt gives as many FixedUpdate calls as fit. Unity limits the
			// catch-up by Time.maximumDeltaTime.
			while (fixedTimeLeft >= Time.fixedDeltaTime)
			{
				fixedTimeLeft -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				Time.deltaTime = scaled;
				RunStarts();
			}
			Broadcast("Update");
			RunCoroutines();
			RunInvokes();
			Broadcast("LateUpdate");
			foreach (Renderer r in renderers.ToArray())
				r.CheckVisibility();
			Input.EndFrame();
			RunDestroys();
			if (levelToLoad != null)
			{
				string level = levelToLoad;
				levelToLoad = null;
				// This loop destroys every root object on a level load, with no exception. Unity
				// keeps the objects marked with DontDestroyOnLoad.
				foreach (GameObject g in objects.ToArray())
				{
					if (g.transform.parent == null)
						DestroyNow(g);
				}
				if (SceneLoader != null)
					SceneLoader(level);
			}
		}

		internal static void Register(Component c)
		{
			if (c is MonoBehaviour) scripts.Add((MonoBehaviour)c);
			if (c is Collider) colliders.Add((Collider)c);
			if (c is Rigidbody) bodies.Add((Rigidbody)c);
			if (c is Renderer) renderers.Add((Renderer)c);
			if (c is Camera) cameras.Add((Camera)c);
		}

		private static bool Runs(MonoBehaviour s)
		{
			return !s.destroyed && s.enabled && s.gameObject.activeInHierarchy;
		}

		private static void RunStarts()
		{
			foreach (MonoBehaviour s in scripts.ToArray())
			{
				if (!s.started && s.awoken && Runs(s))
				{
					s.started = true;
					s.Call("Start");
				}
			}
		}

		private static void Broadcast(string message)
		{
			foreach (MonoBehaviour s in scripts.ToArray())
			{
				if (s.started && Runs(s))
					s.Call(message);
			}
		}

		#region Lifecycle

		/// <summary>Sends Awake, OnEnable and OnDisable to the objects whose activeInHierarchy changed,
		/// or wakes one added script.</summary>
		internal static void Activation(List<GameObject> tree, List<bool> before, MonoBehaviour added = null)
		{
			if (added != null)
				Wake(added);
			for (int i = 0; i < tree.Count; i++)
			{
				bool now = tree[i].activeInHierarchy;
				if (now == before[i])
					continue;
				foreach (Component c in tree[i].components.ToArray())
				{
					var s = c as MonoBehaviour;
					if (s == null || s.destroyed)
						continue;
					if (now)
						Wake(s);
					else
					{
						if (s.awoken && s.enabled)
							s.Call("OnDisable");
						StopCoroutines(s, null);
					}
				}
			}
		}

		private static void Wake(MonoBehaviour s)
		{
			if (!s.awoken)
			{
				s.awoken = true;
				s.Call("Awake");
			}
			if (s.enabled && !s.destroyed && s.gameObject.activeInHierarchy)
				s.Call("OnEnable");
		}

		private static void RunDestroys()
		{
			for (int i = 0; i < destroyQueue.Count; i++)
			{
				if (destroyQueue[i].Value <= Time.time)
				{
					Object o = destroyQueue[i].Key;
					destroyQueue.RemoveAt(i--);
					if (o is GameObject)
						DestroyNow((GameObject)o);
					else if (o is Component && !o.destroyed)
						DestroyComponent((Component)o);
				}
			}
		}

		private static void DestroyNow(GameObject g)
		{
			if (g.destroyed)
				return;
			List<GameObject> tree = g.Subtree();
			foreach (GameObject child in tree)
			{
				foreach (Component c in child.components.ToArray())
					DestroyComponent(c);
				child.destroyed = true;
				objects.Remove(child);
			}
			g.transform.SetParentRaw(null);
		}

		private static void DestroyComponent(Component c)
		{
			var s = c as MonoBehaviour;
			if (s != null && s.awoken)
			{
				if (s.enabled && s.gameObject.activeInHierarchy)
					s.Call("OnDisable");
				s.Call("OnDestroy");
			}
			c.destroyed = true;
			c.gameObject.components.Remove(c);
			scripts.Remove(s);
			colliders.Remove(c as Collider);
			bodies.Remove(c as Rigidbody);
			renderers.Remove(c as Renderer);
			cameras.Remove(c as Camera);
		}

		#endregion

		#region Invoke and coroutines

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
		{
			invokes.Add(new Invocation { owner = owner, methodName = methodName, due = Time.time + time, repeatRate = repeatRate });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string methodName)
		{
			foreach (Invocation i in invokes)
			{
				if (i.owner == owner && (methodName == null || i.methodName == methodName))
					i.cancelled = true;
			}
			invokes.RemoveAll(i => i.cancelled);
		}

		private static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.cancelled || i.owner.destroyed)
				{
					invokes.Remove(i);
					continue;
				}
				if (i.due > Time.time)
					continue;
				if (i.repeatRate < 0f)
					invokes.Remove(i);
				else
					i.due += i.repeatRate;
				i.owner.Call(i.methodName);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine c in coroutines)
			{
				if (c.owner == owner && (methodName == null || c.methodName == methodName))
					c.done = true;
			}
			coroutines.RemoveAll(c => c.done);
		}

		private static void Step(Coroutine c)
		{
			if (c.routine == null || !c.routine.MoveNext())
			{
				c.done = true;
				coroutines.Remove(c);
				return;
			}
			var wait = c.routine.Current as WaitForSeconds;
			// Only WaitForSeconds delays the resume. Any other yielded value resumes on the next
			// frame, including a nested coroutine or a WaitForEndOfFrame. Unity waits for a nested
			// coroutine to finish, and it resumes WaitForEndOfFrame after rendering in the same
			// frame.
			c.resumeTime = wait != null ? Time.time + wait.seconds : 0f;
			c.resumeFrame = Time.frameCount + 1;
		}

		private static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done)
					continue;
				if (c.owner.destroyed)
				{
					coroutines.Remove(c);
					continue;
				}
				if (Time.frameCount >= c.resumeFrame && Time.time >= c.resumeTime)
					Step(c);
			}
		}

		#endregion
	}
}
