/*
 * Disables the button while it is locked or blocked, and rechecks its store on stock changes while
 * the store is shown.
 */
using Fusion;

public partial class ShopButton : NetworkBehaviour
{
    void DoLockStatusChange()
    {
        SetDisabled(isLocked || isBlocked);
    }

    void DoStockChange()
    {
        if (store.gameObject.activeInHierarchy)
        {
            store.CheckStuff();
        }
    }
}
