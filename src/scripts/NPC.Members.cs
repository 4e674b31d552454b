/*
 * Declares an NPC's state in two groups. Plain local fields hold the nearest player, whether a
 * player is in view, melee mode and sleepiness. Fusion-networked properties hold knockdown, being
 * tied up with its break-free timers, interrogation, sleep, fleeing, weapon, anger, routine
 * visibility and a behaviour index string. The animator booleans carry the NPC's animation states
 * as networked flags.
 */
using Fusion;

public partial class NPC : NetworkBehaviour
{
    public FPP_Player nearestPlayer;
    public bool playerInFOV;
    public bool meleeAttack;
    /// <summary>
    /// This is a plain field, so unlike the networked sleeping flag it is not replicated to other
    /// peers.
    /// </summary>
    public float sleepiness;

    [Networked] public bool knockedDown { get; set; }
    [Networked] public float knockdownTime { get; set; }
    [Networked] public bool isTiedUp { get; set; }
    [Networked] public float breakTiesTimer { get; set; }
    [Networked] public float maxTiesTime { get; set; }
    [Networked] public bool wasInterrogated { get; set; }
    [Networked] public bool sleeping { get; set; }
    [Networked] public bool runAway { get; set; }
    [Networked] public bool weaponActive { get; set; }
    [Networked] public float currentAnger { get; set; }
    [Networked] public bool canViewRoutines { get; set; }
    /// <summary>
    /// Networked strings need a fixed capacity, here 48 characters, and this one starts empty.
    /// </summary>
    [Networked, Capacity(48)] public string behaviourIndexes { get; set; } = "";

    /// <summary>
    /// Networked body speed, kept beside the animator flags that follow.
    /// </summary>
    [Networked] public float rigidbodySpeed { get; set; }
    /// <summary>
    /// Starts at 1 rather than the default 0.
    /// </summary>
    [Networked] public float attackSpeed { get; set; } = 1f;
    [Networked] public bool animatorIdle1 { get; set; }
    [Networked] public bool animatorIdle2 { get; set; }
    [Networked] public bool animatorWalking { get; set; }
    [Networked] public bool animatorRunning { get; set; }
    [Networked] public bool animatorWorkOn { get; set; }
    [Networked] public bool animatorDance { get; set; }
    [Networked] public bool animatorSitting { get; set; }
    [Networked] public bool animatorDrink { get; set; }
    [Networked] public bool animatorSitDown { get; set; }
    [Networked] public bool animatorSleeping { get; set; }
    [Networked] public bool animatorSitUp { get; set; }
    [Networked] public bool animatorOpening { get; set; }
    [Networked] public bool animatorLookAround { get; set; }
    [Networked] public bool animatorSurprised { get; set; }
    [Networked] public bool animatorScared { get; set; }
    [Networked] public bool animatorAttack1 { get; set; }
    [Networked] public bool animatorAttack2 { get; set; }
    [Networked] public bool animatorAttack3 { get; set; }
    [Networked] public bool animatorDodge { get; set; }
    [Networked] public bool animatorCriticalHit { get; set; }
    [Networked] public bool animatorKnockedDown { get; set; }
    [Networked] public bool animatorTazed { get; set; }
    [Networked] public bool animatorWakeUp { get; set; }
    [Networked] public bool animatorKneel { get; set; }
    [Networked] public bool animatorAimGun { get; set; }
}
