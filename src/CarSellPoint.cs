/*
 * Only holds a reference to a CarSellTrigger.
 */
using UnityEngine;

public class CarSellPoint : MonoBehaviour
{
    public CarSellTrigger carSellTrigger;
}
