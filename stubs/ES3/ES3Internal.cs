// Stand-in for Easy Save 3's reference manager and ES3Prefab: the registered prefabs that saved objects are re-spawned from, by prefabId.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ES3Internal
{
	public class ES3Prefab : MonoBehaviour
	{
		public long prefabId;
	}

	// One manager serves every scene, as the game's prefabs are registered for all of them.
	public class ES3ReferenceMgrBase
	{
		static readonly ES3ReferenceMgrBase manager = new ES3ReferenceMgrBase();

		public List<ES3Prefab> prefabs = new List<ES3Prefab>();

		static ES3ReferenceMgrBase()
		{
			Engine.OnReset += manager.prefabs.Clear;
		}

		public static ES3ReferenceMgrBase GetManagerFromScene(Scene scene, bool create = true)
		{
			// Ignores scene and create; Easy Save 3 looks up each scene's own manager.
			return manager;
		}

		// Stand-in only: registers a prefab; a prefabId of 0 becomes a hash of the prefab's name, the same in every run.
		// A prefab registered again under the same id (the scene built anew) takes the place of the earlier one.
		public static void AddPrefab(ES3Prefab prefab)
		{
			if (prefab.prefabId == 0)
			{
				ulong hash = 14695981039346656037;
				foreach (char c in prefab.name)
					hash = (hash ^ c) * 1099511628211;
				prefab.prefabId = (long)hash;
			}
			manager.prefabs.RemoveAll(p => p.prefabId == prefab.prefabId);
			manager.prefabs.Add(prefab);
		}
	}
}
