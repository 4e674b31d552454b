// Stand-in for UnityEngine.Object: a destroyed object equals null; Instantiate, Destroy, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		[NonSerialized] internal bool m_Destroyed;
		[NonSerialized] internal bool m_DestroyPending;
		[NonSerialized] readonly int m_Id = ++s_NextId;
		[NonSerialized] string m_Name = "";

		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value ?? ""; }
		}

		public override int GetHashCode() => m_Id;

		public override bool Equals(object other) => other is Object o ? this == o : other == null && this == null;

		public override string ToString() => name + " (" + GetType().Name + ")";

		static bool IsNull(Object o) => (object)o == null || o.m_Destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public static implicit operator bool(Object o) => !IsNull(o);

		public static void Destroy(Object obj)
		{
			if (IsNull(obj) || obj.m_DestroyPending) return;
			obj.m_DestroyPending = true;
			Engine.QueueDestroy(obj);
		}

		/// <summary>
		/// The delay t is ignored and the object is queued at once; Unity destroys it after t
		/// seconds.
		/// </summary>
		public static void Destroy(Object obj, float t) => Destroy(obj);

		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// A child's root is moved here; Unity only warns for an object that is not a root and
			// leaves it in place.
			if (go != null) go.transform.root.gameObject.m_Scene = Engine.DontDestroyScene;
		}

		public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, null, null, false);

		public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent, null, null, false);

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => Cloner.Clone(original, parent, null, null, worldPositionStays);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Cloner.Clone(original, null, position, rotation, true);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Cloner.Clone(original, parent, position, rotation, true);

		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>(false).FirstOrDefault();

		public static T FindObjectOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType<T>(includeInactive).FirstOrDefault();

		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
		{
			var found = new List<T>();
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (go is T t) found.Add(t);
				foreach (Component c in go.m_Components)
				{
					if (c is T ct) found.Add(ct);
				}
			}
			return found.ToArray();
		}

	}
}
