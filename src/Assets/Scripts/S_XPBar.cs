/*
 * Animates the XP of a finished run into a level bar. StartCounting loads the previous level, the
 * previous XP and the points to add, and ContinueCounting adds a bonus to those points. Update
 * then moves the points in one at a time at xpPerSecond, leveling up and counting lootboxes as it
 * goes, and the labels refresh after every point.
 */
using UnityEngine;
using UnityEngine.UI;

public class S_XPBar : MonoBehaviour
{
    public S_StatBar bar;
    public Text levelText;
    public Text xpText;
    public Text lootboxesText;
    public float xpPerSecond = 20;

    int level;
    int xp;
    int xpToCount;
    int xpGained;
    int lootboxesEarned;
    float counter;

    /// <summary>
    /// Counts the XP of a finished run into the bar
    /// </summary>
    /// <param name="xpChange">int[0] = startXP  int[1] = time xp  int[2] = enemies xp</param>
    public void StartCounting(int[] xpChange, int lastLevel, int lastXP, int lastLootboxes)
    {
        level = lastLevel;
        xp = lastXP;
        // xpChange[0] is not added; only the time XP and the enemy XP are counted in.
        xpToCount = xpChange[1] + xpChange[2];
        xpGained = 0;
        lootboxesEarned = 0;
        counter = 0;
        UpdateLabels();
    }

    public void ContinueCounting(int bonus)
    {
        xpToCount += bonus;
    }

    void Update()
    {
        counter += xpPerSecond * Time.deltaTime;
        // counter keeps fractions of a point between frames: at 20 points per second and 0.025 s
        // frames, a point goes in every second frame.
        while (counter >= 1 && xpToCount > 0)
        {
            counter--;
            xpToCount--;
            xpGained++;
            xp++;
            //same rule as DataManager.AddXP
            if (xp > DataManager.GetRequiredXP(level))
            {
                xp -= DataManager.GetRequiredXP(level);
                level++;
                lootboxesEarned++;
            }
            UpdateLabels();
        }
        if (xpToCount == 0)
        {
            counter = 0;
        }
    }

    void UpdateLabels()
    {
        bar.SetValue((float)xp / DataManager.GetRequiredXP(level));
        levelText.text = "Level " + level;
        xpText.text = "+" + xpGained + " XP";
        lootboxesText.text = lootboxesEarned == 1 ? "+1 lootbox" : "+" + lootboxesEarned + " lootboxes";
    }
}
