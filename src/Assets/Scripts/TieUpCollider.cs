/*
 * Turns on the tie-up collider only while its NPC is knocked down, able to get up and not yet
 * tied. RPC_TieUp ties the NPC and plays the tie-up clip.
 */
using UnityEngine;
using Fusion;

public class TieUpCollider : MonoBehaviour
{
	public NPC npc;
	public Item zipTieItem;
	public Collider myCol;
	public AudioClip tieUpClip;

	[Rpc]
	public void RPC_TieUp()
	{
		npc.RPC_TieUp();
		GetComponent<AudioSource>().PlayOneShot(tieUpClip);
	}

	void Update()
	{
		// Nothing happens until the NPC is ready and has a runner.
		if (npc.Runner == null || !npc.isReady)
			return;

		if (npc.isTiedUp == false && npc.knockedDown && npc.canGetUp)
		{
			myCol.enabled = true;
		}
		else
		{
			myCol.enabled = false;
		}
	}
}
