// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent (listeners added by code; Invoke calls them).
// Instantiate keeps a listener that is a method of an Object, as Unity keeps a persistent call, pointed at that Object's copy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	internal interface IPersistentCalls
	{
		object CopyFor(Dictionary<Object, Object> map);
	}

	static class PersistentCalls
	{
		/// <summary>
		/// Listeners added by code whose target is an Object are copied too, while Unity's
		/// Instantiate copies only persistent calls.
		/// </summary>
		internal static IEnumerable<T> Copy<T>(List<T> calls, Dictionary<Object, Object> map) where T : Delegate =>
			calls.Where(c => c.Target is Object).Select(c => (T)Delegate.CreateDelegate(typeof(T), map.TryGetValue((Object)c.Target, out Object o) ? o : c.Target, c.Method));
	}

	[Serializable]
	public class UnityEvent : IPersistentCalls
	{
		readonly List<UnityAction> m_Calls = new List<UnityAction>();

		public void AddListener(UnityAction call) => m_Calls.Add(call);

		public void RemoveListener(UnityAction call) => m_Calls.Remove(call);

		public void RemoveAllListeners() => m_Calls.Clear();

		public void Invoke()
		{
			foreach (UnityAction call in m_Calls.ToArray()) call();
		}

		object IPersistentCalls.CopyFor(Dictionary<Object, Object> map)
		{
			var copy = (UnityEvent)Activator.CreateInstance(GetType(), true);
			copy.m_Calls.AddRange(PersistentCalls.Copy(m_Calls, map));
			return copy;
		}
	}

	[Serializable]
	public class UnityEvent<T0> : IPersistentCalls
	{
		readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);

		public void RemoveListener(UnityAction<T0> call) => m_Calls.Remove(call);

		public void RemoveAllListeners() => m_Calls.Clear();

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in m_Calls.ToArray()) call(arg0);
		}

		object IPersistentCalls.CopyFor(Dictionary<Object, Object> map)
		{
			var copy = (UnityEvent<T0>)Activator.CreateInstance(GetType(), true);
			copy.m_Calls.AddRange(PersistentCalls.Copy(m_Calls, map));
			return copy;
		}
	}
}
