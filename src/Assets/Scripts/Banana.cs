/*
 * Networked banana that acts only on the state-authority peer: a running player touching it takes
 * 999 damage, and an NPC that is not already down is knocked down. Either way it then plays its
 * slip sound and removes itself.
 */
using UnityEngine;
using Fusion;

public class Banana : NetworkBehaviour
{
	public AudioSource slipSound;

	[Rpc]
	public void RPC_Slip()
	{
		// The sound is unparented before the object is destroyed, so it is no longer a child of
		// that object.
		slipSound.transform.SetParent(null);
		slipSound.Play();
		gameObject.GetComponent<Pickupable>().RPC_Destroy(false, false);
	}

	void OnTriggerEnter(Collider collision)
	{
		if (!HasStateAuthority)
			return;

		if (collision.gameObject.GetComponent<FPP_Player>() && collision.gameObject.GetComponent<FPP_Player>().running)
		{
			collision.gameObject.GetComponent<FPP_Player>().RPC_DealDamage(999f);

			RPC_Slip();
		}
		else if (collision.gameObject.GetComponent<NPC_Hitbox>())
		{
			WorldManager world = WorldManager.Instance;
			NPC npc = collision.gameObject.GetComponent<NPC_Hitbox>().assignedNPC;

			// An NPC that is already down is ignored, so the banana is not used up and the
			// challenge does not advance again.
			if (npc.knockedDown == true)
				return;

			npc.RPC_KnockDown(0.35f);

			world.challengesManager.RPC_AdvanceChallenge("used_banana");

			if (npc.messageOnBananaSlip != "")
			{
				world.RPC_MessageFromNPC(npc.messageOnBananaSlip);
			}

			RPC_Slip();
		}
	}
}
