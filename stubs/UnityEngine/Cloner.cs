// What Object.Instantiate does: copies a GameObject with its children and components; references inside the copy point into the copy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation, bool worldPositionStays) where T : Object
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				var asset = (Object)Activator.CreateInstance(original.GetType(), true);
				SerializedState.CopyFields(original, asset, new Dictionary<Object, Object>());
				asset.name = original.name + "(Clone)";
				return (T)asset;
			}
			var map = new Dictionary<Object, Object>();
			GameObject root = CopyTree(source, map);
			root.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component from) SerializedState.CopyFields(from, pair.Value, map);
			}
			if (parent != null) root.transform.SetParent(parent, worldPositionStays && position == null);
			if (position != null) root.transform.position = position.Value;
			if (rotation != null) root.transform.rotation = rotation.Value;
			root.m_Scene = parent != null ? parent.root.gameObject.m_Scene : Engine.ActiveSceneHandle;
			if (root.IsLive) Engine.WakeAll(Subtree(root));
			return original is GameObject ? (T)(Object)root : (T)map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name);
			copy.m_IsAsset = true;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.isStatic = source.isStatic;
			copy.m_ActiveSelf = source.m_ActiveSelf;
			map[source] = copy;
			Transform st = source.transform;
			foreach (Component c in source.m_Components)
			{
				if (c.m_Destroyed) continue;
				map[c] = c is Transform ? copy.AddComponent(c.GetType()) : copy.AttachComponent(c.GetType());
			}
			Transform ct = copy.transform;
			ct.m_LocalPosition = st.m_LocalPosition;
			ct.m_LocalRotation = st.m_LocalRotation;
			ct.m_LocalScale = st.m_LocalScale;
			foreach (Transform child in st.m_Children)
			{
				GameObject c = CopyTree(child.gameObject, map);
				c.m_IsAsset = false;
				c.transform.m_Parent = ct;
				ct.m_Children.Add(c.transform);
			}
			copy.m_IsAsset = false;
			Engine.Changed();
			return copy;
		}

		static IEnumerable<GameObject> Subtree(GameObject go)
		{
			yield return go;
			foreach (Transform t in go.transform.m_Children)
			{
				foreach (GameObject g in Subtree(t.gameObject)) yield return g;
			}
		}
	}
}
