/*
 * Settings for one tutorial step, read by TutorialJobs while the step is current: its tasks, which
 * pinboard, website and shop items stay locked, optional NPC behaviour and deafness, a frozen time
 * of day, and voice lines played once. Its Start and Update do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialJob : MonoBehaviour
{
    public TutorialJobs mainScript;
    public string jobID;
    public List<TutorialTask> tasks;

    public bool endOfTutorial;

    public bool blockPinboard;
    public bool blockStore;
    public bool blockJobs;
    public bool blockItemRequests;
    public bool blockTips;
    public bool blockFurniture;
    public bool blockPolice;
    public bool blockFinalize;
    public bool respawnOnDeath;
    public bool blockShopItems;
    public List<ShopButton> shopItemsToBlock;
    public bool setBehaviourToNPC;
    public bool setThatNPCToDeaf;
    public NPC_Behaviour behaviour;
    public NPC npc;
    public bool stopTime;
    public float setTime = 21;
    public List<VA_Sequence> voiceSequences;
    public float playDelay = 0.5f;
    public bool playedVA;
    public bool goBackToPreviousJobIfNotCompleted;

    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
