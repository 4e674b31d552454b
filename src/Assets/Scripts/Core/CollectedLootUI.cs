/*
 * Adds one entry to the collected-loot list for each picked-up item. It restarts the cash sound,
 * clones the template LootUI, fills it and refreshes the layout; items without an assignedItem are
 * skipped.
 */
using UnityEngine;

public class CollectedLootUI : MonoBehaviour
{

    public LootUI lootUI;
    public AudioSource cashSound;
    public RefreshLayoutUI layout;

    public void SpawnNewUI(Pickupable item){
        if(item == null || item.assignedItem == null){ return; }

        cashSound.Stop();
        cashSound.Play();

        LootUI l = Instantiate(lootUI, lootUI.transform.parent);
        l.AssignLoot(item);
        l.gameObject.SetActive(true);

        layout.Refresh();

    }

}
