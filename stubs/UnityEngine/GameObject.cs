// Stand-in for UnityEngine.GameObject: hierarchy, activation, tags, layers and components.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
		[NonSerialized] internal bool m_ActiveSelf = true;
		[NonSerialized] internal bool m_IsAsset;
		[NonSerialized] internal int m_Scene;
		[NonSerialized] Transform m_Transform;

		/// <summary>
		/// Any string is taken as a tag here; Unity throws when a tag not defined in the project is
		/// set.
		/// </summary>
		public string tag = "Untagged";
		public int layer;
		public bool isStatic;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, null) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Scene = Engine.ActiveSceneHandle;
			m_Transform = (Transform)AttachComponent(typeof(Transform));
			if (!m_IsAsset) Engine.Register(this);
			if (components != null) foreach (Type t in components) AddComponent(t);
		}

		public Transform transform => m_Transform;

		public GameObject gameObject => this;

		public Scene scene => Engine.SceneFor(transform.root.gameObject.m_Scene);

		public bool activeSelf => m_ActiveSelf;

		public bool activeInHierarchy => !m_Destroyed && m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		internal bool IsLive => !m_Destroyed && !transform.root.gameObject.m_IsAsset;

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool wasActive = activeInHierarchy;
			m_ActiveSelf = value;
			if (IsLive && wasActive != activeInHierarchy) Engine.ActivationChanged(this, !wasActive);
		}

		public bool CompareTag(string tag) => this.tag == tag;

		internal Component AttachComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			SerializedState.FillDefaults(c);
			return c;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (!componentType.IsInstanceOfType(m_Transform)) ReplaceTransform(componentType);
				return m_Transform;
			}
			Component c = AttachComponent(componentType);
			// RequireComponent is not read here, so no required components are added; Unity adds
			// them.
			if (c is EventSystems.UIBehaviour && !(m_Transform is RectTransform)) ReplaceTransform(typeof(RectTransform));
			if (IsLive) Engine.ComponentAdded(c);
			return c;
		}

		void ReplaceTransform(Type type)
		{
			Transform old = m_Transform;
			m_Transform = (Transform)AttachComponent(type);
			m_Components.Remove(m_Transform);
			m_Components[m_Components.IndexOf(old)] = m_Transform;
			m_Transform.m_LocalPosition = old.m_LocalPosition;
			m_Transform.m_LocalRotation = old.m_LocalRotation;
			m_Transform.m_LocalScale = old.m_LocalScale;
			m_Transform.m_Parent = old.m_Parent;
			m_Transform.m_Children.AddRange(old.m_Children);
			if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = m_Transform;
			foreach (Transform c in old.m_Children) c.m_Parent = m_Transform;
			old.m_Destroyed = true;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public Component GetComponent(string type) => m_Components.FirstOrDefault(c => !c.m_Destroyed && c.GetType().Name == type);

		public bool TryGetComponent<T>(out T component)
		{
			component = GetComponent<T>();
			return component != null;
		}

		public T[] GetComponents<T>() => m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray();

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

		public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			found.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.transform.m_Children.ToArray()) Collect(child.gameObject, includeInactive, found);
		}

		public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			for (Transform t = transform; t != null; t = t.parent)
			{
				if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.GetComponents<T>());
			}
			return found.ToArray();
		}

		/// <summary>
		/// Names are compared whole; Unity's Find treats '/' in the name as a path through the
		/// hierarchy.
		/// </summary>
		public static GameObject Find(string name) => Engine.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);

		public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

		/// <summary>
		/// An undefined tag gives an empty array here, while Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.LiveObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
	}
}
