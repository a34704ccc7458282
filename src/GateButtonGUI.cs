/*
 * Build button whose price lookup returns null instead of the building manager's price.
 */
using UnityEngine;
using TMPro;

public class GateButtonGUI : BuildingButtonGUI
{
    protected override PriceData GetPrice()
    {
        return null;
    }
}
