/*
 * Drives the character and glove customization screen. Activate binds it to a player, finds the
 * local preview objects that share names with the player's parts, and copies the player's current
 * choices. ChangeLook steps one part, shows the result through CustomizationApply and pushes all
 * choices back to the player through ApplyToMainScript. The preview shows either the character or
 * the gloves, never both, and Update turns the character by the rotate toggle or the right stick.
 * Activate must run before ChangeLook or Update, since it sets player and buttons and fills the
 * lists that every index is read from.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class CustomizeAppearance : MonoBehaviour
{

    public Camera cam;

    public GameObject characterObj;
    public GameObject glovesObj;

    public GameObject rotateButton;

    public List<GameObject> heads;
    public List<GameObject> torsos;
    public List<GameObject> pants;
    public List<GameObject> boots;
    public List<GameObject> bags;
    public List<GameObject> extras;
    public List<GameObject> gloves;

    public AudioSource clickSource;

    /// <summary>
    /// Filled by Activate from the child AppearanceButtons, which are asked to refresh their text
    /// after each change.
    /// </summary>
    private AppearanceButton[] buttons;

    /// <summary>
    /// These are indices into the matching lists above; ChangeLook wraps them inside each list's
    /// range.
    /// </summary>
    public int currentHead { get; set; }
    public int currentTorso { get; set; }
    public int currentPants { get; set; }
    public int currentBoots { get; set; }
    public int currentBag { get; set; }
    public int currentExtras { get; set; }
    public int currentGloves { get; set; }

    private bool rotate;    

    private FPP_Player player;

    /// <summary>
    /// Start runs as a coroutine. The rotate button is hidden for controller users, and the camera
    /// turns on only after the first frame has finished.
    /// </summary>
    private IEnumerator Start(){

        rotateButton.SetActive(!GameSettings.Instance.usingController);

        yield return new WaitForEndOfFrame();

        cam.enabled = true;
    }

    public void ActivateRotation(bool tru){
        rotate = tru;
    }

    public void ChangeLook(AppearanceButton buttonn, int upOrDown){
        
        // If the button belongs to the hidden part, the step is cleared, so the first press only
        // switches the preview between character and gloves without changing a choice.
        if(buttonn.isGloves && !glovesObj.activeInHierarchy){
            upOrDown = 0;
        }else if(!buttonn.isGloves && !characterObj.activeInHierarchy){
            upOrDown = 0;
        }

        glovesObj.SetActive(buttonn.isGloves);
        characterObj.SetActive(!buttonn.isGloves);

        rotateButton.SetActive(!buttonn.isGloves && !GameSettings.Instance.usingController);

        // Each part wraps around at both ends: with 4 heads, 3 plus 1 becomes 0 and 0 minus 1
        // becomes 3. The flags are checked separately, so a button with several flags steps each
        // of those parts.
        if (buttonn.isHead == true)
        {
            currentHead += upOrDown;

            if (currentHead >= heads.Count)
            {
                currentHead = 0;
            }

            if (currentHead < 0)
            {
                currentHead = heads.Count - 1;
            }
        }
        if (buttonn.isTorso == true)
        {
            currentTorso += upOrDown;

            if (currentTorso >= torsos.Count)
            {
                currentTorso = 0;
            }

            if (currentTorso < 0)
            {
                currentTorso = torsos.Count - 1;
            }
        }
        if (buttonn.isPants == true)
        {
            currentPants += upOrDown;

            if (currentPants >= pants.Count)
            {
                currentPants = 0;
            }

            if (currentPants < 0)
            {
                currentPants = pants.Count - 1;
            }
        }
        if (buttonn.isBoots == true)
        {
            currentBoots += upOrDown;

            if (currentBoots >= boots.Count)
            {
                currentBoots = 0;
            }

            if (currentBoots < 0)
            {
                currentBoots = boots.Count - 1;
            }
        }
        if (buttonn.isBags == true)
        {
            currentBag += upOrDown;

            if (currentBag >= bags.Count)
            {
                currentBag = 0;
            }

            if (currentBag < 0)
            {
                currentBag = bags.Count - 1;
            }
        }
        if (buttonn.isExtras == true)
        {
            currentExtras += upOrDown;

            if (currentExtras >= extras.Count)
            {
                currentExtras = 0;
            }

            if (currentExtras < 0)
            {
                currentExtras = extras.Count - 1;
            }
        }

        if(buttonn.isGloves == true)
        {
            currentGloves += upOrDown;

            if(currentGloves>= gloves.Count)
            {
                currentGloves = 0;
            }

            if(currentGloves < 0)
            {
                currentGloves = gloves.Count -1;
            }

        }

        // The source's own clip is played as a one-shot, so rapid presses overlap instead of
        // cutting each other off.
        clickSource.PlayOneShot(clickSource.clip);

        // The preview is updated first, and then the new choices are sent to the player and saved.
        CustomizationApply();
        ApplyToMainScript();

    }

    public void Activate(FPP_Player playerr){
        player = playerr;

        // Buttons are found among active children only, while the transform search includes
        // inactive ones so that hidden parts are matched too.
        buttons = GetComponentsInChildren<AppearanceButton>();
        Transform[] allTransforms = GetComponentsInChildren<Transform>(true);


        UICursorManager.Instance.ActivateUICursor();

        // Each local list is built in the order of the player's list by matching object names, so
        // an index means the same part on both sides. A name found several times adds each match.
        foreach(GameObject g in player.characterCustomization.heads){
            for (int i = 0; i < allTransforms.Length; i++)
            {
                if (allTransforms[i].transform.name == g.transform.name)
                {
                    heads.Add(allTransforms[i].gameObject);
                }
            }
        }
        foreach(GameObject g in player.characterCustomization.torsos){
            for (int i = 0; i < allTransforms.Length; i++)
            {
                if (allTransforms[i].transform.name == g.transform.name)
                {
                    torsos.Add(allTransforms[i].gameObject);
                }
            }
        }
        foreach(GameObject g in player.characterCustomization.pants){
            for (int i = 0; i < allTransforms.Length; i++)
            {
                if (allTransforms[i].transform.name == g.transform.name)
                {
                    pants.Add(allTransforms[i].gameObject);
                }
            }
        }
        foreach(GameObject g in player.characterCustomization.boots){
            for (int i = 0; i < allTransforms.Length; i++)
            {
                if (allTransforms[i].transform.name == g.transform.name)
                {
                    boots.Add(allTransforms[i].gameObject);
                }
            }
        }
        foreach(GameObject g in player.characterCustomization.bags){
            for (int i = 0; i < allTransforms.Length; i++)
            {
                if (allTransforms[i].transform.name == g.transform.name)
                {
                    bags.Add(allTransforms[i].gameObject);
                }
            }
        }
        foreach (GameObject g in player.characterCustomization.extras)
        {
            for (int i = 0; i < allTransforms.Length; i++)
            {
                if (allTransforms[i].transform.name == g.transform.name)
                {
                    extras.Add(allTransforms[i].gameObject);
                }
            }
        }
        foreach (SkinnedMeshRenderer g in player.glovesCustomization.glovesRenderers)
        {
            for (int i = 0; i < allTransforms.Length; i++)
            {
                if (allTransforms[i].transform.name == g.transform.name)
                {
                    gloves.Add(allTransforms[i].gameObject);
                }
            }
        }

        // Starting from the player's choices makes the preview match the current look.
        currentHead = player.characterCustomization.currentHead;
        currentTorso = player.characterCustomization.currentTorso;
        currentPants = player.characterCustomization.currentPants;
        currentBoots = player.characterCustomization.currentBoots;
        currentBag = player.characterCustomization.currentBag;
        currentExtras = player.characterCustomization.currentExtras;
        currentGloves = player.glovesCustomization.currentGloves;

        CustomizationApply();

    }

    /// <summary>
    /// Sends the six body indices through the player's RPC_Change and RPC_ApplyCustomization and
    /// then saves them; gloves are stored separately through SetGloves.
    /// </summary>
    public void ApplyToMainScript(){
        player.characterCustomization.RPC_Change(currentHead, currentTorso, currentPants, currentBoots, currentBag, currentExtras);
        player.characterCustomization.RPC_ApplyCustomization();
        player.characterCustomization.SaveCustomization();

        player.glovesCustomization.SetGloves(currentGloves);
    }

    /// <summary>
    /// Hides every part and then shows only the chosen one in each list. Every list must therefore
    /// be non-empty and every index in range.
    /// </summary>
    public void CustomizationApply()
    {
        //Disablers

        for (int i = 0; i < heads.Count; i++)
        {
            heads[i].SetActive(false);
        }

        for (int i = 0; i < torsos.Count; i++)
        {
            torsos[i].SetActive(false);
        }

        for (int i = 0; i < pants.Count; i++)
        {
            pants[i].SetActive(false);
        }

        for (int i = 0; i < boots.Count; i++)
        {
            boots[i].SetActive(false);
        }
        for (int i = 0; i < bags.Count; i++)
        {
            bags[i].SetActive(false);
        }
        for (int i = 0; i < extras.Count; i++)
        {
            extras[i].SetActive(false);
        }

        for (int i = 0; i < gloves.Count; i++)
        {
            gloves[i].SetActive(false);
        }


        //Enablers



        heads[currentHead].SetActive(true);

        torsos[currentTorso].SetActive(true);

        pants[currentPants].SetActive(true);

        boots[currentBoots].SetActive(true);

        bags[currentBag].SetActive(true);

        extras[currentExtras].SetActive(true);

        gloves[currentGloves].SetActive(true);

        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].RefreshText();
        }

    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the following call still unblocks the
    /// player.
    /// </summary>
    public void QuitMinigame() {
        Destroy(gameObject);

        player.BlockPlayerMinigame(false, false, 0.2f);
    }

    private void Update()
    {

        // Closes the screen at once if the player dies while it is open.
        if(player.isDead){
            Destroy(gameObject);
            return;
        }

        if (rotate == true && characterObj.activeInHierarchy == true)
        {
            // Auto-rotation turns the character at 100 degrees per second while the rotate toggle
            // is on.
            characterObj.transform.Rotate(0f, -100f * Time.deltaTime, 0f);
        }

        // Right-stick rotation always applies, at up to 75 degrees per second with the stick fully
        // over.
        characterObj.transform.Rotate(0f,-player.rewiredPlayer.GetAxis("Right Joystick X") * Time.deltaTime * 75f,0f);

		//Escape
		if (player.rewiredPlayer.GetButtonDown("Escape") == true)
		{
            QuitMinigame();
		}
    }

}
