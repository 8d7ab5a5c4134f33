/*
 * Tests menus, settings, the save file, ads, the rating prompt, the sign-in alert and seasonal
 * looks. Each test writes a chosen PlayerData, launches, clicks through Host, then checks the
 * screen text, the log, the mixer and the file. Saved reads the file directly with
 * BinaryFormatter, so assertions see what is on disk rather than what DataManager holds. Die ends
 * a run by pushing live enemies into the blade, and LootboxLook uses it to reach the lootbox room.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

// Menus, settings, save file, ads, rating, sign-in and seasons, played through the example's scene
public class MenuTests : GameTest
{
    /// <summary>
    /// The store page the Rate button is expected to open.
    /// </summary>
    const string Store = "https://play.google.com/store/apps/details?id=com.ralvino.bladebouncer";

    PlayerData Saved()
    {
        using FileStream file = File.OpenRead(SavePath);
        return (PlayerData)new BinaryFormatter().Deserialize(file);
    }

    /// <summary>
    /// Writes this player before launching, so the launch reads it, and the 2.5 s wait gets past
    /// the splash.
    /// </summary>
    void LaunchWith(PlayerData player, Season season = Season.None)
    {
        Application.persistentDataPath = folder;
        DataManager.player = player;
        DataManager.Save();
        Launch(season: season);
        Play("wait 2.5");
    }

    /// <summary>
    /// Policy accepted and first crash done, enough for a launch to go straight to the main menu.
    /// </summary>
    static PlayerData Returning() => new PlayerData { AcceptedPolicy = true, CrashedForFirstTime = true };

    static float Mixer(string name)
    {
        // GetFloat returns false for an unknown exposed parameter, which fails the test here.
        Assert.True(S_GUIManager.instance.mixer.GetFloat(name, out float value));
        return value;
    }

    // Crashes cars into the blade until it dies
    void Die()
    {
        // Gives up after 30 tries. When no enemy is alive yet, it waits a second for one to spawn.
        for (int i = 0; i < 30 && Blade.Alive; i++)
        {
            GameObject car = GameObject.FindGameObjectsWithTag("Enemy").FirstOrDefault(e => e.GetComponent<S_EnemyScriptCar>().Alive);
            if (car == null)
            {
                Play("wait 1");
                continue;
            }
            // Puts the first live enemy 3 m in front of the blade and stops it, so the blade
            // drives into it.
            car.transform.position = Blade.transform.position + Blade.transform.forward * 3;
            car.GetComponent<Rigidbody>().velocity = Vector3.zero;
            Play("wait 0.5");
        }
        Assert.False(Blade.Alive);
        // One more second lets the end screen or the rate prompt appear.
        Play("wait 1");
    }

    void PlayAgain()
    {
        Play("click Play again", "wait 1");
        Die();
    }

    // Plays a run, opens the lootbox room from the end screen and names the boxes and materials shown
    string LootboxLook()
    {
        Play("click Play", "wait 1");
        Die();
        Play("click Open lootbox", "wait 1.5");
        S_GUIManager gui = S_GUIManager.instance;
        // Names only the active boxes of the three seasonal sets, followed by the two lootbox
        // quads' material names.
        var boxes = gui.lootboxRegularObjects.Concat(gui.lootboxXMassObjects).Concat(gui.lootboxHalloweenObjects).Where(b => b.activeSelf);
        return string.Join(", ", boxes.Select(b => b.name).Append(gui.lootboxAreaQuadMR.sharedMaterial.name).Append(gui.lootboxVerticalQuadMR.sharedMaterial.name));
    }

    [Fact]
    public void FirstLaunch_SplashThenPolicy_PlayOnlyOnceAccepted_SavedAndSkippedNextLaunch()
    {
        Launch();
        // At 0.5 s the splash is still showing.
        Play("wait 0.5");
        Assert.Contains("Ralvino Games", Screen);
        Play("wait 1.5", "click Play");
        Assert.Contains("== Policy", Screen);
        Assert.Contains("[Play] (disabled)", Screen);
        Assert.True(Logged("The button Play is disabled"));
        // #0 is not a valid index, so the whole text is taken as the name and no such button is
        // found.
        Play("click Play #0");
        Assert.True(Logged("No button named Play #0 is on the screen"));
        Play("click I accept the policy");
        Assert.DoesNotContain("(disabled)", Screen);
        Play("click Play", "wait 0.5");
        Assert.Contains("== Main menu", Screen);
        Assert.DoesNotContain("== Policy", Screen);
        Assert.True(Saved().AcceptedPolicy);

        // A second launch in the same folder reads the accepted policy and skips the policy
        // screen.
        Launch();
        Play("wait 2.5");
        Assert.Contains("== Main menu", Screen);
        Assert.DoesNotContain("== Policy", Screen);
    }

    [Fact]
    public void PolicyScreen_UntickingDisablesPlay_LinksOpenPolicyAndTerms()
    {
        Launch();
        // Clicking the checkbox twice leaves it unticked.
        Play("wait 2", "click I accept the policy", "click I accept the policy");
        Assert.Contains("[Play] (disabled)", Screen);
        Play("click Privacy policy", "click Terms of service");
        Assert.Equal(new[] { "https://gamestudio.example/privacy-policy/", "https://gamestudio.example/terms-of-service/" }, Application.openedURLs);
        // The launch wrote a save even though the policy was never accepted.
        Assert.False(Saved().AcceptedPolicy);
    }

    [Fact]
    public void Progress_SavedToFile_ReadBackAtNextStart()
    {
        LaunchToMenu();
        Play("click Play", "wait 1");
        Die();
        float score = S_GameHandler.instance.Score;
        PlayerData saved = Saved();
        // The run's score becomes the saved high score, one death is counted and XP is earned.
        Assert.Equal(score, saved.HighScore);
        Assert.Equal(1, saved.NumberOfDeaths);
        Assert.True(saved.XP > 0);

        // Relaunching without rewriting the save, so every value comes from the file.
        Launch();
        Play("wait 2.5");
        Assert.Contains("== Main menu", Screen);
        Assert.Equal(score, DataManager.player.HighScore);
        Assert.Equal(saved.XP, DataManager.player.XP);
        Assert.Equal(1, DataManager.player.NumberOfDeaths);
    }

    [Fact]
    public void CorruptOrInvalidSave_ReplacedByFreshOne()
    {
        // Text that BinaryFormatter cannot read must be replaced by a new level 1 save, and the
        // policy shows again.
        File.WriteAllText(SavePath, "not a save");
        Launch();
        Play("wait 2");
        Assert.Contains("== Policy", Screen);
        Assert.Equal(1, Saved().Level);

        PlayerData invalid = Returning();
        // Level 0 makes the save invalid, so its high score of 50 must be dropped both in memory
        // and on disk.
        invalid.Level = 0;
        invalid.HighScore = 50;
        LaunchWith(invalid);
        Assert.Equal(1, DataManager.player.Level);
        Assert.Equal(0, DataManager.player.HighScore);
        Assert.Equal(0, Saved().HighScore);
    }

    [Fact]
    public void Settings_FlipLabelsAndSavedValues_SetMixer_OldControlsSteerWithKeys()
    {
        LaunchToMenu();
        Play("click Settings", "click Music", "click Sound", "click Effects", "click Use old controls");
        string screen = Screen;
        foreach (string label in new[] { "Music: off", "Sound: off", "Effects: off", "Use old controls: on" })
            Assert.Contains(label, screen);
        PlayerData saved = Saved();
        // "Use old controls: on" is saved as NewControls false.
        Assert.False(saved.Music || saved.Sound || saved.Effects || saved.NewControls);
        // Off means -80 on the mixer's Music and Sfx parameters. The Sound toggle drives Sfx.
        Assert.Equal(-80f, Mixer("Music"));
        Assert.Equal(-80f, Mixer("Sfx"));

        Play("click Back", "click Play", "key D 1");
        // With the old controls, holding D for a second must move the blade right past x = 1.
        Assert.True(Blade.transform.position.x > 1);
    }

    [Fact]
    public void SettingsSavedOff_AppliedAtStart_TurningOnRestoresVolumes()
    {
        PlayerData player = Returning();
        player.Music = player.Sound = player.NewControls = false;
        LaunchWith(player);
        Play("wait 1");
        Assert.Equal(-80f, Mixer("Music"));
        Assert.Equal(-80f, Mixer("Sfx"));
        Play("click Settings");
        Assert.Contains("Music: off", Screen);
        Assert.Contains("Use old controls: on", Screen);
        Play("click Music", "click Sound", "click Back", "click Play", "key A 1");
        // Turning both back on sets the mixer parameters to 0.
        Assert.Equal(0f, Mixer("Music"));
        Assert.Equal(0f, Mixer("Sfx"));
        Assert.True(Saved().Music && Saved().Sound);
        // The old controls come from the save, so A steers left past x = -1.
        Assert.True(Blade.transform.position.x < -1);
    }

    [Fact]
    public void PrivacySettings_CollectDataOn_AdsArePersonalised()
    {
        LaunchToMenu();
        Play("click Settings", "click Privacy settings", "wait 0.5");
        Assert.Contains("== Policy", Screen);
        Assert.DoesNotContain("== Settings", Screen);
        // Ticking Collect data and pressing Play on the policy screen returns to Settings with the
        // choice saved.
        Play("click Collect data", "click Play", "wait 0.5");
        Assert.Contains("== Settings", Screen);
        Assert.DoesNotContain("== Policy", Screen);
        Assert.True(Saved().Collectdata);

        Play("click Back", "click Play", "wait 1");
        Die();
        // Four runs in all, the first through Die and three through PlayAgain, before the ad is
        // checked.
        for (int i = 0; i < 3; i++)
            PlayAgain();
        Assert.True(Logged("Ad shown: interstitial YOUR_INTERSTITIAL_AD_UNIT_ID (personalised ads)"));
    }

    [Fact]
    public void InterstitialAd_RequestedAfterFirstRun_ShownNonPersonalisedAfterAFewRuns()
    {
        LaunchToMenu();
        Play("click Play", "wait 1");
        Die();
        // No request after the first run. It comes with the second, and the ad is shown after the
        // fourth.
        Assert.False(Logged("Interstitial requested"));
        PlayAgain();
        Assert.True(Logged("Interstitial requested: YOUR_INTERSTITIAL_AD_UNIT_ID"));
        Assert.False(Logged("Ad shown: interstitial"));
        PlayAgain();
        PlayAgain();
        // Exactly one show is allowed, matched on the whole log line.
        Assert.Single(log, line => line == "Ad shown: interstitial YOUR_INTERSTITIAL_AD_UNIT_ID (non-personalised ads)");
    }

    [Fact]
    public void RestartProgress_Confirmed_StartsOverAtLevelOne()
    {
        PlayerData player = Returning();
        player.Level = 5;
        player.HighScore = 30;
        LaunchWith(player);
        Play("click Settings", "click Restart progress", "wait 0.5");
        Assert.Contains("Restart all progress?", Screen);
        // Confirming sends the player back through the policy screen with a level 1, zero-score
        // save.
        Play("click Restart", "wait 2.5");
        Assert.Contains("== Policy", Screen);
        Assert.Equal(1, DataManager.player.Level);
        PlayerData saved = Saved();
        Assert.Equal(1, saved.Level);
        Assert.Equal(0, saved.HighScore);
    }

    [Fact]
    public void RestartCancelKeepsProgress_DeleteSavedGamesStartsOverAtLevelOne()
    {
        PlayerData player = Returning();
        player.Level = 5;
        LaunchWith(player);
        // Cancel returns to Settings and leaves the level 5 save untouched.
        Play("click Settings", "click Restart progress", "click Cancel", "wait 0.5");
        Assert.Contains("== Settings", Screen);
        Assert.DoesNotContain("== Restart", Screen);
        Assert.Equal(5, Saved().Level);

        // Keeps the old blade to check that deleting the save rebuilds the player object.
        S_PlayerController before = Blade;
        Play("click Back", "wait 0.5", "click Delete saved games", "wait 1");
        Assert.Equal(1, Saved().Level);
        Assert.Equal(1, DataManager.player.Level);
        Assert.Contains("== Main menu", Screen);
        Assert.NotSame(before, Blade);
        Assert.True(Blade.Alive);
    }

    [Fact]
    public void RateUs_AfterTenDeaths_RateOpensStoreAndIsSaved()
    {
        PlayerData player = Returning();
        // Ten saved deaths plus this run's death bring up the prompt in place of the end screen.
        player.NumberOfDeaths = 10;
        LaunchWith(player);
        Play("click Play", "wait 1");
        Die();
        Assert.Contains("Enjoying Blade Bouncer? Rate us!", Screen);
        Assert.DoesNotContain("== End screen", Screen);
        // Rate opens the store page once, saves Rated and then shows the end screen.
        Play("click Rate", "wait 0.5");
        Assert.Equal(new[] { Store }, Application.openedURLs);
        Assert.True(Saved().Rated);
        Assert.Contains("== End screen", Screen);
        Assert.DoesNotContain("== Rate us", Screen);
    }

    [Fact]
    public void RateUs_LaterDoublesTheWait_NeverStopsIt()
    {
        PlayerData player = Returning();
        player.NumberOfDeaths = 10;
        LaunchWith(player);
        Play("click Play", "wait 1");
        Die();
        Play("click Later", "wait 0.5");
        // Later saves ShowRateTries as 20, so the next death does not prompt.
        Assert.Equal(20, Saved().ShowRateTries);
        Assert.Contains("== End screen", Screen);
        PlayAgain();
        Assert.DoesNotContain("== Rate us", Screen);

        player = Returning();
        // 30 saved deaths, so the prompt shows again for the Never case.
        player.NumberOfDeaths = 30;
        LaunchWith(player);
        Play("click Play", "wait 1");
        Die();
        Play("click Never", "wait 0.5");
        Assert.True(Saved().Rated);
        PlayAgain();
        Assert.DoesNotContain("== Rate us", Screen);
        Assert.Contains("== End screen", Screen);
        // Neither Later nor Never opened any URL.
        Assert.Empty(Application.openedURLs);
    }

    [Fact]
    public void PauseResume_ReturnToMainMenu_PlayAgain()
    {
        LaunchToMenu();
        Play("click Play", "wait 1", "click Pause", "wait 0.5");
        Assert.Contains("== Pause", Screen);
        Assert.DoesNotContain("== Ingame", Screen);
        // While paused, a second of frames must leave the blade's forward position unchanged.
        Vector3 at = Blade.transform.position;
        Play("wait 1");
        Assert.Equal(at.z, Blade.transform.position.z);
        Play("click Resume", "wait 0.5");
        Assert.Contains("== Ingame", Screen);
        Assert.DoesNotContain("== Pause", Screen);
        Assert.True(Blade.transform.position.z > at.z);

        Play("click Pause", "click Main menu", "wait 1");
        Assert.Contains("== Main menu", Screen);
        Assert.DoesNotContain("== Pause", Screen);
        // Leaving from the pause menu restores timeScale to 1 and ends the run.
        Assert.Equal(1, Time.timeScale);
        Assert.False(S_GameHandler.instance.Ingame);
        Play("click Play", "wait 1");
        Die();
        Play("click Play again", "wait 1");
        Assert.Contains("== Ingame", Screen);
        Assert.DoesNotContain("== End screen", Screen);
        Assert.True(Blade.Alive && S_GameHandler.instance.Ingame);
    }

    [Fact]
    public void Leaderboards_NotSignedIn_AlertOkCloses_SignedIn_BoardsShown()
    {
        LaunchToMenu();
        foreach (string button in new[] { "Leaderboards", "Achievements" })
        {
            Play("click " + button, "wait 0.5");
            Assert.Contains("== Sign-in alert", Screen);
            Assert.Contains("We couldn't sign you in. You can always try again by tapping Achievements or Leaderboards Buttons.", Screen);
            Assert.DoesNotContain("== Main menu", Screen);
            Play("click OK", "wait 0.5");
            Assert.DoesNotContain("== Sign-in alert", Screen);
            Assert.Contains("== Main menu", Screen);
        }
        // Without sign-in neither board is shown, only the alert.
        Assert.Equal(0, Social.leaderboardShown + Social.achievementsShown);

        LaunchToMenu();
        // Sign-in is made available after launch. Each button must then open its board once with
        // no alert.
        Social.signInAvailable = true;
        Play("click Leaderboards", "click Achievements", "wait 0.5");
        Assert.Equal(1, Social.leaderboardShown);
        Assert.Equal(1, Social.achievementsShown);
        Assert.DoesNotContain("== Sign-in alert", Screen);
    }

    [Fact]
    public void WinterSeason_LogoSnowfall_InfoOnceDismissedStaysAway_WinterLootbox()
    {
        LaunchToMenu(season: Season.WinterSeason);
        Play("wait 1");
        Assert.Contains("BLADE BOUNCER: WINTER SEASON", Screen);
        Assert.Contains("Winter season is here", Screen);
        // The snowfall particle system under the camera is active in the winter season.
        Assert.True(S_CameraController.instance.winterSeasonSystem.gameObject.activeSelf);
        Play("click Got it", "wait 1");
        Assert.DoesNotContain("Winter season is here", Screen);
        // Got it is saved, so the relaunch below on the same save shows the logo but not the info.
        Assert.True(Saved().XmassWelcomeSeen1);
        Assert.Equal("Winter box, Winter area, Winter light", LootboxLook());

        // Launch rather than LaunchToMenu keeps the save written above.
        Launch(season: Season.WinterSeason);
        Play("wait 3.5");
        Assert.Contains("BLADE BOUNCER: WINTER SEASON", Screen);
        Assert.DoesNotContain("Winter season is here", Screen);
    }

    [Fact]
    public void HalloweenSeason_LogoLeaves_InfoDismissedIsSaved_HalloweenLootbox()
    {
        LaunchToMenu(season: Season.Halloween);
        Play("wait 1");
        Assert.Contains("BLADE BOUNCER: HALLOWEEN", Screen);
        Assert.Contains("Halloween is here", Screen);
        Assert.True(S_CameraController.instance.halloweenSeasonSystem.gameObject.activeSelf);
        Assert.False(S_CameraController.instance.winterSeasonSystem.gameObject.activeSelf);
        Play("click Got it", "wait 1");
        Assert.DoesNotContain("Halloween is here", Screen);
        Assert.True(Saved().HalloweenWelcomeSeen1);
        Assert.Equal("Halloween box, Halloween area, Halloween light", LootboxLook());
    }

    [Fact]
    public void OutOfSeason_RegularLootboxNoLogos_EffectsOffNoSeasonParticles()
    {
        LaunchToMenu();
        Assert.DoesNotContain("BLADE BOUNCER:", Screen);
        Assert.DoesNotContain("is here", Screen);
        Assert.Equal("Regular box, Regular area, Regular light", LootboxLook());

        PlayerData player = Returning();
        player.Effects = false;
        // With effects off, the winter logo still shows but the snowfall stays inactive.
        LaunchWith(player, Season.WinterSeason);
        Assert.Contains("BLADE BOUNCER: WINTER SEASON", Screen);
        Assert.False(S_CameraController.instance.winterSeasonSystem.gameObject.activeSelf);
    }

    [Fact]
    public void SilentStartMenu_StartMutedOrWithSound_SetsBothSettingsAndMixer()
    {
        LaunchToMenu();
        // The silent menu is opened directly rather than through a button.
        S_GUIManager.instance.ShowSilentMenu();
        Play("wait 0.5");
        Assert.Contains("[Start muted]", Screen);
        Play("click Start muted", "wait 1");
        Assert.DoesNotContain("== Silent start", Screen);
        Assert.Contains("== Main menu", Screen);
        // Start muted saves Music and Sound off and mutes both mixer parameters. Start with sound
        // turns both back on.
        Assert.False(Saved().Music || Saved().Sound);
        Assert.Equal(-80f, Mixer("Music"));
        Assert.Equal(-80f, Mixer("Sfx"));

        S_GUIManager.instance.ShowSilentMenu();
        Play("wait 0.5", "click Start with sound", "wait 1");
        Assert.True(Saved().Music && Saved().Sound);
        Assert.Equal(0f, Mixer("Music"));
        Assert.Equal(0f, Mixer("Sfx"));
    }
}
