/*
 * Tests garage parts, lootboxes, DataManager's progress calls and each animal spirit. Each test
 * launches a returning player and drives the scene with Host commands, reading HP, the energy bar,
 * slot colors and screen text. Cars are placed beside the blade by hand, so crash timing is fixed.
 * Several tests relaunch inside one test to try more spirits, each from a freshly reset engine in
 * the same save folder.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The garage, the lootbox, the animal spirits and DataManager's progress calls
public class GarageTests : GameTest
{
    float HP => Blade.GetHPRatio();
    float EP => S_GUIManager.instance.ingameEpBar.fill.fillAmount;
    /// <summary>
    /// The spirit tests treat the "Spirit power!" text on screen as the sign that the spirit's
    /// power is active.
    /// </summary>
    bool Fire => Screen.Contains("Spirit power!");

    /// <summary>
    /// Takes the first child of the garage item list as the row of slots and maps each slot's image
    /// color to a word. Any other color yields "?", which fails the comparison.
    /// </summary>
    string[] Slots() => S_GUIManager.instance.garageItemsList.transform.GetChild(0).Cast<Transform>()
        .Select(slot => slot.GetComponent<Image>().color)
        .Select(c => c.Equals(Color.green) ? "equipped" : c.Equals(Color.white) ? "available" : c.Equals(Color.black) ? "locked" : "?").ToArray();

    // A returning player's run with this spirit, started by closing the garage; cars come only when a test puts them
    void Run(AnimalSpirit spirit, params string[] menu)
    {
        LaunchToMenu();
        // With spawning off, only the cars a test places exist, so every HP and energy change
        // comes from a known crash.
        S_GameHandler.instance.spawnEnemies = false;
        DataManager.player.EquippedItems[3] = (int)spirit;
        Play(menu);
        Play("click Garage", "wait 1.5", "click Close", "wait 1.5");
    }

    S_EnemyScriptCar Car(Vector3 offset)
    {
        Vector3 at = Blade.transform.position + offset;
        // The car stands on the ground plane at the offset and faces the blade, because -offset
        // points from the car back to the blade.
        S_EnemyScriptCar car = UnityEngine.Object.Instantiate(S_PrefabManager.instance.enemies[0], new Vector3(at.x, 0, at.z), Quaternion.LookRotation(-offset)).GetComponent<S_EnemyScriptCar>();
        car.Target = Blade.transform;
        return car;
    }

    // A car crashes into the blade's side (the wreck is thrown clear of the blade's way)
    S_EnemyScriptCar Crash()
    {
        S_EnemyScriptCar car = Car(Blade.transform.right * 1.5f);
        Play("wait 0.5");
        return car;
    }

    // Keeps a car driving beside the blade, side metres to its right, until it is crashed; the seconds that took
    float Alongside(float side, float seconds)
    {
        S_EnemyScriptCar car = Car(Blade.transform.right * side);
        float t = 0;
        // Steps in 1/60 s. The t == 0 clause always runs the first step, and the loop ends once
        // the car is dead or the time is up. Each "wait 0.0167" rounds to one frame, which matches
        // the step.
        for (; t < seconds && (t == 0 || car.Alive); t += 1 / 60f)
        {
            Vector3 at = Blade.transform.position + Blade.transform.right * side;
            car.transform.position = new Vector3(at.x, 0, at.z);
            // Every frame the car is put back beside the blade and given the blade's velocity, so
            // it keeps pace instead of drifting off.
            car.GetComponent<Rigidbody>().velocity = Blade.Rig.velocity;
            Play("wait 0.0167");
        }
        Assert.False(car.Alive);
        return t;
    }

    // A returning player with these lootboxes crashes out of a run and opens the lootbox from the end screen
    void ToLootbox(int lootboxes)
    {
        LaunchToMenu();
        DataManager.player.Lootboxes = lootboxes;
        Play("click Play", "wait 1");
        // Crashes cars one at a time until the blade dies, which brings up the end screen with its
        // Open lootbox button.
        while (Blade.Alive)
            Crash();
        Play("wait 1", "click Open lootbox", "wait 1.5");
    }

    [Fact]
    public void Garage_TappedPartIsEquippedShownAndDrivenInTheNextRun()
    {
        LaunchToMenu();
        // Unlocks blade index 3, shown as the fourth slot and picked below as Slot(Clone) #4.
        DataManager.player.BladesUpgrades[3] = true;
        Play("click Garage", "wait 1.5");
        // The test expects only the Blade tab to be enabled, as blades are the only part type here
        // with more than the first choice unlocked.
        Assert.Contains("[Bottom] (disabled)\n  [Blade]\n  [Top] (disabled)\n  [Animal] (disabled)", Screen);
        Play("click Blade");
        Assert.Equal(new[] { "equipped", "locked", "locked", "available" }, Slots());
        Assert.Contains("Steering bar: 0.85", Screen);
        Play("click Slot(Clone) #2");
        Assert.Contains("Basic blade", Screen);
        Play("click Slot(Clone) #4");
        // Selecting the fourth slot moves the green equipped color from the first slot to it, and
        // the steering bar rises from 0.85 to 1.00.
        Assert.Equal(new[] { "available", "locked", "locked", "equipped" }, Slots());
        Assert.Contains("Razor blade\n  Cuts through the wind.", Screen);
        Assert.Contains("Steering bar: 1.00", Screen);
        Play("click Close", "click Close", "wait 1.5");
        Assert.Contains("== Ingame", Screen);
        Assert.True(Blade.bladesRoot.GetChild(3).gameObject.activeSelf);
        Assert.Equal(1.3f, Blade.stats.steering, 3);
        // Reloading from disk checks that the choice was saved, with the blade at EquippedItems
        // index 1.
        DataManager.Load();
        Assert.Equal(3, DataManager.player.EquippedItems[1]);
    }

    [Fact]
    public void Garage_PreviousAndNextSkipLockedPartsAndWrapAround()
    {
        LaunchToMenu();
        DataManager.player.BladesUpgrades[3] = true;
        // Only blades 0 and 3 are unlocked. Next from the basic blade lands on 3, and the
        // following Next wraps to 0, skipping 1 and 2.
        Play("click Garage", "wait 1.5", "click Blade", "click Next");
        Assert.Contains("Razor blade", Screen);
        Assert.Equal(new[] { "available", "locked", "locked", "equipped" }, Slots());
        Play("click Next");
        Assert.Contains("Basic blade", Screen);
        Play("click Previous");
        Assert.Contains("Razor blade", Screen);
        Assert.Equal(3, DataManager.player.EquippedItems[1]);
    }

    [Fact]
    public void Garage_AnimalNumbersAreScaledByTheBladesRecharge()
    {
        LaunchToMenu();
        // In AnimalSpirit order these are Snake, Eagle and Horse, so each Next steps to 2, then 4,
        // then 10.
        foreach (int animal in new[] { 2, 4, 10 })
            DataManager.player.AnimalUpgrades[animal] = true;
        // Top index 2 is the third slot, picked below as Slot(Clone) #3.
        DataManager.player.TopsUpgrades[2] = true;
        Play("click Garage", "wait 1.5", "click Animal");
        Assert.Contains("Gains 1.10% top speed every second", Screen);
        Play("click Next");
        Assert.Contains("Spits venom at a car nearby every 9.09 seconds.", Screen);
        Play("click Next");
        Assert.Contains("Two full turns heal 5.50% HP and speed you up for 5.50 seconds.", Screen);
        Play("click Next");
        Assert.Contains("healing 3.30% HP each; after a dash every 0.91 seconds.", Screen);
        // Equipping that top drops the recharge bar to 0.92, and the horse's figures change with
        // it.
        Play("click Top", "click Slot(Clone) #3");
        Assert.Contains("Recharge bar: 0.92", Screen);
        Play("click Animal");
        Assert.Contains("healing 3.60% HP each; after a dash every 0.83 seconds.", Screen);

        // A locale with a decimal comma reads the boar's 2.5 seconds as 2.5
        DataManager.player.AnimalUpgrades[7] = true;
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            // From the horse, 10, Previous skips the locked 9 and 8 and stops at the just-unlocked
            // boar, 7.
            Play("click Previous");
            // The expected decimal commas show that the description is formatted in the current
            // culture.
            Assert.Contains("A hit makes the dash ready 2,08 seconds sooner; dashing into a car then heals 24,00% HP.", Screen);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void Lootbox_FirstGivesTheSawBladeThenARandomPartAndDoneOpensTheGarage()
    {
        ToLootbox(2);
        Assert.Contains("2 LOOTBOXES REMAINING", Screen);
        // 5.5 s is 330 frames, enough for the opening to finish before the reward is read.
        Play("click Open", "wait 5.5");
        Assert.Contains("NEW PART UNLOCKED!\n  Saw blade\n  Sharper teeth, sharper turns.", Screen);
        DataManager.Load();
        Assert.True(DataManager.player.BladesUpgrades[1]);
        Assert.Equal(1, DataManager.player.Lootboxes);
        Play("click Open another", "wait 1.5");
        Assert.Contains("1 LOOTBOX REMAINING", Screen);
        Play("click Open", "wait 5.5");
        Assert.Contains("NEW PART UNLOCKED!", Screen);
        // The second box must give something other than the saw blade, which the first box already
        // gave.
        Assert.DoesNotContain("Saw blade", Screen);
        Assert.Contains("[Done]", Screen);
        Assert.DoesNotContain("[Open", Screen);
        Play("click Done", "wait 1.5");
        Assert.Contains("== Garage\n  [Bottom]", Screen);
        Assert.Equal(0, DataManager.player.Lootboxes);
    }

    [Fact]
    public void Lootbox_DuplicateIsSaidAndTheRewardedVideoGivesOneMore()
    {
        ToLootbox(1);
        // With every part unlocked, the box's part can only be a duplicate.
        DataManager.instance.UnlockAllUpgrades();
        Play("click Open", "wait 5.5");
        Assert.Contains("DUPLICATE PART", Screen);
        Assert.DoesNotContain("NEW PART UNLOCKED!", Screen);
        Assert.Contains("[Done]\n  [Watch video]", Screen);
        Play("click Watch video", "wait 1.5");
        Assert.True(Logged("Ad shown: rewarded video"));
        Assert.Contains("1 LOOTBOX REMAINING\n  [Open]", Screen);
        // Lootboxes went to 0 on opening, and the video brings it back to 1.
        Assert.Equal((1, 1), (DataManager.player.Lootboxes, DataManager.player.TotalLootboxes));
    }

    [Fact]
    public void Lootbox_WithNoneLeftOnlyDoneIsOffered()
    {
        ToLootbox(0);
        Assert.Contains("NO LOOTBOXES REMAINING", Screen);
        Assert.Contains("[Done]", Screen);
        Assert.DoesNotContain("[Open", Screen);
        Assert.DoesNotContain("[Watch video]", Screen);
    }

    [Fact]
    public void Spirits_FoxAndWolfGrowWithTheRunsTime()
    {
        Run(AnimalSpirit.Fox);
        Play("wait 10");
        Assert.Equal(0.16f, EP, 2);
        float speed = Blade.Rig.velocity.magnitude;
        Play("wait 60");
        Assert.True(Fire);
        // Another 60 s must fire the spirit and leave the blade over half again as fast as at the
        // 10 s mark.
        Assert.True(Blade.Rig.velocity.magnitude > 1.5f * speed);

        Run(AnimalSpirit.Wolf);
        Play("wait 19");
        Assert.True(Fire);
        Assert.True(Blade.wolfEffectsHolder.GetChild(2).GetChild(0).gameObject.activeSelf);
        // While the wolf's power is up, the first crash costs no HP and ends the power. The second
        // crash then brings HP to 0.62.
        Crash();
        Assert.Equal(1f, HP);
        Assert.False(Fire);
        Crash();
        Assert.Equal(0.62f, HP, 2);
    }

    [Fact]
    public void Spirits_SnakeTurtleAndHorseCrashCarsOnTheirOwn()
    {
        Run(AnimalSpirit.Snake);
        Assert.True(Fire);
        // A car 6 m to the side must be downed within half a second while the blade keeps full HP.
        S_EnemyScriptCar car = Car(Blade.transform.right * 6);
        Play("wait 0.5");
        Assert.False(car.Alive);
        Assert.Equal(1f, HP);
        Assert.False(Fire);

        Run(AnimalSpirit.Turtle);
        Play("wait 14");
        S_TurtleShield shield = Blade.transform.Cast<Transform>().Select(t => t.GetComponent<S_TurtleShield>()).First(s => s != null);
        Assert.True(shield.shield.activeSelf);
        // A car 8 m behind must also be downed when the shield is spent on the crash.
        S_EnemyScriptCar near = Car(Blade.transform.forward * -8);
        Crash();
        Assert.Equal(1f, HP);
        Assert.False(near.Alive);
        Assert.False(shield.shield.activeSelf);
        Assert.True(shield.burst.isPlaying);
        Crash();
        Assert.Equal(0.62f, HP, 2);

        Run(AnimalSpirit.Horse);
        Crash();
        // After one crash, a car held 3 m to the right must be downed 4 to 5.5 s later. HP ends at
        // 0.652, above the 0.62 one crash leaves in the tests above.
        Assert.InRange(Alongside(3, 7), 4, 5.5f);
        Assert.Equal(0.652f, HP, 3);
        Play("click Dash");
        // Right after a dash, a car on the left must be downed in under a second.
        Assert.True(Alongside(-3, 2) < 1);
        Assert.Equal(0.685f, HP, 3);
    }

    [Fact]
    public void Spirits_BearEagleAndDragonHeal()
    {
        Run(AnimalSpirit.Bear);
        Play("click Dash");
        // A crash just after the dash downs the car, costs no HP and fills the energy bar to 0.07.
        Assert.False(Crash().Alive);
        Assert.Equal(1f, HP);
        Assert.Equal(0.07f, EP, 2);
        // A car 30 m away dying through Die() leaves the energy bar unchanged.
        S_EnemyScriptCar far = Car(Blade.transform.right * 30);
        Play("wait 0.1");
        far.Die();
        Assert.Equal(0.07f, EP, 2);
        Crash();
        Assert.Equal(0.631f, HP, 3);

        // The old controls let "key A" steer, and 5 s of steering must fire the eagle's power.
        Run(AnimalSpirit.Eagle, "click Settings", "click Use old controls", "click Back");
        Crash();
        Play("key A 5");
        Assert.True(Fire);
        Assert.Equal(0.674f, HP, 2);
        Play("wait 6");
        Assert.False(Fire);

        Run(AnimalSpirit.Dragon);
        Crash();
        Crash();
        Assert.True(Fire);
        float hp = HP;
        Play("wait 5");
        // Over 5 s with the power on, HP must rise by 0.055, to three places.
        Assert.Equal(hp + 0.055f, HP, 3);
    }

    [Fact]
    public void Spirits_BoarBullAndDeerPowerUpTheDash()
    {
        Run(AnimalSpirit.Boar);
        Play("click Dash", "wait 1");
        float cooldown = S_GUIManager.instance.dashCooldownImage.fillAmount;
        Crash();
        Assert.True(Fire);
        // The crash must raise the dash cooldown image's fill by more than 0.4.
        Assert.True(S_GUIManager.instance.dashCooldownImage.fillAmount - cooldown > 0.4f);
        Play("wait 3", "click Dash");
        Crash();
        Assert.Equal(0.885f, HP, 3); // with the boar's max HP bonus
        Assert.False(Fire);

        Run(AnimalSpirit.Bull);
        Crash();
        Play("click Dash");
        Assert.Equal(0.652f, HP, 3);
        Assert.Equal(0.07f, EP, 2);
        // Fifteen dashes, this one and 14 more 6.5 s apart, leave the power off. The sixteenth
        // turns it on.
        for (int i = 0; i < 14; i++)
            Play("wait 6.5", "click Dash");
        Assert.False(Fire);
        Play("wait 6.5", "click Dash");
        Assert.True(Fire);

        Run(AnimalSpirit.Deer);
        Assert.True(Fire);
        Crash();
        // The cars 10 m to either side must die from the dash, while the one 25 m to the right
        // survives.
        S_EnemyScriptCar[] cars = { Car(Blade.transform.right * 10), Car(Blade.transform.right * -10), Car(Blade.transform.right * 25) };
        Play("click Dash");
        Assert.Equal(new[] { false, false, true }, cars.Select(c => c.Alive));
        Assert.Equal(0.685f, HP, 3);
        Assert.False(Fire);
    }

    [Fact]
    public void AddXP_LevelsUpPastTheRequiredXPWhichIsCappedAt300()
    {
        LaunchToMenu();
        DataManager.player.VideoWatched = true;
        DataManager.instance.AddXP(40);
        // 40 XP stays at level 1. The 41st levels up, gives one lootbox and resets VideoWatched.
        Assert.Equal((1, 40, 0), (DataManager.player.Level, DataManager.player.XP, DataManager.player.Lootboxes));
        DataManager.instance.AddXP(1);
        Assert.Equal((2, 1, 1, false), (DataManager.player.Level, DataManager.player.XP, DataManager.player.Lootboxes, DataManager.player.VideoWatched));
        DataManager.instance.AddXP(1000);
        // 1000 XP from level 2 with 1 XP reaches level 9 with 161 left. Each level gained gave one
        // box, so 1 + 7 = 8.
        Assert.Equal((9, 161, 8, 8), (DataManager.player.Level, DataManager.player.XP, DataManager.player.Lootboxes, DataManager.player.TotalLootboxes));
        Assert.Contains(("ACHIEVEMENT_ID_LOOTBOXES_5", 100.0), Social.reportedProgress);
        DataManager.player.Level = 20;
        DataManager.player.XP = 0;
        // From level 20, 301 XP levels up once and leaves 1 XP, because the need is capped at 300.
        DataManager.instance.AddXP(301);
        DataManager.Load();
        Assert.Equal((21, 1), (DataManager.player.Level, DataManager.player.XP));
    }

    [Fact]
    public void UnlockUpgrade_UnlocksEachKindOfPartOnceAndHasItemSeesIt()
    {
        LaunchToMenu();
        foreach (PartType type in Enum.GetValues<PartType>())
        {
            // Index 0 of every part type is owned from the start and index 2 is not. Unlocking
            // index 2 reports true the first time and false the second.
            Assert.True(DataManager.instance.HasItem(type, 0));
            Assert.False(DataManager.instance.HasItem(type, 2));
            Assert.True(DataManager.instance.UnlockUpgrade(type, 2));
            Assert.False(DataManager.instance.UnlockUpgrade(type, 2));
            Assert.True(DataManager.instance.HasItem(type, 2));
            Assert.True(DataManager.player.GetUpgrades(type)[2]);
        }
    }

    [Fact]
    public void UnlockAllUpgrades_UnlocksAndSavesEveryPart()
    {
        LaunchToMenu();
        DataManager.instance.UnlockAllUpgrades();
        Play("click Garage", "wait 1.5");
        // With everything unlocked all four tabs are enabled, unlike the garage test where only
        // Blade is.
        Assert.Contains("[Bottom]\n  [Blade]\n  [Top]\n  [Animal]\n", Screen);
        DataManager.Load();
        foreach (PartType type in Enum.GetValues<PartType>())
            Assert.All(DataManager.player.GetUpgrades(type), Assert.True);
    }

    [Fact]
    public void GenerateLootbox_FirstGivesTheSawBladeThenAnyPartOfTheSeason()
    {
        Launch(season: Season.Halloween);
        Play("wait 0.1");
        // The first box is part type 1, the blade, at index 1, the saw blade.
        Assert.Equal(new[] { 1, 1 }, DataManager.instance.GenerateLootbox());
        DataManager.player.BladesUpgrades[1] = true;
        // 500 draws with the saw blade owned. The seed set in Launch makes the resulting set the
        // same on every run.
        var parts = Enumerable.Range(0, 500).Select(_ => DataManager.instance.GenerateLootbox()).Select(p => (PartType)p[0] + " " + p[1]).ToHashSet();
        Assert.Contains("Bottom 3", parts);
        Assert.DoesNotContain("Blade 2", parts);
        // The draws must cover 4 + 3 + 3 + 11 = 21 distinct type-and-index pairs.
        Assert.Equal(4 + 3 + 3 + 11, parts.Count);
    }
}
