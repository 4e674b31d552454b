/*
 * Starts minigames for the player. ActivateSpecificMinigame picks a prefab by an exact name
 * string, while ActivateMinigame picks one from the components on the target object and, for plain
 * openables, from the item used. In both cases the player is first blocked through
 * BlockPlayerMinigame. The prefab is then spawned at (0, -100, 0), and its component's
 * BeginMinigame, or Activate, is handed the player and usually the target object.
 */
using UnityEngine;

public class MinigameManager : MonoBehaviour
{
    /// <summary>
    /// Every spawned minigame receives this player, and it is blocked before each spawn.
    /// </summary>
    public FPP_Player player;
    [Header("Simple Lockpick")]
    public GameObject simpleLockpickMinigame;
    public Item simpleLockpickItem;
    [Header("Bobby pin")]
    public GameObject advancedLockpickMinigame;
    public GameObject masterLockpickMinigame;
    public Item bobbyPinItem;
    [Header("Window cutting")]
    public GameObject windowMinigame;
    public Item glassKnifeItem;
    [Header("Padlock Minigame")]
    public GameObject padlockMinigame;
    [Header("Keypad")]
    public GameObject keypadMinigame;
    public GameObject advancedKeypadMinigame;
    public GameObject electronicSafeMinigame;
    [Header("Safe cracking")]
    public GameObject safeMinigame;
    [Header("Car door minigame")]
    public GameObject drillMinigame;
    [Header("Fuse")]
    public GameObject fuseMinigame;
    [Header("Click")]
    public GameObject clickMinigame;
    [Header("Hotwire")]
    public GameObject hotwireMinigame;
    [Header("Symbol")]
    public GameObject symbolMinigame;
    [Header("Weed")]
    public GameObject weedMinigame;
    [Header("Notes")]
    public GameObject noteMinigame;
    [Header("Jewelry")]
    public GameObject jewelryMinigame;
    [Header("Terminal")]
    public GameObject terminalMinigame;
    [Header("Customize looks")]
    public GameObject customizeAppearanceMinigame;

    /// <summary>
    /// Each name is tested in its own if rather than an else-if, with exact string comparison, so
    /// an unknown name does nothing. The second BlockPlayerMinigame flag is true only for the click
    /// and weed minigames in this method.
    /// </summary>
    public void ActivateSpecificMinigame(string minigameName, GameObject objOfInterest)
    {
        if (minigameName == "FuseMinigame")
        {
            player.BlockPlayerMinigame(true, false, 0.2f);
            // Every minigame in this class is spawned at this same point with no rotation.
            GameObject myMinigame = Instantiate(fuseMinigame, new Vector3(0, -100, 0), Quaternion.identity);

            myMinigame.gameObject.GetComponent<FuseMinigame>().BeginMinigame(player, objOfInterest);
        }

        if (minigameName == "ClickMinigame")
        {
            player.BlockPlayerMinigame(true, true, 0.2f);
            GameObject myMinigame = Instantiate(clickMinigame, new Vector3(0, -100, 0), Quaternion.identity);

            myMinigame.gameObject.GetComponent<ClickMinigame>().BeginMinigame(player, objOfInterest);
        }

        if (minigameName == "SymbolMinigame")
        {
            player.BlockPlayerMinigame(true, false, 0.2f);
            GameObject myMinigame = Instantiate(symbolMinigame, new Vector3(0, -100, 0), Quaternion.identity);

            myMinigame.gameObject.GetComponent<SymbolMinigame>().BeginMinigame(player, objOfInterest);
        }

        if (minigameName == "HotwireMinigame")
        {
            player.BlockPlayerMinigame(true, false, 0.2f);
            GameObject myMinigame = Instantiate(hotwireMinigame, new Vector3(0, -100, 0), Quaternion.identity);

            myMinigame.gameObject.GetComponent<HotwireMinigame>().BeginMinigame(player, objOfInterest);
        }

        if (minigameName == "JewelryMinigame")
        {
            player.BlockPlayerMinigame(true, false, 0.2f);
            GameObject myMinigame = Instantiate(jewelryMinigame, new Vector3(0, -100, 0), Quaternion.identity);

            // The jewelry minigame receives only the player; objOfInterest is not passed on.
            myMinigame.gameObject.GetComponent<JewelryMinigame>().BeginMinigame(player);
        }

        if (minigameName == "WeedMinigame")
        {
            player.BlockPlayerMinigame(true, true, 0.2f);
            GameObject myMinigame = Instantiate(weedMinigame, new Vector3(0, -100, 0), Quaternion.identity);

            myMinigame.gameObject.GetComponent<WeedMinigame>().BeginMinigame(player, objOfInterest);
        }

        if (minigameName == "CustomizeAppearance")
        {
            player.BlockPlayerMinigame(true, false, 0.2f);
            GameObject myMinigame = Instantiate(customizeAppearanceMinigame, new Vector3(0, -100, 0), Quaternion.identity);

            // Appearance customization is started through Activate rather than BeginMinigame and
            // gets only the player.
            myMinigame.gameObject.GetComponent<CustomizeAppearance>().Activate(player);
        }
    }

    /// <summary>
    /// Component checks run in a fixed order and the first match wins, so an object with both
    /// Keypad and Padlock gets the keypad minigame. item is read only by the Safe branch and the
    /// final fallback. objOfInterest must not be null, since GetComponent is called on it first.
    /// </summary>
    public void ActivateMinigame(Item item, GameObject objOfInterest)
    {
        if (objOfInterest.GetComponent<Keypad>())
        {
            // isAdvancedKeypad only chooses the prefab; both prefabs are driven through the same
            // KeypadMinigame component.
            if (objOfInterest.GetComponent<Keypad>().isAdvancedKeypad)
            {
                player.BlockPlayerMinigame(true, false, 0.2f);
                GameObject myMinigame = Instantiate(advancedKeypadMinigame, new Vector3(0, -100, 0), Quaternion.identity);

                myMinigame.gameObject.GetComponent<KeypadMinigame>().BeginMinigame(player, objOfInterest);
            }
            else
            {
                player.BlockPlayerMinigame(true, false, 0.2f);
                GameObject myMinigame = Instantiate(keypadMinigame, new Vector3(0, -100, 0), Quaternion.identity);

                myMinigame.gameObject.GetComponent<KeypadMinigame>().BeginMinigame(player, objOfInterest);
            }
        }
        else if (objOfInterest.GetComponent<Padlock>())
        {
            player.BlockPlayerMinigame(true, true, 0.2f);
            GameObject myMinigame = Instantiate(padlockMinigame, new Vector3(0, -100, 0), Quaternion.identity);

            myMinigame.gameObject.GetComponent<PadlockMinigame>().BeginMinigame(player, objOfInterest);
        }
        else if (objOfInterest.GetComponent<CarTrigger>())
        {
            player.BlockPlayerMinigame(true, true, 0.2f);
            GameObject myMinigame = Instantiate(drillMinigame, new Vector3(0, -100, 0), Quaternion.identity);

            myMinigame.gameObject.GetComponent<DrillMinigame>().BeginMinigame(player, objOfInterest);
        }
        else if (objOfInterest.GetComponent<Terminal>())
        {
            player.BlockPlayerMinigame(true, false, 0.2f);
            // The terminal prefab is spawned without calling BeginMinigame, so this method passes
            // it neither the player nor the target.
            Instantiate(terminalMinigame, new Vector3(0, -100, 0), Quaternion.identity);
        }
        else if (objOfInterest.GetComponent<Note>())
        {
            player.BlockPlayerMinigame(true, false, 0.2f);
            Instantiate(noteMinigame, new Vector3(0, -100, 0), Quaternion.identity).GetComponent<NoteMinigame>().BeginMinigame(player, objOfInterest);
        }
        else if (objOfInterest.GetComponent<ElectronicSafe>())
        {
            player.BlockPlayerMinigame(true, false, 0.2f);
            Instantiate(electronicSafeMinigame, new Vector3(0, -100, 0), Quaternion.identity).GetComponent<ElectronicSafeMinigame>().BeginMinigame(player, objOfInterest);
        }
        else if (objOfInterest.GetComponent<Safe>())
        {
            player.BlockPlayerMinigame(true, true, 0.2f);
            GameObject myMinigame = Instantiate(safeMinigame, new Vector3(0, -100, 0), Quaternion.identity);

            // The safe is the only component branch that passes the used item to its minigame.
            myMinigame.gameObject.GetComponent<SafeMinigame>().BeginMinigame(player, objOfInterest, item);
        }
        else
        {
            // This is the fallback for objects with none of the components above, and here the
            // item decides. Each branch returns after starting a minigame, so at most one starts.
            // An item that matches none of the three starts nothing and leaves the player
            // unblocked.
            if (item == simpleLockpickItem)
            {
                player.BlockPlayerMinigame(true, true, 0.2f);
                GameObject myMinigame = Instantiate(simpleLockpickMinigame, new Vector3(0, -100, 0), Quaternion.identity);

                myMinigame.gameObject.GetComponent<BasicLockpickMinigame>().BeginMinigame(player, objOfInterest);
                return;
            }
            if(item == glassKnifeItem)
            {
                player.BlockPlayerMinigame(true, true, 0.2f);
                GameObject myMinigame = Instantiate(windowMinigame, new Vector3(0, -100, 0), Quaternion.identity);

                myMinigame.gameObject.GetComponent<WindowMinigame>().BeginMinigame(player, objOfInterest);
                return;

            }
            if (item == bobbyPinItem)
            {
                // The bobby pin path needs an Openable on the target. A lockpickSkillID of exactly
                // "masterLockpickSkill" selects the master minigame, which also gets the lock's
                // lockDifficulty. Any other ID falls through to the advanced minigame.
                if (objOfInterest.GetComponent<Openable>().lockpickSkillID == "masterLockpickSkill")
                {
                    player.BlockPlayerMinigame(true, true, 0.2f);
                    GameObject myMinigame = Instantiate(masterLockpickMinigame, new Vector3(0, -100, 0), Quaternion.identity);

                    myMinigame.gameObject.GetComponent<MasterLockpickMinigame>().BeginMinigame(player, objOfInterest, objOfInterest.GetComponent<Openable>().lockDifficulty);
                    return;
                }
                player.BlockPlayerMinigame(true, true, 0.2f);
                GameObject myMinigame2 = Instantiate(advancedLockpickMinigame, new Vector3(0, -100, 0), Quaternion.identity);

                myMinigame2.gameObject.GetComponent<AdvancedLockpickMinigame>().BeginMinigame(player, objOfInterest);
            }

        }

    }

}
