// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent (listeners added by code; Invoke calls them).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public class UnityEvent
	{
		readonly List<UnityAction> m_Calls = new List<UnityAction>();

		public void AddListener(UnityAction call) => m_Calls.Add(call);

		public void RemoveListener(UnityAction call) => m_Calls.Remove(call);

		public void RemoveAllListeners() => m_Calls.Clear();

		public void Invoke()
		{
			foreach (UnityAction call in m_Calls.ToArray()) call();
		}
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);

		public void RemoveListener(UnityAction<T0> call) => m_Calls.Remove(call);

		public void RemoveAllListeners() => m_Calls.Clear();

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in m_Calls.ToArray()) call(arg0);
		}
	}
}
