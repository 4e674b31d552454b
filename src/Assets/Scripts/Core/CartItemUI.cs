/*
 * Shows one row of the store cart. It fades in from invisible, shows an item's name and price from
 * store.itemsInCart, and hands removal back to the store, passing itself.
 */
using UnityEngine;
using TMPro;

public class CartItemUI : MonoBehaviour
{

    public ComputerStore store;

    public TextMeshProUGUI cartItemNameTxt;

    public CanvasGroup myGroup;

    public int assignedItemNr;

    private void Start()
    {
        myGroup.alpha = 0f;
    }

    public void AssignItem(int nr){

        assignedItemNr = nr;

        // The shown price is value times store.itemValueMultiplier, rounded to an int; for example
        // 120 × 1.5 gives ₡180.
        float mulVal = store.itemsInCart[nr].value;

        mulVal *= store.itemValueMultiplier;

        cartItemNameTxt.text = "* " + store.itemsInCart[nr].GetItemName() + " // ₡" +Mathf.RoundToInt(mulVal);
    }

    public void RemoveFromCart(){
        store.RemoveFromCart(this);
    }

    private void Update()
    {
        myGroup.alpha = Mathf.Lerp(myGroup.alpha, 1f, Time.deltaTime * 5f);
    }

}
