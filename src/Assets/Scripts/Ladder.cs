/*
 * Holds a ladder's climb anchor points and decides whether a climb may start: CheckIfCanClimb
 * combines a top obstruction ray, the ladder's own rigidbody speed and the blockUse flag that
 * RPC_BlockUse sets across the network.
 */
using System.Collections.Generic;
using UnityEngine;
using Micosmo.SensorToolkit;
using Fusion;

public partial class Ladder : NetworkBehaviour
{
    public Transform startClimbPosition;
    public Transform endClimbPosition;
    public Transform fullyClimbPos;
    public Transform lookAt;
    public Vector3 eulerAngles;

    [Rpc]
    public void RPC_BlockUse(bool tru)
    {
        if (tru)
        {
            if (gameObject.GetComponent<Rigidbody>())
            {
                // Blocking also freezes the rigidbody; unblocking only clears the flag and leaves
                // the rigidbody kinematic.
                gameObject.GetComponent<Rigidbody>().isKinematic = true;
            }
            blockUse = true;
        }
        else
        {
            blockUse = false;
        }
    }

    public List<AudioClip> climbFootsteps;
    public RaySensor topSensor;
    public bool requireSkill;
    public string skillID;

    public bool CheckIfCanClimb()
    {
        bool can = false;

        if (topSensor == null)
        {
            can = true;
        }

        if (topSensor != null)
        {
            topSensor.Pulse();

            if (topSensor.IsObstructed)
            {
                can = false;
            }
            else
            {
                can = true;
            }
        }

        // Later checks can only veto: a rigidbody moving faster than 0.25 units per second refuses
        // the climb even when the top ray is clear.
        if (GetComponent<Rigidbody>())
        {
            if (GetComponent<Rigidbody>().velocity.magnitude > 0.25f)
            {
                can = false;
            }
        }

        if(blockUse == true)
        {
            can = false;
        }

        return can;
    }


}
