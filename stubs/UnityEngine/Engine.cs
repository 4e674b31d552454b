// The engine's part that Unity's player does: the live objects, their life cycle, coroutines, frames and scene loads.
// Stand-in only: the start and tests drive it (Frame, RunFrames, RunUntil, Reset, CreatePrefab, FillBlanks).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		internal const int DontDestroyScene = -1;
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly Dictionary<int, Scene> s_Scenes = new Dictionary<int, Scene>();
		static readonly Dictionary<Type, Func<MonoBehaviour, object>[]> s_Messages = new Dictionary<Type, Func<MonoBehaviour, object>[]>();
		static GameObject[] s_Live;
		static readonly string[] s_MessageNames = { "Awake", "OnEnable", "Start", "FixedUpdate", "Update", "LateUpdate", "OnDisable", "OnDestroy", "OnApplicationQuit" };
		enum Msg { Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit }
		static object s_PendingLoad;
		const int NotLoading = int.MinValue;
		static int s_LoadingScene = NotLoading;
		static int s_NextScene = 1;

		/// <summary>The scenes of the build, by build index.</summary>
		public static readonly List<string> Scenes = new List<string>();

		/// <summary>Builds the objects of a scene being loaded (set by the start).</summary>
		public static Action<Scene> BuildScene;

		/// <summary>Raised each frame after LateUpdate.</summary>
		public static event Action AfterLateUpdate;

		/// <summary>Raised by Reset, after every object is gone.</summary>
		public static event Action OnReset;

		/// <summary>Assets that Resources.Load finds, by path.</summary>
		public static readonly Dictionary<string, Object> Resources = new Dictionary<string, Object>();

		/// <summary>When true, Debug messages are also written to the standard error.</summary>
		public static bool EchoLog;

		public const float FrameTime = 1f / 60f;

		internal static int ActiveSceneHandle { get; private set; }

		internal static Scene SceneFor(int handle) => s_Scenes.TryGetValue(handle, out Scene s) ? s : default;

		internal static Scene ActiveScene => SceneFor(ActiveSceneHandle);

		internal static void Register(GameObject go)
		{
			s_Objects.Add(go);
			Changed();
		}

		/// <summary>Called when the set of live objects may have changed (created, destroyed, moved under another root, made an asset).</summary>
		internal static void Changed() => s_Live = null;

		internal static GameObject[] LiveObjects() => s_Live ?? (s_Live = s_Objects.Where(g => g.IsLive).ToArray());

		public static GameObject CreatePrefab(string name)
		{
			var go = new GameObject(name);
			go.m_IsAsset = true;
			Changed();
			return go;
		}

		public static void Frame()
		{
			Time.BeginFrame(FrameTime);
			foreach (MonoBehaviour b in Behaviours())
			{
				if (b.m_Awoken && !b.m_Started && b.isActiveAndEnabled)
				{
					b.m_Started = true;
					if (Send(b, Msg.Start) is IEnumerator routine) b.StartCoroutine(routine);
				}
			}
			while (Time.StepFixed())
			{
				Call(Msg.FixedUpdate);
				Triggers.Step(Collisions.Step());
			}
			Time.EndFixed();
			Input.SendMouseEvents();
			Call(Msg.Update);
			ResumeCoroutines(false);
			Call(Msg.LateUpdate);
			AfterLateUpdate?.Invoke();
			ResumeCoroutines(true);
			ProcessDestroyQueue();
			if (s_PendingLoad != null) LoadPending();
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) Frame();
		}

		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done()) return true;
				Frame();
			}
			return done();
		}

		public static void Reset()
		{
			foreach (GameObject go in s_Objects) MarkDestroyed(go);
			s_Objects.Clear();
			Changed();
			s_Coroutines.Clear();
			s_DestroyQueue.Clear();
			s_Scenes.Clear();
			s_PendingLoad = null;
			ActiveSceneHandle = 0;
			Time.Reset();
			OnReset?.Invoke();
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components)
				{
					if (c is MonoBehaviour b) list.Add(b);
				}
			}
			return list;
		}

		static void Call(Msg msg)
		{
			foreach (MonoBehaviour b in Behaviours())
			{
				if (b.m_Started && !b.m_Destroyed && b.isActiveAndEnabled) Send(b, msg);
			}
		}

		static Func<MonoBehaviour, object>[] MessagesOf(Type type)
		{
			if (s_Messages.TryGetValue(type, out Func<MonoBehaviour, object>[] found)) return found;
			found = new Func<MonoBehaviour, object>[s_MessageNames.Length];
			for (int i = 0; i < found.Length; i++)
			{
				MethodInfo m = null;
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				{
					m = t.GetMethod(s_MessageNames[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				if (m != null) found[i] = Compile(m);
			}
			return s_Messages[type] = found;
		}

		static Func<MonoBehaviour, object> Compile(MethodInfo m)
		{
			ParameterExpression b = Expression.Parameter(typeof(MonoBehaviour));
			Expression call = Expression.Call(Expression.Convert(b, m.DeclaringType), m);
			Expression body = m.ReturnType == typeof(void) ? Expression.Block(call, Expression.Constant(null)) : Expression.Convert(call, typeof(object));
			return Expression.Lambda<Func<MonoBehaviour, object>>(body, b).Compile();
		}

		static object Send(MonoBehaviour b, Msg msg)
		{
			Func<MonoBehaviour, object> m = MessagesOf(b.GetType())[(int)msg];
			if (m == null) return null;
			try
			{
				return m(b);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}

		/// <summary>Sends OnApplicationQuit to every live behaviour, as Unity does when the player quits.</summary>
		public static void Quit()
		{
			foreach (MonoBehaviour b in Behaviours()) Send(b, Msg.OnApplicationQuit);
		}

		internal static void ComponentAdded(Component c)
		{
			if (c is MonoBehaviour b && c.gameObject.transform.root.gameObject.m_Scene != s_LoadingScene && c.gameObject.activeInHierarchy) Wake(b);
		}

		static void Wake(MonoBehaviour b)
		{
			if (!b.m_Awoken)
			{
				b.m_Awoken = true;
				Send(b, Msg.Awake);
			}
			if (b.enabled && !b.m_OnEnableCalled && !b.m_Destroyed && b.gameObject.activeInHierarchy)
			{
				b.m_OnEnableCalled = true;
				Send(b, Msg.OnEnable);
			}
		}

		static void Disable(MonoBehaviour b)
		{
			if (!b.m_OnEnableCalled) return;
			b.m_OnEnableCalled = false;
			Send(b, Msg.OnDisable);
		}

		internal static void WakeAll(IEnumerable<GameObject> objects)
		{
			foreach (GameObject go in objects.ToArray())
			{
				foreach (MonoBehaviour b in go.m_Components.OfType<MonoBehaviour>().ToArray())
				{
					if (go.activeInHierarchy) Wake(b);
				}
			}
		}

		static List<GameObject> Subtree(GameObject go)
		{
			var list = new List<GameObject> { go };
			for (int i = 0; i < list.Count; i++) list.AddRange(list[i].transform.m_Children.Select(t => t.gameObject));
			return list;
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			if (go.transform.root.gameObject.m_Scene == s_LoadingScene) return;
			foreach (GameObject g in Subtree(go))
			{
				if (g != go && !g.m_ActiveSelf) continue;
				foreach (MonoBehaviour b in g.m_Components.OfType<MonoBehaviour>().ToArray())
				{
					if (active) Wake(b);
					else
					{
						Disable(b);
						StopCoroutines(b);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour behaviour, bool enabled)
		{
			if (!(behaviour is MonoBehaviour b) || !b.m_Awoken) return;
			if (enabled) Wake(b);
			else Disable(b);
		}

		internal static void QueueDestroy(Object obj) => s_DestroyQueue.Add(obj);

		static void ProcessDestroyQueue()
		{
			while (s_DestroyQueue.Count > 0)
			{
				Object[] queue = s_DestroyQueue.ToArray();
				s_DestroyQueue.Clear();
				foreach (Object o in queue) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.m_Destroyed) return;
			if (obj is GameObject go)
			{
				List<GameObject> all = Subtree(go);
				foreach (GameObject g in all)
				{
					foreach (MonoBehaviour b in g.m_Components.OfType<MonoBehaviour>().ToArray()) Disable(b);
				}
				foreach (GameObject g in all)
				{
					foreach (MonoBehaviour b in g.m_Components.OfType<MonoBehaviour>().ToArray())
					{
						StopCoroutines(b);
						if (b.m_Awoken) Send(b, Msg.OnDestroy);
					}
				}
				go.transform.m_Parent?.m_Children.Remove(go.transform);
				go.transform.m_Parent = null;
				foreach (GameObject g in all) MarkDestroyed(g);
				s_Objects.RemoveAll(g => g.m_Destroyed);
				Changed();
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour b)
				{
					Disable(b);
					StopCoroutines(b);
					if (b.m_Awoken) Send(b, Msg.OnDestroy);
				}
				c.gameObject?.m_Components.Remove(c);
				c.m_Destroyed = true;
			}
			else if (!(obj is Component))
			{
				obj.m_Destroyed = true;
			}
		}

		static void MarkDestroyed(GameObject go)
		{
			go.m_Destroyed = true;
			foreach (Component c in go.m_Components) c.m_Destroyed = true;
			foreach (Transform t in go.transform.m_Children) MarkDestroyed(t.gameObject);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { m_Owner = owner };
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			co.m_Waiting = null;
			while (co.m_Stack.Count > 0 && !co.m_Done)
			{
				IEnumerator top = co.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					break;
				}
				if (!moved)
				{
					co.m_Stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					co.m_Stack.Push(nested);
					continue;
				}
				if (current is Coroutine other && other.m_Done) continue;
				co.m_Waiting = current;
				co.m_WakeFrame = Time.frameCount;
				if (current is WaitForSeconds w) co.m_WakeTime = Time.time + w.m_Seconds;
				if (current is WaitForSecondsRealtime r) co.m_WakeTime = Time.realtimeSinceStartup + r.m_Seconds;
				return;
			}
			co.m_Done = true;
			s_Coroutines.Remove(co);
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done) continue;
				if (co.m_Owner == null || !co.m_Owner.gameObject.activeInHierarchy)
				{
					co.m_Done = true;
					s_Coroutines.Remove(co);
					continue;
				}
				object w = co.m_Waiting;
				bool ready;
				if (w is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame || co.m_WakeFrame >= Time.frameCount) ready = false;
				else if (w is WaitForSeconds) ready = Time.time >= co.m_WakeTime;
				else if (w is WaitForSecondsRealtime) ready = Time.realtimeSinceStartup >= co.m_WakeTime;
				else if (w is Coroutine other) ready = other.m_Done;
				else ready = true;
				if (ready) Step(co);
			}
		}

		internal static void StopCoroutine(Coroutine co)
		{
			if (co == null) return;
			co.m_Done = true;
			s_Coroutines.Remove(co);
		}

		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Owner == owner && co.m_Stack.Contains(routine)) StopCoroutine(co);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Owner == owner) StopCoroutine(co);
			}
		}

		internal static void RequestLoad(object scene) => s_PendingLoad = scene;

		static void LoadPending()
		{
			object request = s_PendingLoad;
			s_PendingLoad = null;
			// A name must equal an entry of Scenes exactly, where Unity takes either a scene's
			// name or its path.
			int index = request is int i ? i : Scenes.IndexOf((string)request);
			if (index < 0 || index >= Scenes.Count)
			{
				Debug.LogError("Scene '" + request + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in s_Objects.Where(g => g.transform.parent == null && g.m_Scene != DontDestroyScene && !g.m_IsAsset).ToArray())
			{
				DestroyNow(go);
			}
			s_Scenes.Remove(ActiveSceneHandle);
			int handle = s_NextScene++;
			var scene = new Scene(handle, Scenes[index], index);
			s_Scenes[handle] = scene;
			ActiveSceneHandle = handle;
			s_LoadingScene = handle;
			try
			{
				BuildScene?.Invoke(scene);
			}
			finally
			{
				s_LoadingScene = NotLoading;
			}
			WakeAll(s_Objects.Where(g => g.IsLive && g.transform.root.gameObject.m_Scene == handle));
			SceneManager.RaiseSceneLoaded(scene);
		}

		/// <summary>Gives blank placeholders to the null engine-typed serialized fields of a component (missing art stays blank).</summary>
		public static void FillBlanks(Object target)
		{
			foreach (FieldInfo f in SerializedState.SerializedFields(target.GetType()))
			{
				Type t = f.FieldType;
				if (t.IsAbstract || !typeof(Object).IsAssignableFrom(t) || !IsEngineType(t)) continue;
				if ((Object)f.GetValue(target) != null) continue;
				// Unity leaves an unassigned reference null; here each such field gets a new blank
				// object of its type.
				f.SetValue(target, Blank(t, f.Name, target as Component));
			}
		}

		static bool IsEngineType(Type t) => t.Assembly == typeof(Object).Assembly && t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace == "TMPro");

		static Object Blank(Type t, string name, Component owner)
		{
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				var go = new GameObject(name);
				if (owner != null)
				{
					go.transform.SetParent(owner.transform, false);
					go.m_Scene = owner.gameObject.m_Scene;
				}
				if (t == typeof(GameObject)) return go;
				return t == typeof(Transform) ? go.transform : go.AddComponent(t);
			}
			var asset = (Object)Activator.CreateInstance(t, true);
			asset.name = name;
			return asset;
		}
	}
}
