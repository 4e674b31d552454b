/*
 * Runs a one-day grow cycle for a weed rack with networked state that the state authority saves
 * and loads. Planting sets the growth day to the next day. When the rack is loaded on a later day,
 * the seeds turn into a harvestable crop. Harvesting gives the package to the local player, and an
 * RPC clears the state on the authority. Every rack reads and writes the same two Easy Save keys.
 */
using System.Collections;
using System.Collections.Generic;
using Fusion;
using UnityEngine;

public class WeedRack : NetworkBehaviour
{
	[Networked]
	public bool seedsPlanted { get; set; }

	[Networked]
	public int grownOnDay { get; set; } = 1;

	[Networked]
	public bool readyToBeHarvested { get; set; }

	public GameObject grownObj;

	public GameObject plantedObj;

	public Item requiredWeedSeeds;

	public Item harvestedPackage;

	private WorldManager WM;

	private bool loaded;

	private bool rackReset;

	private IEnumerator Start()
	{
		WM = WorldManager.Instance;
		// Waits until the world is ready and every player has spawned, then only the authority
		// loads.
		while (!WM.isReadyToPlay() || !WM.allPlayersSpawned())
		{
			yield return new WaitForSeconds(0.25f);
		}
		if (base.HasStateAuthority)
		{
			LoadRack();
		}
	}

	public void LoadRack()
	{
		ES3Settings baseSettings = new ES3Settings(ES3.Location.Cache);
		seedsPlanted = ES3.Load("SeedsPlanted", false, baseSettings);
		grownOnDay = ES3.Load("GrownOnDay", 1, baseSettings);
		// The crop matures only on load, when the current day has reached grownOnDay, seeds are
		// planted and fakeHour is set. For example, seeds planted on day 3 are ready on day 4 or
		// later.
		if (WM.currentDay >= grownOnDay && seedsPlanted && WM.fakeHour)
		{
			seedsPlanted = false;
			readyToBeHarvested = true;
		}
	}

	public void SaveRack()
	{
		ES3Settings baseSettings = new ES3Settings(ES3.Location.Cache);
		ES3.Save("SeedsPlanted", seedsPlanted, baseSettings);
		ES3.Save("GrownOnDay", grownOnDay, baseSettings);
	}

	public void Harvest()
	{
		if (readyToBeHarvested)
		{
			// The package goes to the player who calls this. The rack state is then cleared on the
			// authority through the RPC.
			WM.localPlayer.inventory.AddItem(harvestedPackage, 0f, "");
			WM.localPlayer.inventory.ActivateCurrentSlot();
			RPC_Harvested();
		}
	}

	[Rpc(RpcSources.All, RpcTargets.StateAuthority)]
	public void RPC_Harvested()
	{
		seedsPlanted = false;
		readyToBeHarvested = false;
		SaveRack();
	}

	[Rpc(RpcSources.All, RpcTargets.StateAuthority)]
	public void RPC_PlantSeeds()
	{
		// Planting again while seeds are already in does not push back the growth day.
		if (!seedsPlanted)
		{
			seedsPlanted = true;
			grownOnDay = WM.currentDay + 1;
			SaveRack();
		}
	}

	public void CheckWeed()
	{
		plantedObj.SetActive(seedsPlanted);
		grownObj.SetActive(readyToBeHarvested);
	}

	/// <summary>
	/// The rackReset flag limits this to one reset per rack instance.
	/// </summary>
	public void ResetRack()
	{
		if (!rackReset)
		{
			rackReset = true;
			seedsPlanted = false;
			grownOnDay = 0;
			readyToBeHarvested = false;
			SaveRack();
		}
	}

	private void Update()
	{
		// Shows the planted and grown models to match the networked state every frame once the
		// world is ready.
		if (WM.isReadyToPlay())
		{
			CheckWeed();
		}
	}
}
