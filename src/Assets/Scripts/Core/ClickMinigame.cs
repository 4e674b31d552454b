/*
 * Runs a timed minigame. BeginMinigame builds three lock icons and starts a round, and Update
 * spins the arrow and drains the timer; each press of the click button is a hit when the click
 * area's sensor detects something. Three hits call Victory, which applies the effect matching the
 * target's components and quits after a short delay. A miss or an empty timer calls Fail, which
 * restarts the round after a pause or, for alarm targets, raises the alarm and quits.
 * BeginMinigame must run before Update, since player is only set there.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClickMinigame : MonoBehaviour
{
    public ClickArea clickArea;
    public List<Sprite> lockIcons;

    /// <summary>
    /// Difficulty only picks the base spin speed in ResetMinigame; BeginMinigame sets it to 0 or 1.
    /// </summary>
    private int difficulty;
    public int requiredClicks = 1;
    public int currentClick = 0;
    bool triggerAlarmOnFail;

    /// <summary>
    /// 0 turns the arrow one way and 1 the other; SetRandomRotations picks a new value each round
    /// and after each hit.
    /// </summary>
    int currentDirection = 0;

    public ClickUI clickUI;
    public List<ClickUI> clickUIList;

    public Image timerUI;
    /// <summary>
    /// Holds the fraction of time left, from 1 down to 0, and is shown as the fill of timerUI.
    /// </summary>
    public float timer;

    public Animation failAnimUI;
    public Animation winAnimUI;

    public AudioSource sfx;
    public AudioClip click;
    public AudioClip failClip;
    public AudioClip winClip;

    public RectTransform arrowRotate;

    private float rotateSpeed;

    private FPP_Player player;

    private GameObject objOfInterest;

    /// <summary>
    /// These flags pause play: delayGame shows the arrow again one second after a miss, and
    /// quitDelay closes the minigame 0.75 seconds after a win or an alarm.
    /// </summary>
    private bool delayGame;
    private float delayGameTimer;

    private bool quitDelay;
    private float quitTimer;

    public void BeginMinigame(FPP_Player playerr, GameObject objOfInterestt){

        player = playerr;
        objOfInterest = objOfInterestt;

        // Index into lockIcons: 0 by default, 1 for a RepairBench, 2 for an NPC_Hitbox. This means
        // lockIcons needs at least three sprites.
        int iconPick = 0;
        difficulty = 0; //0 is very easy 1 easy etc
        triggerAlarmOnFail = false;
        

        if(objOfInterest.GetComponent<RepairBench>()){
            iconPick = 1;
        }else if(objOfInterest.GetComponent<NPC_Hitbox>()){
            iconPick = 2;
        }

        // Shutters and car alarms get the faster base speed and raise an alarm when an attempt
        // fails.
        if(objOfInterest.GetComponent<WindowShutterTrigger>() || objOfInterest.GetComponent<CarAlarm>()){
            difficulty = 1;
            triggerAlarmOnFail = true;
        }

        requiredClicks = 3;
        for(int i = 0; i< requiredClicks; i++){


            // Clones the template icon under its own parent, sets the chosen sprite, activates the
            // copy and appends it to clickUIList.
            ClickUI ui = Instantiate(clickUI, clickUI.transform.parent);
            ui.lockedImg.sprite = lockIcons[iconPick];
            clickUIList.Add(ui);

            ui.gameObject.SetActive(true);

        }

        ResetMinigame();
        

    }

    /// <summary>
    /// Restores the base spin speed (140, 160 or 180 by difficulty), refills the timer and
    /// re-randomises the arrow and target. All icons lock again because currentClick is back to 0.
    /// </summary>
    public void ResetMinigame(){
        currentClick = 0;

        if(difficulty == 0){
            rotateSpeed = 140f;
        }else if(difficulty == 1){
            rotateSpeed = 160f;
        }else if(difficulty >= 2){
            rotateSpeed = 180f;
        }

        timer = 1f;

        SetRandomRotations();

        CheckCurrentArea();

    }

    public void CheckCurrentArea(){

        // Icons below currentClick show as unlocked; with currentClick 2, the first two are open
        // and the third is still locked.
        for(int i = 0; i<clickUIList.Count; i++){
            if (currentClick > i)
            {
                
                clickUIList[i].unlockedImg.enabled = true;
                clickUIList[i].lockedImg.enabled = false;
            }
            else
            {
                clickUIList[i].unlockedImg.enabled = false;
                clickUIList[i].lockedImg.enabled = true;
            }
        }

    }

    public void QuitMinigame(){
        player.BlockPlayerMinigame(false, false, 0.2f);
        Destroy(gameObject);
    }

    public void SetRandomRotations(){

        // Random.Range with int arguments returns 0 to 359 here, so both angles are whole degrees.
        clickArea.GetComponent<RectTransform>().localRotation = Quaternion.Euler(new Vector3(0f, 0f, Random.Range(0, 360)));
        arrowRotate.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, Random.Range(0, 360)));

        currentDirection = Random.Range(0, 2);

    }

    public void GoodClick(){
        currentClick += 1;
        SetRandomRotations();
        CheckCurrentArea();

        // Each hit speeds the arrow up by 10. At difficulty 0, two hits take it from 140 to 160,
        // until a miss resets it.
        rotateSpeed += 10f;

        if(currentClick >= requiredClicks){
            Victory();
        }

    }

    public void Victory(){
        winAnimUI.Play();
        sfx.PlayOneShot(winClip, 0.8f);

        arrowRotate.gameObject.SetActive(false);
        clickArea.gameObject.SetActive(false);

        foreach(ClickUI u in clickUIList){
            u.gameObject.SetActive(false);
        }

        quitDelay = true;

        // These checks are independent, so an object with several of these components gets each
        // effect.
        if(objOfInterest.GetComponent<RepairBench>()){
            objOfInterest.GetComponent<RepairBench>().RepairItems();
        }if(objOfInterest.GetComponent<HackermansTable>()){
            objOfInterest.GetComponent<HackermansTable>().HackItems();
        }if(objOfInterest.GetComponent<CarAlarm>()){
            objOfInterest.GetComponent<CarAlarm>().carScript.RPC_DisableAlarm();
        }
        if(objOfInterest.GetComponent<NPC_Hitbox>()){
            objOfInterest.GetComponent<NPC_Hitbox>().assignedNPC.RPC_Interrogate();
        }
        

        if(objOfInterest.GetComponent<WindowShutterTrigger>()){
            objOfInterest.GetComponent<WindowShutterTrigger>().assignedShutter.RPC_SetDisabled();
        }
    }

    public void Clicked(){

        sfx.PlayOneShot(click);

        // A press is a hit only when the area's trigger sensor has at least one detection at that
        // moment.
        if(clickArea.triggerSensor.Detections.Count >0){

            GoodClick();

        }else{
            //On fail
            Fail();
        }

    }

    public void Fail(){

            // Stopping first restarts the fail animation even if it is still playing from the
            // previous miss.
            failAnimUI.Stop();
            failAnimUI.Play();
            sfx.PlayOneShot(failClip, 0.8f);

            arrowRotate.gameObject.SetActive(false);
            clickArea.gameObject.SetActive(false);
        

            // The round resets on both branches, so hits made so far are lost.
            ResetMinigame();

        if(triggerAlarmOnFail){
            quitDelay = true;
            quitTimer = 0f;

            TriggerAlarm();
        }else{
            delayGame = true;
            delayGameTimer = 0f;
        }


    }

    public void TriggerAlarm(){
        // The shutter alarm is raised only when the shutter has a keypad, and it passes the
        // target's position.
        if(objOfInterest.GetComponent<WindowShutterTrigger>() && objOfInterest.GetComponent<WindowShutterTrigger>().assignedShutter.assignedKeypad != null){
            objOfInterest.GetComponent<WindowShutterTrigger>().assignedShutter.assignedKeypad.RPC_TriggerAlarm(objOfInterest.transform.position);
        }

        if(objOfInterest.GetComponent<CarAlarm>()){
            objOfInterest.GetComponent<CarAlarm>().carScript.RPC_TriggerAlarm();
        }
    }

    private void Update()
    {

        if(player.isDead){
            Destroy(gameObject);
            return;
        }

        // The pause branches return early, so the timer, arrow and input stay frozen until the
        // pause ends.
        if(delayGame){

            delayGameTimer += Time.deltaTime;

            if(delayGameTimer >= 1f){
                arrowRotate.gameObject.SetActive(true);
                clickArea.gameObject.SetActive(true);
                delayGameTimer = 0f;
                delayGame = false;
            }
            return;
        }if(quitDelay){

            quitTimer += Time.deltaTime;

            if(quitTimer >= 0.75f){
                quitDelay = false;
                quitTimer = 0f;
                QuitMinigame();
            }
            return;
        }

        timerUI.fillAmount = timer;

        // The timer drains by deltaTime/7.5, so a full bar empties in 7.5 seconds.
        timer -= Time.deltaTime /7.5f;

        if(timer <= 0f){
            timer = 0f;
            Fail();
            return;
        }

        if(currentDirection == 0){
            arrowRotate.transform.localEulerAngles -= new Vector3(0f, 0f, Time.deltaTime * rotateSpeed);
        }else if(currentDirection == 1){
            arrowRotate.transform.localEulerAngles += new Vector3(0f, 0f, Time.deltaTime * rotateSpeed);
        }


        if(player.rewiredPlayer.GetButtonDown("Minigame click")){
            Clicked();
        }

        // Escape, the B button or the Tab key all leave without any effect on the target.
        if(player.rewiredPlayer.GetButtonDown("Escape") || player.rewiredPlayer.GetButtonDown("B Button") || Input.GetKeyDown(KeyCode.Tab)){
            QuitMinigame();
        }


    }
}
