/*
 * Doorbell plays a chime when pressed through an RPC. On the state authority it alerts the first
 * NPC-tagged object whose possession number matches the bell's. A one-second cooldown blocks
 * repeat presses, and it counts down only once the world reports ready. DrillMinigame runs a local
 * timing game: holding Use pushes the drill right, and passing a random threshold starts a win
 * check. Going 0.015 further fails and slides the drill back, while staying short of that for 0.5
 * s wins, unlocks a car if one is targeted, then damages the held item and closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fusion;

public class Doorbell : NetworkBehaviour
{
    public AudioSource bellSource;

    public bool delay = false;
    private float delayTimer;

    private bool isReady;

    private IEnumerator Start()
    {
        // Polls every 0.25 s in real time, so the wait is not affected by time scale.
        while (WorldManager.Instance == null
            || !WorldManager.Instance.isReadyToPlay()
            || !WorldManager.Instance.allPlayersSpawned())
            yield return new WaitForSecondsRealtime(0.25f);

        isReady = true;
    }

    public string posessionNumber = "201";

    [Rpc]
    public void RPC_Press()
    {
        // While delay is set, a press does nothing at all, not even the chime.
        if (delay == false)
        {
            delay = true;

            bellSource.PlayOneShot(bellSource.clip);

            if (HasStateAuthority == true)
            {
                GameObject[] gos = GameObject.FindGameObjectsWithTag("NPC");

                // look for an NPC with same possession with this door bell, make them investigate the bell.
                foreach(GameObject go in gos)
                {
                    if (go.GetComponent<NPC>().possesionNumber == posessionNumber)
                    {
                        go.GetComponent<NPC>().RPC_AlertToLocation(transform.position,50, false, false, 0.5f);
                        // Only the first matching NPC is alerted.
                        break;
                    }
                }
            }
                
        }
    }

    private void Update()
    {
        if (isReady == false)
            return;

        if(delay == true)
        {
            delayTimer += Time.deltaTime;
            // The cooldown lasts one second from when the ticking starts.
            if(delayTimer >= 1)
            {
                delayTimer = 0f;
                delay = false;  
            }

        }
    }
}

public class DrillMinigame : MonoBehaviour
{
    private FPP_Player player;
    private GameObject objOfInterest;

    public Transform drillObj;
    public Transform drillRotate;
    public AudioSource sfx;

    public AudioClip clickClip;
    public AudioClip failClip;

    public AudioSource drillSound;

    public Animation winAnim;
    public Animation failAnim;

    private bool checkIfWon = false;
    private float victoryTimer;

    private bool failReset;

    public float xPosToClick;

    private bool drilling;
    private Vector3 oriDrillPos;

    private float checkParticlesTimer;

    public List<ParticleSystem> sparkParticles = new List<ParticleSystem>();

    private bool quitDelay;
    private float quitTimer;
    
    public void BeginMinigame(FPP_Player playerr, GameObject objOfInterestt)
    {
        player = playerr;
        objOfInterest = objOfInterestt;

        oriDrillPos = drillObj.localPosition;
        // The threshold is picked anew each time the minigame starts.
        xPosToClick = Random.Range(-0.175f, -0.075f);
    }

    public void QuitMinigame()
    {
        player.BlockPlayerMinigame(false, false, 0.2f);
        Destroy(gameObject);
    }

    public void Victory()
    {
        winAnim.Stop();
        winAnim.Play();

        if (objOfInterest.GetComponent<CarTrigger>())
        {
            // Targets without a CarTrigger get no unlock, but the closing delay still runs.
            objOfInterest.GetComponent<CarTrigger>().carScript.RPC_Unlock(true);
        }
        quitDelay = true;
    }

    public void Failure()
    {
        failAnim.Stop();
        failAnim.Play();

        // Clears the win check, so after the drill slides back a fresh pass over the threshold is
        // needed.
        checkIfWon = false;
        victoryTimer = 0f;

        sfx.PlayOneShot(failClip);

        failReset = true;
    }

    public void CheckParticles()
    {
        checkParticlesTimer += Time.deltaTime;

        // Particle play state is checked five times a second rather than every frame.
        if (checkParticlesTimer >= 0.2f)
        {
            checkParticlesTimer = 0f;

            if (drilling)
            {
                foreach (ParticleSystem ps in sparkParticles)
                {
                    if (!ps.isPlaying)
                    {
                        ps.Play();
                    }
                }
            }
            else
            {
                foreach (ParticleSystem ps in sparkParticles)
                {
                    if (ps.isPlaying)
                    {
                        ps.Stop();
                    }
                }
            }
        }
    }

    private void Update()
    {
        // On the player's death the minigame is destroyed without calling BlockPlayerMinigame.
        if(player.isDead == true)
        {
            Destroy(gameObject);
            return;
        }

        CheckParticles();

        if(drilling == true && failReset == false && quitDelay == false)
            drillSound.volume = Mathf.MoveTowards(drillSound.volume, 0.5f, Time.deltaTime * 5f);
        else
            drillSound.volume = Mathf.MoveTowards(drillSound.volume, 0, Time.deltaTime * 5f);

        if(failReset == true)
        {
            drillObj.localPosition = Vector3.MoveTowards(drillObj.localPosition, oriDrillPos, Time.deltaTime);
            // Exact equality is reached because MoveTowards lands exactly on the target.
            if(drillObj.localPosition == oriDrillPos)
                failReset = false;
            return;
        }

        if(quitDelay)
        {
            quitTimer += Time.deltaTime;
            if(quitTimer >= 0.75f)
            {
                quitDelay = false;
                quitTimer = 0f;
                player.inventory.AddDamageToCurrentItem(10);
                QuitMinigame();
            }
            return;
        }

        // With a threshold of -0.1, failure comes at x ≥ -0.085. Drilling at 0.035/s covers that
        // gap in about 0.43 s, under the 0.5 s needed to win, so the player must release Use soon
        // after the click.
        if (checkIfWon == true && drillObj.localPosition.x >= xPosToClick + 0.015f)
        {
            Failure();
            return;
        }
        else if(checkIfWon == true)
        {
            victoryTimer += Time.deltaTime;
            if(victoryTimer >= 0.5f)
            {
                victoryTimer = 0f;
                checkIfWon = false;
                Victory();
                return;
            }
        }

        drilling = player.rewiredPlayer.GetButton("Use");
        if (drilling)
        {
            drillRotate.transform.Rotate(Vector3.left * 600 * Time.deltaTime);
            drillObj.transform.Translate(Vector3.right * 0.035f * Time.deltaTime);

            if(drillObj.localPosition.x > xPosToClick && checkIfWon == false)
            {
                checkIfWon = true;
                victoryTimer = 0f;
                sfx.PlayOneShot(clickClip);
            }
        }

        // The quit keys are read only in the normal phase, because the fail-reset and closing
        // phases return earlier.
        if(player.rewiredPlayer.GetButtonDown("Escape") || player.rewiredPlayer.GetButtonDown("B Button") || Input.GetKeyDown(KeyCode.Tab))
        {
            QuitMinigame();
        }
    }
}
