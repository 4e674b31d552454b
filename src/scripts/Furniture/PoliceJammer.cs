/*
 * Marks the police network as disrupted once the world is ready, but only on the state authority.
 */
using System.Collections;
using Fusion;
using UnityEngine;

public class PoliceJammer : NetworkBehaviour
{
	private IEnumerator Start()
	{
		WorldManager WM = WorldManager.Instance;
		// Polls every quarter second until the world reports ready.
		while (!WM.isReadyToPlay())
		{
			yield return new WaitForSeconds(0.25f);
		}
		if (base.HasStateAuthority && WM.policeManager != null)
		{
			WM.policeManager.disruptedNetwork = true;
		}
	}
}
