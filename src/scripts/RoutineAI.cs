/*
 * Walks an agent through a list of display behaviours in order, leaving a numbered marker at each
 * point it reaches and footstep sprites along the way, then destroys itself after a delay.
 * AssignInfo must be called first to set the list and start walking. Update then steers the RichAI
 * toward the current behaviour's point each frame and calls SpawnInfo on arrival, which advances
 * through NextPoint. Both markers and footsteps are recorded in objectsToDestroy and are removed
 * together with this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoutineAI : MonoBehaviour
{
    public Pathfinding.RichAI myAI;
    public Micosmo.SensorToolkit.RaySensor groundSensor;
    public GameObject footstepPrefab;
    private float stepTimer;
    public RoutineMarker routineMarker;
    private bool isLeftFoot;
    public List<DisplayBehaviour> behaviours;
    private bool isWorking;
    private int currentIndex;
    private Vector3 lastStepPos;

    private bool destroyInTime;
    private float destroyTimer;

    public List<GameObject> objectsToDestroy;

    private void Start()
    {

    }

    /// <summary>
    /// Resets the index to zero, so walking starts at behaviours[0].
    /// </summary>
    public void AssignInfo(List<DisplayBehaviour> listt)
    {
        behaviours = listt;
        currentIndex = 0;
        isWorking = true;
    }

    public void SpawnInfo()
    {
        var display = Instantiate(routineMarker.gameObject, transform.position + new Vector3(0f, 0.75f, 0f), Quaternion.identity);
        // Labels are 1-based. For example, index 0 with startHour 8 and endHour 12 shows "1" and
        // "8:00 - 12:00".
        display.GetComponent<RoutineMarker>().Display(currentIndex + 1, behaviours[currentIndex].startHour.ToString() + ":00 - " + behaviours[currentIndex].endHour.ToString() + ":00", behaviours[currentIndex].behaviourScript);
        objectsToDestroy.Add(display);

        // Advancing comes after the marker because the label reads the current index.
        NextPoint();
    }

    public void NextPoint()
    {
        currentIndex++;
        // Once past the last behaviour, walking stops and a 30 second self-destroy countdown
        // starts.
        if(currentIndex >= behaviours.Count)
        {
            isWorking = false;
            destroyInTime = true;
            destroyTimer = 30f;
        }
        else
        {
            isWorking = true;
        }
    }

    private void OnDestroy()
    {
        foreach(var obj in objectsToDestroy)
        {
            if (obj != null) Destroy(obj);
        }
    }

    private void Update()
    {
        // Only NextPoint sets this flag, after the final point.
        if (destroyInTime)
        {
            destroyTimer -= Time.deltaTime;
            if(destroyTimer <= 0f)
            {
                Destroy(gameObject);
            }
        }

        if (isWorking)
        {
            myAI.destination = behaviours[currentIndex].behaviourScript.pointToReach.position;
            stepTimer += Time.deltaTime;
            float distToPoint = Vector3.Distance(transform.position, myAI.destination);
            // A step is attempted every 0.15 s, and the foot alternates on each attempt.
            if (stepTimer > 0.15f)
            {
                stepTimer = 0f;
                isLeftFoot = !isLeftFoot;
                groundSensor.Pulse();
                // A footprint is placed only when the ground is hit, the agent is more than 1.5
                // units from the target, and it has moved more than 0.5 units since the last
                // footprint.
                if (groundSensor.GetNearestDetection() != null && distToPoint > 1.5f && Vector3.Distance(transform.position, lastStepPos) > 0.5f)
                {
                    var hit = groundSensor.GetDetectionRayHit(groundSensor.GetNearestDetection());
                    lastStepPos = transform.position;
                    var newStep = Instantiate(footstepPrefab, hit.Point, Quaternion.LookRotation(hit.Normal));

                    newStep.GetComponent<SpriteRenderer>().flipX = !isLeftFoot;
                    // Keeps the x and z tilt from the surface normal but takes the yaw from the
                    // agent's heading.
                    newStep.transform.rotation = Quaternion.Euler(newStep.transform.eulerAngles.x, transform.eulerAngles.y, newStep.transform.eulerAngles.z);
                    // Right steps (isLeftFoot false) shift +0.25 along the footprint's right and
                    // are flipped; left steps shift −0.25.
                    if (!isLeftFoot)
                    {
                        newStep.transform.position += newStep.transform.right * 0.25f;
                    }
                    else
                    {
                        newStep.transform.position -= newStep.transform.right * 0.25f;

                    }

                    objectsToDestroy.Add(newStep);
                }
            }
            // On arrival, the destination switches to the next point on the following frame
            // because SpawnInfo advances the index.
            if (myAI.reachedDestination || (distToPoint < 2f && myAI.reachedEndOfPath))
            {
                SpawnInfo();
            }
        }
    }
}
