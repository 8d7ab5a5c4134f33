/*
 * Holds an item's blade stats, text and season, and keeps totalValue equal to the sum of four
 * stats whenever the editor validates it.
 */
using UnityEngine;

public class S_ItemStats : MonoBehaviour
{
    // ********* Basic Item Stats ********* 
    public BladeStats stats;
    public float totalValue;
    [TextArea]
    public string itemName;
    [TextArea]
    public string itemDescription;
    public bool valueIncreasedByRecharge;
    public string shortItemDescription;
    public bool value2IncreasedByRecharge;
    public string shortItemDescription2;


    public Season availableInSeason;

    private void OnValidate()
    {
        // For example, hitPoints 3, rechargeRate 2, steering 1 and topSpeed 4 give 10.
        totalValue = stats.hitPoints + stats.rechargeRate + stats.steering + stats.topSpeed;
    }
}
