/*
 * Holds an NPC's tuning values and replicated state for Photon Fusion. Properties marked
 * [Networked] (health, look-at and grounder IK weights, door open speed, the get-up flag and
 * attack speed multiplier) are synchronized by Fusion. The plain public fields are per-instance
 * settings, grouped under Header attributes in the Inspector. NPCTaser reads ammo and aim values
 * from here, and NPC_Hitbox sends damage to this class.
 */
using Fusion;
using Pathfinding;
using UnityEngine;

public partial class NPC : NetworkBehaviour
{
    [Networked]
    public float lookAtHeadWeight { get; set; } = 1f;

    public string firstName = "Dave";
    /// <summary>
    /// Kept as a string so leading zeros such as those in "010" survive.
    /// </summary>
    public string possesionNumber = "010";

    [Header("Health")]
    public float maxHealth = 100f;

    /// <summary>
    /// Starts at 100 to match the default maxHealth, but the two values are set independently.
    /// </summary>
    [Networked]
    public float health { get; set; } = 100f;
    public float unawareDmgMulti = 99f;
    public float lessUnawareDmgMulti = 3f;

    [Header("Stamina")]
    public float maxStamina = 100f;
    public float currentStamina = 100f;

    public int policeCheckAmount = 3;

    [Networked]
    public float openSpeed { get; set; } = 1f;

    public bool receiveCriticalDmg = true;

    [Networked]
    public bool canGetUp { get; set; } = true;
    public bool canDie = true;

    public GraphMask normalMask = GraphMask.everything;
    public GraphMask sidewalkMask = GraphMask.everything;

    [Networked]
    public float grounderIKWeight { get; set; } = 1f;
    public float walkSpeed = 1.7f;
    public float runSpeed = 5.5f;
    public float maxRigidSpeed = 1f;
    public float runSpeedMulti = 1f;

    [Header("Anger")]
    public float maxAnger = 100f;
    [HideInInspector]
    public float disturbanceToCallCops = 100;

    public float angerGrowMultiplier = 1;
    public float angerReduceMultiplier = 1;

    public float thresholdToNoticePlayer = 95;
    public float thresholdToHear = 95;

    public float angerCooldownTime = 5;

    private float minAngerToCheckAtGlimpse = 25f;

    public float callCopsTimeMulti = 1;
    private float copsCallTime = 4;

    public int chaseLevel = 1;

    [Header("Loot")]
    public int chanceToDropLoot = 25;

    public int dodgeChance = 25;

    public bool dropWeapon = true;
    public int chanceToBeScaredByGun = 50;

    [Networked]
    public float attackSpeedMulti { get; set; } = 1f;
    /// <summary>
    /// NPCTaser spends one per dart; once this reaches 0, the next ShootDart clears hasTaser
    /// instead of firing.
    /// </summary>
    public int ammoLeft = 2;
    public float shootDistance = 20;
    /// <summary>
    /// A percentage: NPCTaser's vertical spread is (100 - aimAccuracy) / 50, so 75 gives ±0.5 and
    /// 100 gives none.
    /// </summary>
    public float aimAccuracy = 75;

    public bool relockDoors = true;

    [HideInInspector]
    public float extraSightMultiplier = 1;

    public float spotPlayerMultiplier = 1;
    [HideInInspector]
    public float maxLookAngle = 75f;

    public float spotNearbyTimer = 1;
    public float losePlayerTime = 2f;

    [HideInInspector]
    public float extraHearingMultiplier = 1;

    public bool moveToBehaviourPosAtStart = true;
    public bool callPoliceIfDroneSpotted = true;
}
