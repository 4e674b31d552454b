/*
 * Holds the three-number combination for a networked safe. Start waits until the world is ready
 * and all players have spawned, then the state authority generates values and broadcasts them via
 * RPC_SetValues. For a non-practice safe, it then enables an item trigger and deactivates the safe
 * if no items are inside and its job no longer needs it. RPC_SetUnlocked, called on a win,
 * advances the job and either hides notes and removes this component, or, for a practice safe,
 * generates a new combination.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fusion;
using Micosmo.SensorToolkit;
using UnityEngine;

public class Safe : NetworkBehaviour
{
	public List<int> values;
	/// <summary>
	/// Filled by the minigame as values are revealed and shown in its value texts.
	/// </summary>
	public List<int> discoveredValues;
	public Item stethoscopeItem;
	public GameObject safeMinigame;
	public bool isPracticeSafe;
	public bool advanceJobOnUnlocked;
	public TriggerSensor itemTrigger;
	public GameObject mainObj;

	private IEnumerator Start()
	{
		WorldManager WM = WorldManager.Instance;
		// Polls once per second until both world conditions are met.
		while (!WM.isReadyToPlay() || !WM.allPlayersSpawned())
		{
			yield return new WaitForSeconds(1f);
		}
		if (base.HasStateAuthority)
		{
			GenerateValues();
			if (!isPracticeSafe)
			{
				yield return new WaitForSeconds(2.5f);
				itemTrigger.gameObject.SetActive(value: true);
				yield return new WaitForSeconds(1f);
				CheckForItems();
			}
		}
	}

	public void CheckForItems()
	{
		// If items are detected, only the trigger is turned off and the safe stays. If the safe is
		// empty and advancing a still-incomplete job, it also stays.
		if (itemTrigger.Detections.Count > 0)
		{
			itemTrigger.gameObject.SetActive(value: false);
		}
		else if (!advanceJobOnUnlocked || base.GetComponent<JobAdvance>().job.isCompleted)
		{
			RPC_DeactivateSafe();
		}
	}

	[Rpc]
	public void RPC_DeactivateSafe()
	{
		Debug.Log("No items in safe - deactivating it");
		mainObj.SetActive(value: false);
		DisableRelatedNotes();
	}

	[Rpc]
	public void RPC_SetUnlocked()
	{
		// Only the state authority advances the job, so the job advance is sent once.
		if (base.HasStateAuthority && advanceJobOnUnlocked)
		{
			base.GetComponent<JobAdvance>().RPC_AdvanceJob();
		}
		// A real safe hides its notes and removes this component. A practice safe gets a fresh
		// combination instead.
		if (!isPracticeSafe)
		{
			DisableRelatedNotes();
			UnityEngine.Object.Destroy(this);
			return;
		}
		values.Clear();
		GenerateValues();
	}

	public void DisableRelatedNotes()
	{
		GameObject[] array = GameObject.FindGameObjectsWithTag("Note");
		foreach (GameObject gameObject in array)
		{
			Note component = gameObject.GetComponent<Note>();
			if (component != null && component.assignedSafe == this)
			{
				component.gameObject.SetActive(false);
			}
		}
	}

	public void GenerateValues()
	{
		// Range(5, 95) yields 5 through 99. A Fisher–Yates shuffle followed by Take(3) gives three
		// distinct values.
		List<int> list = Enumerable.ToList(Enumerable.Range(5, 95));
		for (int num = list.Count - 1; num > 0; num--)
		{
			int index = Random.Range(0, num + 1);
			int value = list[index];
			int value2 = list[num];
			list[num] = value;
			list[index] = value2;
		}
		values = list.Take(3).ToList();
		RPC_SetValues(values.ToArray());
	}

	[Rpc(RpcSources.StateAuthority, RpcTargets.All)]
	public void RPC_SetValues(int[] value)
	{
		// Every peer replaces its list with the authority's array, so all clients share one
		// combination.
		values.Clear();
		int[] array = value;
		foreach (int item in array)
		{
			values.Add(item);
		}
	}
}
