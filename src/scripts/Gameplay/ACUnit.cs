/*
 * Lets sleep gas inserted into an AC unit sedate NPCs. The insert goes as an RPC to the state
 * authority, which starts the timer and looks up the Posession whose number matches
 * posessionNumber. While the timer runs, Update adds gasPower sleepiness every frame, not scaled
 * by deltaTime, to each NPC of that Posession that isn't on the sidewalk.
 */
using Fusion;
using UnityEngine;

public class ACUnit : NetworkBehaviour
{
    public string posessionNumber = "010";
    public Item sleepGasItem;
    public float gasTime = 20f;
    public float gasPower = 25f;

    Posession myPosession;
    float gasTimer;

    public void SleepGasInserted()
    {
        RPC_InsertSleepGas();
    }

    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_InsertSleepGas()
    {
        gasTimer = gasTime;

        foreach (GameObject wp in GameObject.FindGameObjectsWithTag("PosessionScript"))
        {
            if (wp.GetComponent<Posession>().posessionNumber == posessionNumber)
            {
                // If several objects match, the last one found wins. If none matches, myPosession
                // stays null and Update does nothing.
                myPosession = wp.GetComponent<Posession>();
            }
        }
    }

    private void Update()
    {
        if (gasTimer <= 0 || myPosession == null) return;

        gasTimer -= Time.deltaTime;

        foreach (NPC npc in myPosession.npcs)
        {
            if (!npc.isOnSidewalk)
            {
                npc.AddSleepiness(gasPower);
            }
        }
    }
}
