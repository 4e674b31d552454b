/*
 * Highlights items in the level that can fill open computer requests. Update polls once a second
 * until the world is ready and every player has spawned. Then only the state authority runs
 * GetRequestedItems. That coroutine gathers the tagged Pickupables that are not already on the
 * truck and works out which incomplete requests they can serve. It picks up to three of those
 * requests at random and sends an RPC for each matched item, which places a marker on that item.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fusion;
using UnityEngine;

public class RequestsBeacon : NetworkBehaviour
{
	private bool tryLoad;

	private float loadTimer;

	public GameObject itemMarker;

	private void Start()
	{
		tryLoad = true;
	}

	public IEnumerator GetRequestedItems()
	{
		// Gives the level time to settle after loading. Nothing is marked in the "PlayerHideout"
		// map, and the coroutine stops quietly if the computer, the truck or the request list is
		// missing.
		yield return new WaitForSeconds(2.5f);
		if (WorldManager.Instance.loadedMapName == "PlayerHideout")
		{
			yield break;
		}
		GameObject computer = GameObject.FindGameObjectWithTag("Computer");
		if (computer == null)
		{
			yield break;
		}
		SaveTruckItems truck = WorldManager.Instance.truckItemsSaver;
		if (truck == null)
		{
			yield break;
		}
		Computer comp = computer.GetComponent<Computer>();
		if (comp == null || comp.requests == null || comp.requests.allRequests == null)
		{
			yield break;
		}
		// Items already detected on the truck are excluded from the candidates below, so they are
		// never marked.
		List<Pickupable> itemsOnTruck = new List<Pickupable>();
		foreach (GameObject obj in truck.sensor.Detections)
		{
			Pickupable pickupable = obj.GetComponent<Pickupable>();
			if ((bool)pickupable && pickupable.assignedItem != null)
			{
				itemsOnTruck.Add(pickupable);
			}
		}
		List<ItemRequestUI> linqUnseen = comp.requests.allRequests.Where((ItemRequestUI r) => r != null && !r.isCompleted).ToList();
		if (linqUnseen.Count == 0)
		{
			yield break;
		}
		GameObject[] allItems = GameObject.FindGameObjectsWithTag("Pickupable");
		List<Pickupable> itemCandidates = new List<Pickupable>();
		GameObject[] array = allItems;
		foreach (GameObject obj2 in array)
		{
			Pickupable component = obj2.GetComponent<Pickupable>();
			if (component != null && component.assignedItem != null && !itemsOnTruck.Contains(component))
			{
				itemCandidates.Add(component);
			}
		}
		if (itemCandidates.Count == 0)
		{
			yield break;
		}
		Dictionary<Item, int> availableCount = new Dictionary<Item, int>();
		foreach (Pickupable item2 in itemCandidates)
		{
			if (!availableCount.TryGetValue(item2.assignedItem, out var v))
			{
				availableCount[item2.assignedItem] = 1;
			}
			else
			{
				availableCount[item2.assignedItem] = v + 1;
			}
		}
		List<(ItemRequestUI request, List<Pickupable> matched)> satisfiableRequests = new List<(ItemRequestUI, List<Pickupable>)>();
		foreach (ItemRequestUI req in linqUnseen)
		{
			if (req.requests == null)
			{
				continue;
			}
			// Counts how many of each item a request needs. For example, a request listing A, A
			// and B gives {A: 2, B: 1}.
			Dictionary<Item, int> reqNeed = new Dictionary<Item, int>();
			foreach (ItemRequest subReq in req.requests)
			{
				if (subReq != null && !(subReq.requestedItem == null))
				{
					if (!reqNeed.TryGetValue(subReq.requestedItem, out var v2))
					{
						reqNeed[subReq.requestedItem] = 1;
					}
					else
					{
						reqNeed[subReq.requestedItem] = v2 + 1;
					}
				}
			}
			List<Pickupable> matched2 = new List<Pickupable>();
			Dictionary<Item, int> remaining = new Dictionary<Item, int>(reqNeed);
			// Takes candidates in scene order until each needed count runs out, so with three A's
			// available only two are taken for {A: 2}.
			foreach (Pickupable candidate in itemCandidates)
			{
				Item item = candidate.assignedItem;
				if (!(item == null) && remaining.TryGetValue(item, out var remainingCount) && remainingCount > 0)
				{
					matched2.Add(candidate);
					remaining[item] = remainingCount - 1;
				}
			}
			if (matched2.Count > 0)
			{
				satisfiableRequests.Add((req, matched2));
			}
			foreach (Pickupable candidate2 in itemCandidates)
			{
				Item item = candidate2.assignedItem;
				if (!(item == null) && remaining.TryGetValue(item, out var remainingCount) && remainingCount > 0)
				{
					matched2.Add(candidate2);
					remaining[item] = remainingCount - 1;
					if (remaining.Values.All((int v) => v <= 0))
					{
						break;
					}
				}
			}
			if (remaining.Values.All((int v) => v <= 0))
			{
				satisfiableRequests.Add((req, matched2));
			}
		}
		List<Pickupable> toMark = new List<Pickupable>();
		if (satisfiableRequests.Count <= 0)
		{
			yield break;
		}
		// Each request gets one random sort key, which shuffles the list before Take keeps the
		// first k. With five satisfiable requests three are chosen; with two, both are chosen.
		int k = Mathf.Min(3, satisfiableRequests.Count);
		List<(ItemRequestUI request, List<Pickupable> matched)> randomRequests = satisfiableRequests.OrderBy<(ItemRequestUI, List<Pickupable>), float>(((ItemRequestUI request, List<Pickupable> matched) x) => Random.value).Take(k).ToList();
		foreach (var (_, matched) in randomRequests)
		{
			foreach (Pickupable toMarkCandidate in matched)
			{
				// An item matched by more than one chosen request still gets only one marker.
				if (!toMark.Contains(toMarkCandidate))
				{
					RPC_SpawnMarkerOnItem(toMarkCandidate.GetComponent<NetworkObject>().Id);
					toMark.Add(toMarkCandidate);
				}
			}
		}
	}

	/// <summary>
	/// Finds the item by its network id and does nothing if it no longer exists. The marker is
	/// parented with its world position kept, so it follows the item.
	/// </summary>
	[Rpc]
	public void RPC_SpawnMarkerOnItem(NetworkId itemID)
	{
		NetworkObject no = base.Runner.FindObject(itemID);
		if (no != null)
		{
			GameObject obj = UnityEngine.Object.Instantiate(itemMarker, no.transform.position, Quaternion.identity);
			obj.transform.SetParent(no.transform, true);
		}
	}

	private void Update()
	{
		if (!tryLoad)
		{
			return;
		}
		loadTimer += Time.deltaTime;
		if (loadTimer < 1f)
		{
			return;
		}
		loadTimer = 0f;
		WorldManager instance = WorldManager.Instance;
		if (instance.isReadyToPlay() && instance.allPlayersSpawned())
		{
			// Cleared on every peer so the check stops; only the state authority starts the
			// search.
			tryLoad = false;
			if (base.HasStateAuthority)
			{
				StartCoroutine(GetRequestedItems());
			}
		}
	}
}
