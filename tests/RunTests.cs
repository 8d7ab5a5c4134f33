/*
 * Plays scripted runs of the game through the GameTest harness and checks what ends up on screen,
 * in the scene, in the save file and in the reported analytics and social data. Helpers find the
 * alive cars, stage a crash by placing a car ahead of the blade, write a returning player's save
 * before launch, read the save back from disk and measure how far a command turns the blade. Each
 * test launches the game first, and objects a test builds itself are created between
 * Engine.BeginScene and Engine.EndScene.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

// The run, its controls, crashes and end screen, the arena, the camera and the scene's props
public class RunTests : GameTest
{
    /// <summary>
    /// Cars that have died keep their Enemy tag, so the Alive filter is what keeps crashed cars out
    /// of spawn counts and out of the next staged crash.
    /// </summary>
    static List<S_EnemyScriptCar> Cars() =>
        GameObject.FindGameObjectsWithTag("Enemy").Select(c => c.GetComponent<S_EnemyScriptCar>()).Where(c => c.Alive).ToList();

    /// <summary>
    /// The fixed child indexes pick one source under the effects object; the dash tests count its
    /// playCount to tell how many dashes actually fired.
    /// </summary>
    static AudioSource DashSound => S_GUIManager.instance.audioEffects.transform.GetChild(3).GetChild(6).GetComponent<AudioSource>();

    static float Distance(Component a, Component b) => (a.transform.position - b.transform.position).magnitude;

    /// <summary>
    /// Reads the file on disk rather than DataManager.player, so an assertion on it proves the
    /// value was actually saved and not just held in memory.
    /// </summary>
    PlayerData Saved()
    {
        using FileStream file = File.OpenRead(SavePath);
        return (PlayerData)new BinaryFormatter().Deserialize(file);
    }

    // An alive car (the next one, if none is left) put still 3 m in front of the blade, which drives into it
    S_EnemyScriptCar Crash()
    {
        // Polls at most 10 times, 0.5 s apart, so a test waits up to 5 s for a car to spawn and
        // then fails on the index below if none came.
        for (int i = 0; i < 10 && Cars().Count == 0; i++)
            Play("wait 0.5");
        S_EnemyScriptCar car = Cars()[0];
        // Three metres along the blade's heading and with zero velocity, the car cannot dodge, so
        // the blade's own motion makes the hit within the following half second.
        car.transform.position = Blade.transform.position + Blade.transform.forward * 3;
        car.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Play("wait 0.5");
        return car;
    }

    // A returning player's launch, without waiting for the menu
    void Returning(bool arena)
    {
        // The save has to be written into the test folder before Launch so that the game loads it
        // at start instead of a first-run profile.
        Application.persistentDataPath = folder;
        // The first test shows that CrashedForFirstTime turns true only once the tutorial is done,
        // so setting it here skips the tutorial.
        DataManager.player = new PlayerData { AcceptedPolicy = true, CrashedForFirstTime = true };
        DataManager.Save();
        Launch(arena);
    }

    /// <summary>
    /// Returns the heading change in degrees around the vertical; negative means a turn to the
    /// left, positive to the right, e.g. holding A for 0.3 s must give below -20.
    /// </summary>
    float Turn(string command)
    {
        Vector3 before = Blade.transform.forward;
        Play(command);
        return Vector3.SignedAngle(before, Blade.transform.forward, Vector3.up);
    }

    // A dash before steering leaves the tutorial on; the wait lets that dash's cooldown run out
    [Fact]
    public void FirstRunTutorial_SteeringShowsTheDashHint_ADashEndsItAndIsSaved()
    {
        Launch();
        // The short W press here is the dash that, per the comment above, does not end the
        // tutorial, and the 2 s wait lets its cooldown expire before the double tap later on.
        Play("wait 2", "click I accept the policy", "click Play", "wait 1", "click Play", "key W 0.1", "wait 2");
        Assert.Contains("Steer to start", Screen);
        Assert.Contains("Score: 0", Screen);
        Assert.Empty(Cars());
        Assert.False(S_GUIManager.instance.dashAnimator.gameObject.activeSelf);
        // A touch at x 100 on the 720-wide screen steers, which moves the tutorial from its
        // steering prompt to the dash hint.
        Play("touch 100 900 0.5", "wait 7");
        Assert.Contains("Double tap to dash", Screen);
        Assert.DoesNotContain("Steer to start", Screen);
        Assert.True(S_GUIManager.instance.dashAnimator.gameObject.activeSelf);
        // While the hint is up nothing is saved yet; the flag only flips once the dash below ends
        // the tutorial.
        Assert.False(Saved().CrashedForFirstTime);
        Play("touch 360 900 0.05", "touch 360 900 0.05", "wait 4");
        Assert.DoesNotContain("Double tap to dash", Screen);
        Assert.Contains("DRIVE!", Screen);
        // The score only starts counting at DRIVE!, so the 4 s wait gives a score of 4.
        Assert.Contains("Score: 4", Screen);
        Assert.NotEmpty(Cars());
        Assert.True(Saved().CrashedForFirstTime);
        // Assert.Single also makes sure the completion event was sent exactly once, not once per
        // frame.
        Assert.Single(Analytics.events, e => e.name == "tutorial_complete");
    }

    [Fact]
    public void EndlessRun_ScoreCountsSeconds_CarsSpawnEveryThreeSecondsAt50mAndChaseTheBlade()
    {
        LaunchToMenu();
        Play("click Play", "wait 0.1");
        Assert.Contains("DRIVE!", Screen);
        Assert.DoesNotContain("Steer to start", Screen);
        // Two cars appear at once as the run starts, each spawned 48 to 51 m from the blade.
        Assert.Equal(2, Cars().Count);
        Assert.All(Cars(), car => Assert.InRange(Distance(car, Blade), 48, 51));
        Play("wait 2.4");
        // Cars that were about 50 m away must have closed to under 45 m, so they head for the
        // blade and do not stand still.
        Assert.All(Cars(), car => Assert.True(Distance(car, Blade) < 45, "a car 2.5 s after spawning is still " + Distance(car, Blade) + " m away"));
        Play("wait 6.7");
        // After 0.1 + 2.4 + 6.7 = 9.2 s the score reads 9, so it counts whole seconds; the newline
        // keeps a score such as 90 from matching.
        Assert.Contains("Score: 9\n", Screen);
        // Counts all tagged cars, alive or not: the 2 first cars plus one each at 3, 6 and 9 s
        // give 5.
        Assert.Equal(5, GameObject.FindGameObjectsWithTag("Enemy").Length);
    }

    [Fact]
    public void EndlessRun_TerrainKeepsThreeByThreeSegmentsAroundTheBladeAcrossCellBorders()
    {
        LaunchToMenu();
        Play("click Play", "wait 5");
        Vector3 cell = AssertTerrainAroundBlade();
        // Each step moves the blade one 100 m segment west, south and then east, across one border
        // at a time.
        foreach (Vector3 move in new[] { new Vector3(-100, 0, 0), new Vector3(0, 0, -100), new Vector3(100, 0, 0) })
        {
            Blade.transform.position += move;
            Play("wait 0.1");
            cell = AssertTerrainAroundBlade();
        }
        // then over a corner: both borders in one step
        Blade.transform.position = cell + new Vector3(49.7f, 1.1f, 49.7f);
        Blade.transform.rotation = Quaternion.Euler(0, 45, 0);
        Blade.Rig.velocity = Blade.transform.forward * 25;
        Play("wait 0.1");
        AssertTerrainAroundBlade();
    }

    Vector3 AssertTerrainAroundBlade()
    {
        // FindObjectsOfTypeAll also returns inactive objects and prefab assets; keeping only names
        // ending in (Clone) counts the spawned segments, active or pooled.
        List<S_Terrain> segments = Resources.FindObjectsOfTypeAll(typeof(S_Terrain)).Cast<S_Terrain>().Where(s => s.name.EndsWith("(Clone)")).ToList();
        Assert.Equal(9, segments.Count);
        Vector3 blade = Blade.transform.position;
        // Exactly one active segment may lie within 50 m of the blade on both axes; Single fails
        // if none does or if two overlap.
        Vector3 centre = segments.Single(s => s.gameObject.activeSelf && Mathf.Abs(s.transform.position.x - blade.x) <= 50 && Mathf.Abs(s.transform.position.z - blade.z) <= 50).transform.position;
        // The nine expected centres are the centre cell and its eight neighbours 100 m apart,
        // sorted the same way as the active list so the two compare element by element.
        var expected = from dx in new[] { -100, 0, 100 } from dz in new[] { -100, 0, 100 } orderby dx, dz select (Mathf.RoundToInt(centre.x) + dx, Mathf.RoundToInt(centre.z) + dz);
        var active = segments.Where(s => s.gameObject.activeSelf).Select(s => (Mathf.RoundToInt(s.transform.position.x), Mathf.RoundToInt(s.transform.position.z))).OrderBy(p => p);
        Assert.Equal(expected, active);
        // A downward ray from the blade must hit Ground, so the active segments really lie under
        // it and there is no gap at a border.
        Assert.True(Physics.Raycast(blade, Vector3.down, out RaycastHit ground) && ground.collider.tag == "Ground");
        return centre;
    }

    [Fact]
    public void NewControls_TurnTheBladeTowardTheTouchedGroundPointAndNoFurther()
    {
        LaunchToMenu();
        Play("click Play", "wait 0.5");
        // The touch at (600, 1280) on the 720x1280 screen lies up and to the right; after 1 s the
        // blade has turned right between 10° and 35°.
        Assert.InRange(Turn("touch 600 1280 1"), 10, 35);
        Play("touch 0 640 2");
        // Touching the left edge for 2 s must end with the heading almost exactly west, turning
        // toward the point and not past it.
        Assert.True(Blade.transform.forward.x < -0.95f, "heading " + Blade.transform.forward);
        Play("touch 360 0 2");
        // The bottom of the screen lies to the south because the camera looks straight down, so
        // the blade has to end up heading almost exactly south.
        Assert.True(Blade.transform.forward.z < -0.95f, "heading " + Blade.transform.forward);
    }

    [Fact]
    public void OldControls_TurnTheBladeWithAAndDOrWhileAHalfOfTheScreenIsHeld()
    {
        LaunchToMenu();
        Play("click Settings", "click Use old controls");
        Assert.Contains("[Use old controls] Use old controls: on", Screen);
        // The setting reaches the save file as soon as it is clicked.
        Assert.False(Saved().NewControls);
        Play("click Back", "click Play", "wait 0.5");
        Assert.True(Turn("key A 0.3") < -20);
        // After A is released the blade turns less than 15° more, so the turn stops once nothing
        // is held.
        Assert.True(Turn("wait 0.5") > -15);
        Assert.True(Turn("key D 0.3") > 20);
        Play("wait 0.5");
        // A hold at x 100 lies in the left half and must turn left; at x 620 it lies in the right
        // half and must turn right, each by over 90° in 0.8 s.
        Assert.True(Turn("touch 100 1280 0.8") < -90);
        Play("wait 0.5");
        Assert.True(Turn("touch 620 1280 0.8") > 90);
    }

    [Fact]
    public void Dash_WOrADoubleTapPushesTheBlade_StartsTheCooldownOnTheHud_NoSecondDashMeanwhile()
    {
        LaunchToMenu();
        Play("click Play", "wait 1");
        AudioSource sound = DashSound;
        float speed = Blade.Rig.velocity.magnitude;
        Play("key W 0.05");
        // A dash adds more than 30 m/s within 0.05 s.
        Assert.True(Blade.Rig.velocity.magnitude > speed + 30);
        // Right after the dash the cooldown reads 0.0 and a digit, so it counts up from zero.
        Assert.Matches(@"Dash cooldown: 0\.0\d", Screen);
        Assert.False(S_GUIManager.instance.dashAnimator.GetBool("Ready"));
        Play("wait 2");
        string cooldown = Screen.Split('\n').Single(line => line.Contains("Dash cooldown"));
        speed = Blade.Rig.velocity.magnitude;
        // Both a W press and a double tap during the cooldown must do nothing: the speed barely
        // changes and the sound still played once.
        Play("key W 0.05", "touch 360 900 0.05", "touch 360 900 0.05");
        Assert.True(Blade.Rig.velocity.magnitude < speed + 5);
        Assert.Equal(1, sound.playCount);
        // A changed cooldown line shows the cooldown kept counting and was not restarted by the
        // refused dash attempts.
        Assert.NotEqual(cooldown, Screen.Split('\n').Single(line => line.Contains("Dash cooldown")));
        Play("wait 5");
        Assert.DoesNotContain("Dash cooldown", Screen);
        Assert.True(S_GUIManager.instance.dashAnimator.GetBool("Ready"));
        speed = Blade.Rig.velocity.magnitude;
        // Two taps 0.5 s apart do not count as a double tap, so there is no dash until two taps
        // come right after each other.
        Play("touch 360 900 0.05", "wait 0.5", "touch 360 900 0.05");
        Assert.True(Blade.Rig.velocity.magnitude < speed + 5);
        Play("touch 360 900 0.05", "touch 360 900 0.05");
        Assert.True(Blade.Rig.velocity.magnitude > speed + 30);
        Assert.Equal(2, sound.playCount);
    }

    [Fact]
    public void Crash_TheCarBlowsUpAndCounts_TheBladeLosesHpOnTheHud_AtZeroTheRunEnds()
    {
        LaunchToMenu();
        // Set just below the threshold so that the second crash makes 30 and reports the
        // achievement, while the first crash at 29 reports nothing.
        DataManager.player.EnemiesCrashed = 28;
        Play("click Play", "wait 3.2");
        S_EnemyScriptCar car = Crash();
        Assert.False(car.Alive);
        Assert.Contains(GameObject.FindGameObjectsWithTag("SFX"), e => e.name == "Explosion(Clone)");
        // Each crash costs the blade 0.38 of its bar: 1.00, then 0.62, then 0.24, and the third
        // one takes it to 0 and ends the run.
        Assert.Contains("HP bar: 0.62", Screen);
        Assert.Equal(29, DataManager.player.EnemiesCrashed);
        Assert.Empty(Social.reportedProgress);
        Crash();
        Assert.Contains("HP bar: 0.24", Screen);
        Assert.Contains(("ACHIEVEMENT_ID_1", 100.0), Social.reportedProgress);
        Crash();
        Assert.Contains("HP 0.00, dead", Screen);
        Assert.Contains("== End screen", Screen);
        Assert.DoesNotContain("== Ingame", Screen);
        // The killing crash still counts: 28 + 3 = 31.
        Assert.Equal(31, DataManager.player.EnemiesCrashed);
    }

    [Fact]
    public void Crash_DashingThroughACarCostsNoHp_AGraveCostsLessThanACar()
    {
        LaunchToMenu();
        // The W press dashes just before the staged crash, so the blade passes through the car
        // while the dash lasts.
        Play("click Play", "wait 3.2", "key W 0.05");
        S_EnemyScriptCar car = Crash();
        Assert.False(car.Alive);
        Assert.Contains("HP bar: 1.00", Screen);
        // The second crash comes a second later, once the dash is over, and costs the usual 0.38.
        Play("wait 1");
        Crash();
        Assert.Contains("HP bar: 0.62", Screen);
        S_GraveHit grave = FindObjectsActive<S_GraveHit>().First();
        Blade.transform.position = grave.transform.position - Blade.transform.forward * 3 + Vector3.up * 0.1f;
        Play("wait 0.5");
        // A grave costs 0.62 − 0.38 = 0.24 of the bar, less than a car's 0.38.
        Assert.Contains("HP bar: 0.38", Screen);
    }

    /// <summary>
    /// activeInHierarchy leaves out pooled objects, and the (Clone) root name leaves out prefab
    /// assets and objects that were not spawned.
    /// </summary>
    static List<T> FindObjectsActive<T>() where T : Component =>
        Resources.FindObjectsOfTypeAll(typeof(T)).Cast<T>().Where(c => c.gameObject.activeInHierarchy && c.transform.root.name.EndsWith("(Clone)")).ToList();

    [Fact]
    public void EndScreen_ShowsSurvivedSecondsAndTheNewHighScore_ReportsIt_CountsTimeAndEnemyXp()
    {
        LaunchToMenu();
        Play("click Play", "wait 6.2");
        Crash(); Crash();
        // The enemy count is read before the third, killing crash, so the expected XP is two per
        // enemy destroyed by then plus the whole seconds survived.
        int xp = 2 * S_GameHandler.instance.GetEnemiesDestroyed();
        Crash();
        float score = S_GameHandler.instance.Score;
        xp += Mathf.FloorToInt(score);
        Assert.Contains("You've survived for " + score.ToString("F2") + " seconds", Screen);
        Assert.Contains("New high score!", Screen);
        // The leaderboard gets the score in hundredths, floored, e.g. 9.456 s is reported as 945.
        Assert.Equal(new[] { ((long)Mathf.FloorToInt(score * 100), "YOUR_LEADERBOARD_ID") }, Social.reportedScores);
        Play("wait 2");
        Assert.Contains("+" + xp + " XP", Screen);
        Assert.Contains("Level 1", Screen);
        // The bar fills at 40 XP, e.g. 12 XP shows 0.30.
        Assert.Contains("XP bar: " + (xp / 40f).ToString("F2"), Screen);
        Assert.DoesNotContain("Watch video", Screen);
        Assert.Equal(xp, Saved().XP);
        // Settings and Back show the end screen as it was, counting, reporting and saving nothing more
        int deadEvents = Analytics.events.Count(e => e.name == "player_dead");
        Play("click Settings", "wait 1", "click Back", "wait 1");
        Assert.Contains("== End screen", Screen);
        Assert.Contains("New high score!", Screen);
        // The death was counted once and Settings and Back did not count it again.
        Assert.Equal(1, Saved().NumberOfDeaths);
        Assert.Equal(deadEvents, Analytics.events.Count(e => e.name == "player_dead"));
        // This run dies after about 3 s, short of the first run's score, so the high score stays
        // and no second score is reported.
        Play("click Play again", "wait 3.2");
        Crash(); Crash(); Crash();
        Assert.Contains("High score: " + score.ToString("F2") + " seconds", Screen);
        Assert.Single(Social.reportedScores);
    }

    [Fact]
    public void EndScreen_TheBonusVideoAddsTheRunsXpAgain_ALevelUpGivesALootbox()
    {
        LaunchToMenu();
        DataManager.player.XP = 25;
        Play("click Play", "wait 3.2");
        Crash(); Crash(); Crash();
        // Whatever the run gave, read from the player data after death.
        int gained = DataManager.player.XP - 25;
        Play("wait 2");
        Assert.Contains("Level 1", Screen);
        Assert.Contains("+0 lootboxes", Screen);
        Play("click Watch video", "wait 2");
        Assert.True(Logged("Ad shown: rewarded video"));
        // The video adds the run's XP again, so the screen shows twice the gain, e.g. 10 gained
        // shows +20.
        Assert.Contains("+" + 2 * gained + " XP", Screen);
        Assert.Contains("Level 2", Screen);
        Assert.Contains("+1 lootbox\n", Screen);
        PlayerData saved = Saved();
        // With 10 gained, 25 + 20 = 45 passes the 40 XP level size, leaving level 2, 5 XP and one
        // lootbox.
        Assert.Equal((2, 25 + 2 * gained - 40, 1), (saved.Level, saved.XP, saved.Lootboxes));
    }

    [Fact]
    public void Arena_FiveNamedBotsWithHpBars_TheFightStartsAfterASecond()
    {
        Returning(arena: true);
        Play("wait 0.5");
        List<S_PlayerController> players = S_GameHandler.instance.allPlayers;
        Assert.Equal(6, players.Count);
        Assert.Same(Blade, players[0]);
        // Intersect counts distinct names, so the five bots must have five different names, each
        // taken from the prefab manager's list.
        Assert.Equal(5, players.Skip(1).Select(bot => bot.BotName).Intersect(S_PrefabManager.instance.botNames).Count());
        Assert.All(players.Skip(1), bot => Assert.Contains("  " + bot.BotName + "\n", Screen));
        Assert.Contains("Enemies: 5", Screen);
        Assert.DoesNotContain("DRIVE!", Screen);
        Vector3[] spawns = S_GameHandler.instance.spawnPoints.Select(s => s.position + Vector3.up * 1.1f).ToArray();
        // Every player starts on a spawn point, 1.1 m above it, which is the height the players
        // sit at.
        Assert.All(players, p => Assert.Contains(spawns, s => (s - p.transform.position).magnitude < 0.1f));
        Play("wait 1");
        Assert.Contains("DRIVE!", Screen);
        // One second later the fight has started and no one is still within a metre of any spawn
        // point.
        Assert.All(players, p => Assert.DoesNotContain(spawns, s => (s - p.transform.position).magnitude < 1));

        // A double tap dashes the blade alone
        AudioSource dash = DashSound;
        Play("touch 360 300 0.05", "touch 360 300 0.05");
        Assert.Equal(1, dash.playCount);
    }

    [Fact]
    public void Arena_BotsChaseTheOthersAndDash()
    {
        Returning(arena: true);
        AudioSource dash = DashSound;
        Play("wait 1.2");
        // A copy, so bots that die and leave allPlayers during the loop do not change the list
        // that is being iterated.
        List<S_PlayerController> players = S_GameHandler.instance.allPlayers.ToList();
        Dictionary<S_PlayerController, float> nearest = players.ToDictionary(p => p, p => float.MaxValue);
        // 60 steps of 0.1 s give 6 s; each bot's closest approach to any other player is kept.
        for (int i = 0; i < 60; i++)
        {
            Play("wait 0.1");
            foreach (S_PlayerController bot in players.Skip(1))
                nearest[bot] = Mathf.Min(nearest[bot], players.Where(p => p != bot).Min(p => Distance(p, bot)));
        }
        Assert.All(players.Skip(1), bot => Assert.True(nearest[bot] < 3, bot.BotName + " came no nearer than " + nearest[bot] + " m"));
        Assert.True(dash.playCount > 0, "no bot dashed");
    }

    [Fact]
    public void Arena_HpBarsFollowTheBots_ADeadBotLeavesTheFight()
    {
        Returning(arena: true);
        Play("wait 1.5");
        S_PlayerController bot = S_GameHandler.instance.allPlayers[1];
        // The first enemy bar is checked to follow the bot at index 1, and the same bar reference
        // is checked again after Play again.
        RectTransform bar = S_GUIManager.instance.enemyHPBars[0].transform.GetChild(0).GetComponent<RectTransform>();
        bot.Damage(2.5f);
        Play("wait 0.1");
        // The bar's width is 100 times the bot's HP ratio, within 0.1.
        Assert.InRange(bar.sizeDelta.x, 100 * bot.GetHPRatio() - 0.1f, 100 * bot.GetHPRatio() + 0.1f);
        Assert.True(bar.sizeDelta.x < 90);
        bot.Damage(100);
        Play("wait 0.5");
        Assert.False(bot.Alive);
        Assert.DoesNotContain(bot, S_GameHandler.instance.allPlayers);
        Assert.Equal(0, bar.sizeDelta.x);
        Assert.DoesNotContain(bot.BotName, Screen);
        Assert.Contains("Enemies: 4", Screen);

        // Play again: the bar of the bot that died follows and leaves with its new bot
        Blade.Damage(100);
        Play("wait 2", "click Play again", "wait 2");
        // The old players were removed and not left next to the new six.
        Assert.Equal(6, Engine.Roots.Count(g => g.GetComponent<S_PlayerController>() != null));
        bot = S_GameHandler.instance.allPlayers[1];
        bot.Damage(2.5f);
        Play("wait 0.1");
        Assert.InRange(bar.sizeDelta.x, 100 * bot.GetHPRatio() - 0.1f, 100 * bot.GetHPRatio() + 0.1f);
        bot.Damage(100);
        Play("wait 0.5");
        Assert.Equal(0, bar.sizeDelta.x);
        Assert.DoesNotContain(bot.BotName, Screen);
        Assert.Contains("Enemies: 4", Screen);
    }

    [Fact]
    public void Arena_TheCameraFramesAllPlayers()
    {
        Returning(arena: true);
        Play("wait 1.2");
        Camera camera = Camera.main;
        for (int i = 0; i < 20; i++)
        {
            Play("wait 0.25");
            List<S_PlayerController> players = S_GameHandler.instance.allPlayers;
            // The camera has to stay within 4 m of a point 30 m above the players' average
            // position.
            Vector3 centre = players.Aggregate(Vector3.zero, (sum, p) => sum + p.transform.position) / players.Count;
            Assert.InRange((camera.transform.position - centre - new Vector3(0, 30, 0)).magnitude, 0, 4);
        }
        // The Camera test caps one blade's view at 14, so a larger size comes from framing several
        // players.
        Assert.True(camera.orthographicSize > 14, "zoomed out past one blade's widest view to frame the others");
    }

    [Fact]
    public void Arena_TheBladeDrivesToTheTouchedPoint()
    {
        Returning(arena: true);
        Play("wait 1.5");
        Vector3 screenPoint = new Vector3(360, 300);
        // For the camera looking straight down, the screen ray's origin lies above the touched
        // point, so a downward ray finds the floor under it.
        Assert.True(Physics.Raycast(Camera.main.ScreenPointToRay(screenPoint).origin, Vector3.down, out RaycastHit floor));
        // Raised by 1.1 m to the height the players drive at, so the distance compares like with
        // like.
        Vector3 target = floor.point + Vector3.up * 1.1f;
        Assert.True((target - Blade.transform.position).magnitude > 10);
        Play("touch 360 300 0.05");
        float nearest = float.MaxValue;
        // 30 steps of 0.1 s give the blade 3 s to reach within 5 m of the point.
        for (int i = 0; i < 30; i++)
        {
            Play("wait 0.1");
            nearest = Mathf.Min(nearest, (target - Blade.transform.position).magnitude);
        }
        Assert.True(nearest < 5, "the blade came no nearer than " + nearest + " m");
    }

    [Fact]
    public void Camera_FollowsTheBladeAndZoomsOutWithItsSpeed()
    {
        Launch();
        Play("wait 0.3");
        Camera camera = Camera.main;
        // The camera sits exactly 30 m above the blade, with no lag.
        Assert.Equal(Blade.transform.position + new Vector3(0, 30, 0), camera.transform.position);
        Assert.InRange(camera.orthographicSize, 8, 8.5f);
        Play("wait 4");
        Assert.Equal(Blade.transform.position + new Vector3(0, 30, 0), camera.transform.position);
        float speed = Blade.Rig.velocity.magnitude;
        Assert.True(speed > 15);
        // The zoom is 8 plus a fifth of the speed, capped at 14, and may trail by up to 1; e.g. at
        // 20 m/s it must lie between 11 and 12.
        Assert.InRange(camera.orthographicSize, 8 + speed / 5 - 1, Mathf.Min(14, 8 + speed / 5));
    }

    [Fact]
    public void Props_GrassAndGravesReactToAHit_AndAreResetWhenTheirSegmentIsReused()
    {
        LaunchToMenu();
        Play("click Play", "wait 0.3");
        S_Terrain segment = FindObjectsActive<S_Terrain>().OrderBy(s => Distance(s, Blade)).First();
        S_Grass grass = segment.grass[0];
        S_GraveHit grave = segment.graves[0];
        Vector3 stone = grave.gravePart.transform.localPosition;
        // The blade is put 3 m before the grass, 0.6 m up, so it drives into it.
        Blade.transform.position = grass.transform.position - Blade.transform.forward * 3 + Vector3.up * 0.6f;
        Play("wait 0.3");
        // A hit hides the grass's first child and shows its third.
        Assert.False(grass.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(grass.transform.GetChild(2).gameObject.activeSelf);
        Blade.transform.position = grave.transform.position - Blade.transform.forward * 3 + Vector3.up * 0.1f;
        Play("wait 0.3");
        // The hit stone becomes a physics body and is knocked away from where it stood.
        Assert.False(grave.gravePart.GetComponent<Rigidbody>().isKinematic);
        Assert.NotEqual(stone, grave.gravePart.transform.localPosition);
        Vector3 at = segment.transform.position;
        // Each step moves the blade 100 m north until the segment is moved elsewhere for reuse,
        // trying at most three times.
        for (int i = 0; i < 3 && segment.transform.position == at; i++)
        {
            Blade.transform.position += new Vector3(0, 0, 100);
            Play("wait 0.05");
        }
        Assert.NotEqual(at, segment.transform.position);
        // A reused segment has its grass and grave back as they were before the hits.
        Assert.True(grass.transform.GetChild(0).gameObject.activeSelf);
        Assert.False(grass.transform.GetChild(2).gameObject.activeSelf);
        Assert.True(grave.gravePart.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(stone, grave.gravePart.transform.localPosition);
    }

    [Fact]
    public void DyingBladeAndCar_RotorsSlowDownAndTrailsFadeOut()
    {
        LaunchToMenu();
        Play("click Play", "wait 3.2");
        S_ConstantRotate rotor = Blade.transform.GetChild(0).GetComponent<S_ConstantRotate>();
        TrailRenderer trail = Blade.foxEffectsHolder.GetChild(0).GetComponent<TrailRenderer>();
        S_EnemyScriptCar car = Crash();
        S_ConstantRotate carRotor = car.transform.GetChild(1).GetComponent<S_ConstantRotate>();
        TrailRenderer carTrail = car.transform.GetChild(0).GetComponent<TrailRenderer>();
        // The crashed car's rotor has slowed below 1000 and its trail has shrunk, while the living
        // blade's rotor still turns at 1500.
        Assert.InRange(carRotor.speed, 1, 1000);
        Assert.InRange(carTrail.time, 0.01f, 0.8f);
        Assert.Equal(1500, rotor.speed);
        Crash(); Crash();
        float speed = rotor.speed, time = trail.time;
        Assert.True(time > 0);
        Play("wait 1");
        // A second after death the blade's rotor has lost over half its speed and the trail over
        // half its time, both still above zero.
        Assert.InRange(rotor.speed, 1, speed / 2);
        Assert.InRange(trail.time, 0.001f, time / 2);
        // The trail's parent was detached from the blade, so it can fade on its own.
        Assert.Null(trail.transform.parent.parent);
        Play("wait 4.5");
        // Unity's == null is true for destroyed objects, so both trails are gone after 5.5 s.
        Assert.True(trail == null && carTrail == null);
    }

    [Fact]
    public void Fps_ShowsTheResolutionAndFrameRate_FrozenWhilePaused()
    {
        LaunchToMenu();
        // The game runs at 720x1280, and the frame rate reads 59 or 60.
        Assert.Matches(@"720x1280\W*FPS: (59|60)\n", Screen);
        Play("click Play", "wait 1", "click Pause");
        UnityEngine.Screen.SetResolution(1080, 1920, true);
        Play("wait 0.5");
        // While paused the line keeps the old resolution even though it has changed.
        Assert.Matches(@"720x1280\W*FPS", Screen);
        Play("click Resume", "wait 0.5");
        Assert.Matches(@"1080x1920\W*FPS: (59|60)\n", Screen);
    }

    [Fact]
    public void Bomb_KillsTheCarThatEntersIt_NotTheBlade()
    {
        LaunchToMenu();
        Play("click Play", "wait 0.5");
        S_EnemyScriptCar car = Cars()[0];
        Engine.BeginScene();
        // Two identical bombs: one is placed on the car and one on the blade.
        GameObject bomb = new GameObject("Bomb"), dud = new GameObject("Bomb");
        foreach (GameObject b in new[] { bomb, dud })
        {
            b.AddComponent<SphereCollider>().isTrigger = true;
            b.AddComponent<S_Bomb>();
        }
        bomb.transform.position = car.transform.position;
        dud.transform.position = Blade.transform.position;
        Engine.EndScene();
        Play("wait 0.1");
        Assert.False(car.Alive);
        Assert.False(bomb.activeSelf);
        Assert.True(dud.activeSelf);
        // The bomb on the blade stays active and the blade keeps full HP.
        Assert.Contains("HP 1.00, alive", Screen);
    }

    [Fact]
    public void Chain_BreakDropsItsHinge()
    {
        Launch();
        Engine.BeginScene();
        GameObject link = new GameObject("Link");
        link.AddComponent<Rigidbody>();
        link.AddComponent<HingeJoint>();
        S_Chain chain = new GameObject("Chain").AddComponent<S_Chain>();
        chain.breakableChain = link;
        Engine.EndScene();
        Play("wait 0.1");
        Assert.True(link.GetComponent<HingeJoint>() != null);
        // Unity destroys components at the end of a frame, so the missing joint is checked only
        // after a wait.
        chain.Break();
        Play("wait 0.1");
        Assert.True(link.GetComponent<HingeJoint>() == null);
    }

    [Fact]
    public void BatSpawn_SendsFourToSixMovingBats()
    {
        Launch();
        Engine.BeginScene();
        GameObject bat = new GameObject("Bat");
        bat.AddComponent<Animator>();
        Engine.MakePrefab(bat);
        S_BatSpawn spawn = new GameObject("Bat spawn").AddComponent<S_BatSpawn>();
        spawn.bat = bat;
        Engine.EndScene();
        List<int> counts = new List<int>();
        // Ten calls, each of which must add 4 to 6 new bats.
        for (int i = 0; i < 10; i++)
        {
            int before = Engine.Roots.Count(g => g.name == "Bat(Clone)");
            spawn.SpawnBats();
            counts.Add(Engine.Roots.Count(g => g.name == "Bat(Clone)") - before);
        }
        Assert.All(counts, n => Assert.InRange(n, 4, 6));
        Assert.All(Engine.Roots.Where(g => g.name == "Bat(Clone)").Select(g => g.GetComponent<Animator>()), a =>
        {
            // Each bat's animator receives only the Move trigger and gets a speed between 4 and 6.
            Assert.Equal(new[] { "Move" }, a.triggers);
            Assert.InRange(a.speed, 4, 6);
        });
    }

    [Fact]
    public void ItemStats_TotalValueIsTheSumOfTheStats()
    {
        Launch();
        Engine.BeginScene();
        S_ItemStats part = new GameObject("Part").AddComponent<S_ItemStats>();
        part.stats = new BladeStats { hitPoints = 0.5f, rechargeRate = 0.25f, steering = 0.125f, topSpeed = 1 };
        Engine.EndScene();
        // 0.5 + 0.25 + 0.125 + 1 = 1.875, and every term is exact in binary, so exact equality
        // holds.
        Assert.Equal(1.875f, part.totalValue);
        // The first bottom part's stats total 1.3, checked to 4 decimal places.
        Assert.Equal(1.3f, S_PrefabManager.instance.GetPart(PartType.Bottom, 0).GetComponent<S_ItemStats>().totalValue, 4);
    }
}
