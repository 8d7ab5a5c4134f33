/*
 * Everything is created between Engine.BeginScene and Engine.EndScene. Build clears the shared
 * Canvases list first, and each Canvas helper call appends to it. Build then adds the managers and
 * fills the prefab catalogue through BuildPrefabs, which has to come before BuildGarage because
 * the garage blade is built from that catalogue. Next it wires every canvas's buttons to
 * S_GUIManager and S_GameHandler methods. The garage, lootbox and fade canvases come last. Small
 * helpers make each object, component, label and fader, and Set writes private serialized fields
 * by reflection where no public field exists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

// Builds the game's scene as Unity would load it: the managers, the camera, the canvases, the garage and
// lootbox rooms, and the prefabs (blade, cars, terrain, effects, part catalogue). Art and sound are blank.
public static class Scene
{
    /// <summary>
    /// Car prefabs get this layer index, and Blade turns it into the mask 1 &lt;&lt; 8 = 256 for
    /// enemiesMask, so both follow this one value.
    /// </summary>
    public const int EnemyLayer = 8;
    /// <summary>
    /// Holds every object made through Canvas, in creation order: Overlay is first and Fade is
    /// last. Build clears it, so a rebuilt scene doesn't keep the previous scene's canvases.
    /// </summary>
    public static readonly List<GameObject> Canvases = new List<GameObject>();

    /// <summary>
    /// Arena mode adds a floor and six spawn points, and a given season forces DataManager's season
    /// override; the rest of the scene is the same in every mode.
    /// </summary>
    public static void Build(bool arena, Season? season)
    {
        // Sets invariant formatting for this thread, so number and text conversions don't depend
        // on the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Canvases.Clear();
        Engine.BeginScene();

        DataManager data = New("DataManager").AddComponent<DataManager>();
        // Only a given season touches overrideSeason and debugSeason; with no --season both keep
        // their defaults.
        if (season != null)
        {
            data.overrideSeason = true;
            data.debugSeason = season.Value;
        }
        S_PrefabManager prefabs = New("PrefabManager").AddComponent<S_PrefabManager>();
        S_GameHandler game = New("GameHandler").AddComponent<S_GameHandler>();
        S_GUIManager gui = New("GUIManager").AddComponent<S_GUIManager>();
        New("CrossPromotion").AddComponent<TS_CPSManager>();
        // Must run before BuildGarage and before any blade is made, because Blade builds its part
        // roots from prefabs.bottoms, blades and tops.
        BuildPrefabs(prefabs);
        game.possibleMaterialColors = new[] { new Material("Red"), new Material("Green"), new Material("Blue") };
        game.IsArena = arena;
        if (arena)
        {
            // Makes a 200 by 200 floor whose top face sits at height 0, because Ground centres a
            // box 1 unit thick at y = -0.5.
            Ground("Arena floor", null, 200);
            game.spawnPoints = new Transform[6];
            for (int i = 0; i < 6; i++)
            {
                game.spawnPoints[i] = New("Spawn point " + i).transform;
                // Rotating forward (0, 0, 1) by 60·i degrees about Y and scaling by 20 puts the
                // six points on a circle of radius 20. For example, i = 1 gives about (17.3, 0,
                // 10).
                game.spawnPoints[i].position = Quaternion.Euler(0, 60 * i, 0) * Vector3.forward * 20;
            }
        }

        GameObject cameraObject = New("Main Camera");
        Camera camera = Camera(cameraObject, 8);
        // The assignment to an S_CameraController variable means S_CameraMultiplayer derives from
        // it, so the settings below apply in both modes.
        S_CameraController follow = arena ? cameraObject.AddComponent<S_CameraMultiplayer>() : cameraObject.AddComponent<S_CameraController>();
        // Lifts the camera 30 units above its target; with the 90° X rotation set by Camera, it
        // looks straight down.
        follow.offset = new Vector3(0, 30, 0);
        follow.minZoom = 8;
        follow.maxZoom = 14;
        // Both season particle systems are children of the camera and start inactive.
        follow.winterSeasonSystem = Particles("Snowfall", cameraObject, false);
        follow.halloweenSeasonSystem = Particles("Falling leaves", cameraObject, false);
        gui.mainCamera = camera;
        gui.mixer = new AudioMixer();
        gui.audioEffects = New("Audio effects");
        // Makes four child groups holding 3, 1, 4 and 7 AudioSource objects, in that order. A
        // fifth child holds the logo sound, for 16 sources in all.
        foreach (int count in new[] { 3, 1, 4, 7 })
        {
            GameObject group = New("Sounds", gui.audioEffects);
            for (int i = 0; i < count; i++)
                New("Sound " + i, group).AddComponent<AudioSource>();
        }
        New("Logo sound", gui.audioEffects).AddComponent<AudioSource>();

        // Overlay is the only canvas created active; every other Canvas call defaults to inactive.
        GameObject overlay = Canvas("Overlay", true);
        data.fpsCounter = New("FPS", overlay).AddComponent<S_FPS>();
        data.fpsCounter.text = data.fpsCounter.gameObject.AddComponent<Text>();

        gui.welcomeCanvas = Canvas("Welcome");
        // The splash fader starts shown and the logo fader hidden. Fader sets each object's active
        // flag before it adds the S_GUIFadeInOut.
        Label("Splash", Fader(New("Splash", gui.welcomeCanvas), true).gameObject, "Ralvino Games");
        Label("Logo", Fader(New("Logo", gui.welcomeCanvas), false).gameObject, "BLADE BOUNCER");

        GameObject policy = Canvas("Policy");
        gui.policyScreen = policy.AddComponent<S_PolicyScreen>();
        Label("Policy", policy, "Accept our privacy policy and terms of service to play. Personalised ads need your consent to data collection.");
        // holder gets the fader that Canvas already added to this same policy object.
        Set(gui.policyScreen, "holder", policy.GetComponent<S_GUIFadeInOut>());
        // The array order is policy acceptance first, then data collection.
        Set(gui.policyScreen, "checkboxes", new[] { Checkbox("I accept the policy", policy), Checkbox("Collect data", policy) });
        Button("Privacy policy", policy, gui.policyScreen.ShowPolicy);
        Button("Terms of service", policy, gui.policyScreen.ShowTerms);
        Set(gui.policyScreen, "playButton", Button("Play", policy, gui.policyScreen.Accept));

        gui.mainMenuCanvas = Canvas("Main menu");
        gui.winterSeasonLogo = Label("Winter logo", gui.mainMenuCanvas, "BLADE BOUNCER: WINTER SEASON", false).gameObject;
        gui.halloweenSeasonLogo = Label("Halloween logo", gui.mainMenuCanvas, "BLADE BOUNCER: HALLOWEEN", false).gameObject;
        Button("Play", gui.mainMenuCanvas, gui.StartGame);
        Button("Garage", gui.mainMenuCanvas, gui.OpenGarage);
        Button("Settings", gui.mainMenuCanvas, gui.DisplaySettings);
        Button("Leaderboards", gui.mainMenuCanvas, gui.ShowLeaderboards);
        Button("Achievements", gui.mainMenuCanvas, gui.ShowAchievements);
        Button("Delete saved games", gui.mainMenuCanvas, gui.DeleteSavedGames);

        gui.ingameCanvas = Canvas("Ingame");
        game.scoreText = Label("Score", gui.ingameCanvas, "Score: 0");
        // The avatar image and the fire label start out visible and hidden respectively, and both
        // sit directly on the in-game canvas.
        gui.ingameAvatar = New("Avatar", gui.ingameCanvas).AddComponent<Image>();
        gui.ingameAvatarFire = Label("Avatar fire", gui.ingameCanvas, "Spirit power!", false).gameObject;
        gui.ingameHpBar = Bar("HP", gui.ingameCanvas);
        gui.ingameEpBar = Bar("EP", gui.ingameCanvas);
        gui.tutorial = Label("Tutorial", gui.ingameCanvas, "Steer to start: touch the ground, or hold a side of the screen with old controls", false).gameObject;
        gui.tutorial2 = Label("Tutorial 2", gui.ingameCanvas, "Double tap to dash", false).gameObject;
        // The tutorial labels were created inactive, so Fader only adds their faders here.
        Fader(gui.tutorial, false);
        Fader(gui.tutorial2, false);
        gui.driveText = Label("Drive", gui.ingameCanvas, "DRIVE!", false).gameObject;
        Button("Pause", gui.ingameCanvas, game.PauseGame);
        // A click calls DashStart at once and starts the DashEnd coroutine on the game handler,
        // which ends the dash on the following frame.
        Button("Dash", gui.ingameCanvas, delegate { game.DashStart(); game.StartCoroutine(DashEnd(game)); });
        GameObject dashIcon = New("Dash icon", gui.ingameCanvas);
        Fader(dashIcon, true);
        gui.dashAnimator = dashIcon.AddComponent<Animator>();
        gui.dashCooldownImage = New("Dash cooldown", dashIcon).AddComponent<Image>();
        gui.enemyHPBars = new S_EnemyHPBar[5];
        // Each of the five enemy bars starts hidden, and its component is added after its Mask
        // (100 by 10) and empty Name children exist.
        for (int i = 0; i < 5; i++)
        {
            GameObject bar = New("Enemy " + i, gui.ingameCanvas);
            Fader(bar, false);
            New("Mask", bar).GetComponent<RectTransform>().sizeDelta = new Vector2(100, 10);
            Label("Name", bar, "");
            gui.enemyHPBars[i] = bar.AddComponent<S_EnemyHPBar>();
        }

        gui.pauseCanvas = Canvas("Pause");
        // Resume calls PauseGame, the same handler as the in-game Pause button.
        Button("Resume", gui.pauseCanvas, game.PauseGame);
        Button("Main menu", gui.pauseCanvas, gui.ReturnToMainMenu);

        gui.endScreenCanvas = Canvas("End screen");
        gui.endScreenText1 = Label("Survived", gui.endScreenCanvas, "");
        gui.endScreenText2 = Label("High score", gui.endScreenCanvas, "");
        GameObject xp = New("XP counter", gui.endScreenCanvas);
        game.xpBar = xp.AddComponent<S_XPBar>();
        // The XP bar component and its three texts are all children of the XP counter, and the
        // counter is assigned to the game handler rather than the GUI manager.
        game.xpBar.bar = Bar("XP", xp);
        game.xpBar.levelText = Label("Level", xp, "");
        game.xpBar.xpText = Label("XP gained", xp, "");
        game.xpBar.lootboxesText = Label("Lootboxes earned", xp, "");
        Button("Play again", gui.endScreenCanvas, game.EndGame);
        Button("Open lootbox", gui.endScreenCanvas, gui.OpenLootbox);
        Button("Garage", gui.endScreenCanvas, gui.OpenGarage);
        Button("Settings", gui.endScreenCanvas, gui.DisplaySettings);
        // The video-ad button starts hidden behind its own fader.
        gui.endVideoAd = Fader(Button("Watch video", gui.endScreenCanvas, gui.WatchVideoAd).gameObject, false);

        gui.settingsCanvas = Canvas("Settings");
        Label("Title", gui.settingsCanvas, "SETTINGS");
        Button("Music", gui.settingsCanvas, gui.ToggleMusic);
        Button("Sound", gui.settingsCanvas, gui.ToggleSound);
        Button("Effects", gui.settingsCanvas, gui.ToggleEffects);
        Button("Use old controls", gui.settingsCanvas, gui.ToggleLegacyControls);
        Button("Privacy settings", gui.settingsCanvas, gui.ShowPrivacySettings);
        Button("Restart progress", gui.settingsCanvas, gui.RestartProgressButton);
        Button("Back", gui.settingsCanvas, gui.HideDisplaySettings);

        gui.restartCanvas = Canvas("Restart");
        Label("Question", gui.restartCanvas, "Restart all progress?");
        Button("Restart", gui.restartCanvas, gui.RestartProgress);
        Button("Cancel", gui.restartCanvas, gui.ReturnToSettings);

        gui.rateCanvas = Canvas("Rate us");
        Label("Question", gui.rateCanvas, "Enjoying Blade Bouncer? Rate us!");
        Button("Rate", gui.rateCanvas, gui.RateGame);
        Button("Later", gui.rateCanvas, gui.RateLater);
        Button("Never", gui.rateCanvas, gui.RateNever);

        gui.silentStartCanvas = Canvas("Silent start");
        Button("Start muted", gui.silentStartCanvas, gui.StartMuted);
        Button("Start with sound", gui.silentStartCanvas, gui.StartWithSound);

        gui.gpgAlertCanvas = Canvas("Sign-in alert");
        GameObject alert = New("Alert", gui.gpgAlertCanvas);
        Label("Title", alert, "Google Play Games");
        Label("Message", alert, "");
        Button("OK", gui.gpgAlertCanvas, gui.GPGAlertOk);

        // Each season info canvas is built by SeasonInfo with its text and the GUI method its Got
        // it button calls.
        gui.winterSeasonInfo = SeasonInfo("Winter info", "Winter season is here: frosty parts in every lootbox!", gui.HideWinterIntro);
        gui.halloweenSeasonInfo = SeasonInfo("Halloween info", "Halloween is here: spooky parts in every lootbox!", gui.HideHalloweenIntro);

        BuildGarage(gui, prefabs);
        BuildLootbox(gui);
        // Created after the garage and lootbox canvases, so it is the last entry in Canvases.
        gui.fadeCanvas = Canvas("Fade");
        // Closes the scene that BeginScene opened at the top of Build.
        Engine.EndScene();
    }

    /// <summary>
    /// Builds an inactive garage room holding an orthographic camera of size 3, five camera
    /// positions, and an animated stand with a garaged blade, plus the garage canvas and the slot
    /// template.
    /// </summary>
    static void BuildGarage(S_GUIManager gui, S_PrefabManager prefabs)
    {
        gui.garage = New("Garage room", null, false);
        gui.garageCamera = New("Garage camera", gui.garage).transform;
        Camera(gui.garageCamera.gameObject, 3);
        gui.garageCameraReferences = new Transform[5];
        for (int i = 0; i < 5; i++)
        {
            gui.garageCameraReferences[i] = New("Camera position " + i, gui.garage).transform;
            // Position i sits 5 units back at height 3 + i and pitches 30 + 10·i degrees; index 4
            // is at (0, 7, -5) and pitched 70°.
            gui.garageCameraReferences[i].position = new Vector3(0, 3 + i, -5);
            gui.garageCameraReferences[i].rotation = Quaternion.Euler(30 + 10 * i, 0, 0);
        }
        GameObject stand = New("Blade stand", gui.garage);
        gui.garagedBladeANC = stand.AddComponent<Animator>();
        gui.garagedBlade = Blade("Garaged blade", stand, prefabs, true);

        GameObject canvas = Canvas("Garage");
        gui.garageCanvas = canvas.GetComponent<S_GUIFadeInOut>();
        // The order matches PartType (Bottom, Blade, Top, Animal), so button index i is the
        // PartType value passed to CameraPositionFocus.
        string[] parts = { "Bottom", "Blade", "Top", "Animal" };
        gui.garageBUttons = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            // Copies i for the delegate. Capturing the loop variable itself would give every
            // button the value 4 once the loop ends.
            int pos = i;
            gui.garageBUttons[i] = Button(parts[i], canvas, delegate { gui.CameraPositionFocus(pos); }).gameObject;
            // Each button's selected marker is a child label that starts hidden.
            Label("Selected", gui.garageBUttons[i], "selected", false);
        }
        gui.previousGarageButton = Fader(Button("Previous", canvas, gui.PreviousGarageItem).gameObject, false);
        gui.nextGarageButton = Fader(Button("Next", canvas, gui.NextGarageItem).gameObject, false);
        gui.garageItemsList = Fader(New("Items", canvas), false);
        // The Holder child of the item list is sized 400 by 100.
        New("Holder", gui.garageItemsList.gameObject).GetComponent<RectTransform>().sizeDelta = new Vector2(400, 100);
        gui.itemName = Label("Name", Fader(New("Item name", canvas), false).gameObject, "");
        gui.itemDescription = Label("Description", Fader(New("Item description", canvas), false).gameObject, "");
        gui.bars = new[] { Bar("Durability", canvas), Bar("Recharge", canvas), Bar("Top speed", canvas), Bar("Steering", canvas) };
        Button("Close", canvas, gui.CloseGarage);
        // Slot colours: green is selected, white is available, black is locked.
        gui.garageItemSelectedItemColor = Color.green;
        gui.garageItemAvailableItemColor = Color.white;
        gui.garageItemLockedItemColor = Color.black;

        // Prefab gives the slot no parent, so it stays outside every canvas. Its winter and
        // halloween marks start active.
        gui.garageItemSlotImage = Prefab("Slot");
        gui.garageItemSlotImage.AddComponent<Image>();
        gui.garageItemSlotImage.AddComponent<Button>();
        Label("Winter mark", gui.garageItemSlotImage, "winter");
        Label("Halloween mark", gui.garageItemSlotImage, "halloween");
    }

    /// <summary>
    /// Builds the inactive lootbox room, with its animator, camera, reward holder, one box per
    /// kind, quad renderers, trail materials, and the lootbox canvas with its hidden groups.
    /// </summary>
    static void BuildLootbox(S_GUIManager gui)
    {
        gui.lootboxHolder = New("Lootbox room", null, false);
        Animator animator = gui.lootboxHolder.AddComponent<Animator>();
        Camera(New("Lootbox camera", gui.lootboxHolder), 3);
        // Starts inactive. The Triggered handler below sets it active only for the trigger "Open",
        // so any other trigger name hides it.
        gui.lootboxRewardHolder = New("Reward", gui.lootboxHolder, false).transform;
        // the box's animation shows the reward when it opens and hides it when it closes
        animator.Triggered += trigger => gui.lootboxRewardHolder.gameObject.SetActive(trigger == "Open");
        // Each box array holds a single object that starts inactive.
        gui.lootboxRegularObjects = new[] { New("Regular box", gui.lootboxHolder, false) };
        gui.lootboxXMassObjects = new[] { New("Winter box", gui.lootboxHolder, false) };
        gui.lootboxHalloweenObjects = new[] { New("Halloween box", gui.lootboxHolder, false) };
        // Both material arrays run regular, winter, halloween, the same order as the three box
        // arrays above.
        gui.lootboxAreaQuadMaterials = new[] { new Material("Regular area"), new Material("Winter area"), new Material("Halloween area") };
        gui.lootboxVerticalQuadMaterials = new[] { new Material("Regular light"), new Material("Winter light"), new Material("Halloween light") };
        gui.lootboxAreaQuadMR = New("Area", gui.lootboxHolder).AddComponent<MeshRenderer>();
        gui.lootboxVerticalQuadMR = New("Light", gui.lootboxHolder).AddComponent<MeshRenderer>();
        // Four trail materials: new part, duplicate, winter and halloween. All of them are for the
        // single TrailRenderer made below.
        gui.newPartTrailColor = new Material("New part");
        gui.duplicatePartTrailColor = new Material("Duplicate part");
        gui.xmassTrailColor = new Material("Winter part");
        gui.halloweenTrailColor = new Material("Halloween part");
        gui.lootboxTrailColorRenderer = New("Trail", gui.lootboxHolder).AddComponent<TrailRenderer>();

        GameObject canvas = Canvas("Lootbox");
        gui.lootboxCanvas = canvas.GetComponent<S_GUIFadeInOut>();
        // The remaining-count, reward and button groups are each a hidden fader under the lootbox
        // canvas.
        gui.lootboxTop1 = Fader(New("Remaining", canvas), false);
        gui.lootboxesRemaining = Label("Remaining", gui.lootboxTop1.gameObject, "");
        gui.lootboxTop2 = Fader(New("Reward", canvas), false);
        gui.lootboxUnlockedText = Label("Unlocked", gui.lootboxTop2.gameObject, "NEW PART UNLOCKED!").gameObject;
        gui.lootboxDuplicatesText = Label("Duplicate", gui.lootboxTop2.gameObject, "DUPLICATE PART").gameObject;
        gui.lootboxRewardName = Label("Name", gui.lootboxTop2.gameObject, "");
        gui.lootboxDescription = Label("Description", gui.lootboxTop2.gameObject, "");
        gui.lootboxBottom = Fader(New("Buttons", canvas), false);
        gui.lootboxButtonOpen = Button("Open", gui.lootboxBottom.gameObject, gui.OpenLootbox);
        // The Open button starts hidden, while Open another and Done start active inside the
        // hidden Buttons group. Both open buttons call OpenLootbox.
        gui.lootboxButtonOpen.gameObject.SetActive(false);
        gui.lootboxBottomOpenAnother = Button("Open another", gui.lootboxBottom.gameObject, gui.OpenLootbox).gameObject;
        gui.lootboxBottomDone = Button("Done", gui.lootboxBottom.gameObject, gui.CloseLootbox).gameObject;
        gui.lootboxWatchVideoAd = Fader(Button("Watch video", canvas, gui.WatchVideoAd).gameObject, false);
    }

    /// <summary>
    /// Fills the part catalogue, the animal materials and sprites, the bot names, the player
    /// prefab, two cars, three terrain segments and the effect prefabs on the prefab manager.
    /// </summary>
    static void BuildPrefabs(S_PrefabManager prefabs)
    {
        // Part takes hitPoints, rechargeRate, steering and topSpeed in that order. For example,
        // Heavy bottom gets hitPoints 0.6, rechargeRate 0.2, steering 0.2 and topSpeed 0.3.
        prefabs.bottoms = new[] {
            Part("Basic bottom", "A plain bottom.", 0.4f, 0.3f, 0.3f, 0.3f),
            Part("Heavy bottom", "Takes more hits, turns slower.", 0.6f, 0.2f, 0.2f, 0.3f),
            Part("Racing bottom", "Light and fast.", 0.3f, 0.3f, 0.3f, 0.5f),
            Part("Pumpkin bottom", "A Halloween special.", 0.5f, 0.3f, 0.3f, 0.4f, Season.Halloween) };
        prefabs.blades = new[] {
            Part("Basic blade", "A plain blade.", 0.3f, 0.3f, 0.3f, 0.4f),
            Part("Saw blade", "Sharper teeth, sharper turns.", 0.4f, 0.3f, 0.4f, 0.4f),
            Part("Frost blade", "A winter special.", 0.4f, 0.4f, 0.4f, 0.4f, Season.WinterSeason),
            Part("Razor blade", "Cuts through the wind.", 0.3f, 0.4f, 0.5f, 0.4f) };
        prefabs.tops = new[] {
            Part("Basic top", "A plain top.", 0.3f, 0.4f, 0.4f, 0.3f),
            Part("Spiked top", "Spikes keep the blade in one piece.", 0.5f, 0.3f, 0.3f, 0.3f),
            Part("Crown top", "Recharges the spirit faster.", 0.3f, 0.5f, 0.3f, 0.4f) };
        // Each animal keeps its {0}/{1} numbers as strings in shortItemDescription and
        // shortItemDescription2, each with a by-recharge flag. Eagle gets "5" for both, and both
        // flags are true.
        prefabs.animals = new[] {
            Animal("Fox", "Gains {0}% top speed every second, up to double speed.", "1", true),
            Animal("Bear", "Every car crashed nearby adds {0}% max HP, up to 15 cars; then it heals.", "3", true),
            Animal("Snake", "Spits venom at a car nearby every {0} seconds.", "10", false),
            Animal("Turtle", "Every {0} seconds a shield builds up that bursts on the next hit.", "15", false),
            Animal("Eagle", "Two full turns heal {0}% HP and speed you up for {1} seconds.", "5", true, "5", true),
            Animal("Wolf", "Gains a hunger stack every {0} seconds, up to 3; a stack takes a heavy hit for you.", "20", false),
            Animal("Dragon", "Regenerates {0}% HP every second; below half HP the dash recharges twice as fast.", "1", true),
            Animal("Boar", "A hit makes the dash ready {0} seconds sooner; dashing into a car then heals {1}% HP.", "2.5", false, "20", true),
            Animal("Bull", "Every dash adds {0}% max HP and speed, up to 50%.", "3", true),
            Animal("Deer", "The dash blasts every car within 15 m, healing {0}% HP for each.", "3", true),
            Animal("Horse", "Pulses every 6 seconds, crashing cars within 4 m and healing {0}% HP each; after a dash every {1} seconds.", "3", true, "1", false) };
        // Sized 11 to match the animals above, and the loop reads prefabs.animals by the same
        // index. A twelfth animal would get no material or sprite, and a tenth-only list would
        // throw IndexOutOfRangeException.
        prefabs.animalMats = new Material[11];
        prefabs.animalSprites = new Sprite[11];
        for (int i = 0; i < 11; i++)
        {
            prefabs.animalMats[i] = new Material(prefabs.animals[i].name);
            prefabs.animalSprites[i] = new Sprite(prefabs.animals[i].name);
        }
        // Eight names, so GetRandomNNames can return at most 8 distinct names.
        prefabs.botNames = new[] { "Razor", "Spinner", "Buzz", "Vortex", "Ripper", "Twister", "Edge", "Cyclone" };
        // playerPrefab is the Blade child, not the Blade holder prefab it is parented under.
        prefabs.playerPrefab = Blade("Blade", Prefab("Blade holder"), prefabs, false).gameObject;

        prefabs.enemies = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            // Both cars are tagged Enemy and put on EnemyLayer, which is what the blade's
            // enemiesMask selects.
            GameObject car = prefabs.enemies[i] = Prefab("Car " + i);
            car.tag = "Enemy";
            car.layer = EnemyLayer;
            // Each car gets both Body's sphere collider of radius 1 and the box collider of 1.5 ×
            // 1 × 2.5 below.
            Body(car, 1, 1);
            car.GetComponent<Rigidbody>().angularDrag = 5;
            car.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1, 2.5f);
            S_EnemyScriptCar driver = car.AddComponent<S_EnemyScriptCar>();
            // Car 0 gets maxSpeed 35 and car 1 gets 40.
            driver.maxSpeed = 35 + 5 * i;
            New("Trail", car).AddComponent<TrailRenderer>().time = 1;
            GameObject mesh = New("Mesh", car);
            // Four material slots, all null.
            mesh.AddComponent<MeshRenderer>().materials = new Material[4];
            mesh.AddComponent<S_ConstantRotate>();
        }

        prefabs.TerrainSegments = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject segment = prefabs.TerrainSegments[i] = Prefab("Segment " + i);
            S_Terrain terrain = segment.AddComponent<S_Terrain>();
            Ground("Ground", segment, 100);
            GameObject grass = New("Grass", segment);
            // Grass sits at z = 30 − 5i and the grave at z = 20 + 5i. In segment 0 they are at z
            // 30 and 20; in segment 2, both are at z 20.
            grass.transform.localPosition = new Vector3(-20, 0.5f, 30 - 5 * i);
            // The grass collider is a trigger, so objects pass through it and set off trigger
            // events instead of colliding.
            grass.AddComponent<SphereCollider>().isTrigger = true;
            New("Standing", grass);
            New("Roots", grass);
            // Standing and Roots start active and Cut starts hidden.
            New("Cut", grass, false);
            GameObject grave = New("Grave", segment);
            grave.transform.localPosition = new Vector3(30, 1, 20 + 5 * i);
            grave.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
            S_GraveHit hit = grave.AddComponent<S_GraveHit>();
            hit.hitForce = 300;
            hit.gravePart = New("Stone", grave);
            // The grave stone's rigidbody is kinematic, so physics doesn't move it.
            hit.gravePart.AddComponent<Rigidbody>().isKinematic = true;
            // Each segment lists exactly one grass and one grave.
            terrain.grass = new[] { grass.AddComponent<S_Grass>() };
            terrain.graves = new[] { hit };
        }

        GameObject deer = Prefab("Deer explosion");
        // The deer explosion's S_VFX effect is the particle system on that same prefab object.
        deer.AddComponent<S_VFX>().effect = deer.AddComponent<ParticleSystem>();
        prefabs.deerExplosionVFX = deer;
        prefabs.explosionEffect = Prefab("Explosion");
        // The explosion prefab is tagged SFX.
        prefabs.explosionEffect.tag = "SFX";
        prefabs.explosionEffect.AddComponent<ParticleSystem>();
        prefabs.snakeReadyPrefab = Prefab("Snake ready");
        prefabs.snakeReadyPrefab.AddComponent<ParticleSystem>();
        prefabs.snakeProjectile = Prefab("Venom");
        prefabs.snakeProjectile.AddComponent<S_Projectile>();
        prefabs.turtleShieldPrefab = Prefab("Turtle shield");
        S_TurtleShield shield = prefabs.turtleShieldPrefab.AddComponent<S_TurtleShield>();
        // The shield child starts hidden, and the burst particle system is on the prefab root.
        shield.shield = New("Shield", prefabs.turtleShieldPrefab, false);
        shield.burst = prefabs.turtleShieldPrefab.AddComponent<ParticleSystem>();
    }

    // The blade: the player's prefab, the bots' and the one in the garage
    static S_PlayerController Blade(string name, GameObject parent, S_PrefabManager prefabs, bool garaged)
    {
        // Tagged Player, with Body's Y-locked, gravity-free rigidbody and a sphere collider of
        // radius 1.
        GameObject blade = New(name, parent);
        blade.tag = "Player";
        Body(blade, 1, 1);
        S_PlayerController controller = blade.AddComponent<S_PlayerController>();
        controller.garaged = garaged;
        // mainPlayer is private, so Set writes it; every blade made here starts with it false.
        Set(controller, "mainPlayer", false);
        controller.velocityTreshold = 1;
        controller.velocityTimeTreshold = 1;
        controller.enemiesMask = 1 << EnemyLayer;
        GameObject mesh = New("Mesh", blade);
        mesh.AddComponent<S_ConstantRotate>();
        // Each root gets one empty child per catalogue part, named the same and in the same order,
        // so child index equals part index; in Blades, child 2 is Frost blade.
        controller.bottomsRoot = PartsRoot("Bottoms", mesh, prefabs.bottoms);
        controller.bladesRoot = PartsRoot("Blades", mesh, prefabs.blades);
        controller.topsRoot = PartsRoot("Tops", mesh, prefabs.tops);
        foreach (Transform top in controller.topsRoot)
            top.gameObject.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material("Top"), new Material("Animal") };
        controller.dashParticles = new[] { Particles("Dash left", blade, true), Particles("Dash right", blade, true) };
        controller.foxEffectsHolder = SpiritEffects("Fox", blade);
        controller.bearEffectsHolder = SpiritEffects("Bear", blade);
        controller.eagleEffectsHolder = SpiritEffects("Eagle", blade);
        controller.wolfEffectsHolder = SpiritEffects("Wolf", blade);
        controller.dragonEffectsHolder = SpiritEffects("Dragon", blade);
        // Index 2 is the Aura child because SpiritEffects creates Trail, Particles, Aura and Burst
        // in that order; reordering those children would move the dragon tail.
        controller.dragonEffectsHolder.GetChild(2).gameObject.AddComponent<S_DragonTail>();
        controller.boarEffectsHolder = SpiritEffects("Boar", blade);
        controller.boarGhostAddition = Particles("Boar ghost", blade, false);
        controller.boarReadyEffect = Particles("Boar ready", blade, true);
        controller.bullEffectsHolder = SpiritEffects("Bull", blade);
        controller.deerEffectsHolder = SpiritEffects("Deer", blade);
        controller.deerReadyEffect = Particles("Deer ready", blade, true);
        // The horse's ParticleSystem sits on the effects holder itself, which starts inactive.
        controller.horseEffect = SpiritEffects("Horse", blade).gameObject.AddComponent<ParticleSystem>();
        return controller;
    }

    // An animal spirit's effects: 0 trail, 1 particles, 2 aura with three stacks, 3 burst
    static Transform SpiritEffects(string name, GameObject blade)
    {
        // The holder starts inactive, while its Trail, Particles and Burst children are active
        // under it.
        GameObject holder = New(name + " effects", blade, false);
        New("Trail", holder).AddComponent<TrailRenderer>();
        Particles("Particles", holder, true);
        GameObject aura = New("Aura", holder);
        for (int i = 0; i < 3; i++)
            New("Stack " + i, aura, false);
        Particles("Burst", holder, true);
        return holder.transform;
    }

    /// <summary>
    /// Copies only the part names; the catalogue prefabs' components are not copied.
    /// </summary>
    static Transform PartsRoot(string name, GameObject mesh, GameObject[] parts)
    {
        GameObject root = New(name, mesh);
        foreach (GameObject part in parts)
            New(part.name, root);
        return root.transform;
    }

    /// <summary>
    /// Season.None is the default, and it marks a part that GetRandomPart offers in any season.
    /// </summary>
    static GameObject Part(string name, string description, float hitPoints, float rechargeRate, float steering, float topSpeed, Season season = Season.None)
    {
        GameObject part = Prefab(name);
        S_ItemStats stats = part.AddComponent<S_ItemStats>();
        stats.itemName = name;
        stats.itemDescription = description;
        // Plain parts get empty short descriptions; Animal overwrites them afterwards.
        stats.shortItemDescription = stats.shortItemDescription2 = "";
        stats.stats = new BladeStats { hitPoints = hitPoints, rechargeRate = rechargeRate, steering = steering, topSpeed = topSpeed };
        stats.availableInSeason = season;
        return part;
    }

    static GameObject Animal(string name, string description, string value, bool byRecharge, string value2 = "", bool value2ByRecharge = false)
    {
        // Every animal gets all four stats at 0.1.
        GameObject animal = Part(name, description, 0.1f, 0.1f, 0.1f, 0.1f);
        S_ItemStats stats = animal.GetComponent<S_ItemStats>();
        stats.shortItemDescription = value;
        stats.valueIncreasedByRecharge = byRecharge;
        stats.shortItemDescription2 = value2;
        stats.value2IncreasedByRecharge = value2ByRecharge;
        return animal;
    }

    /// <summary>
    /// No gravity and a frozen Y position keep the body moving only on the horizontal plane.
    /// </summary>
    static void Body(GameObject gameObject, float radius, float drag)
    {
        Rigidbody body = gameObject.AddComponent<Rigidbody>();
        body.drag = drag;
        body.useGravity = false;
        body.constraints = RigidbodyConstraints.FreezePositionY;
        gameObject.AddComponent<SphereCollider>().radius = radius;
    }

    static void Ground(string name, GameObject parent, float size)
    {
        GameObject ground = New(name, parent);
        ground.tag = "Ground";
        // A box 1 unit tall centred at y = -0.5 puts the top of the ground at local height 0.
        ground.transform.localPosition = new Vector3(0, -0.5f, 0);
        ground.AddComponent<BoxCollider>().size = new Vector3(size, 1, size);
    }

    static Camera Camera(GameObject gameObject, float size)
    {
        // Every camera made here gets the MainCamera tag and is pointed straight down.
        gameObject.tag = "MainCamera";
        gameObject.transform.rotation = Quaternion.Euler(90, 0, 0);
        Camera camera = gameObject.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = size;
        return camera;
    }

    static GameObject Canvas(string name, bool active = false)
    {
        // Canvas adds a fader and registers the object in Canvases.
        GameObject canvas = New(name, null, active);
        canvas.AddComponent<S_GUIFadeInOut>();
        Canvases.Add(canvas);
        return canvas;
    }

    static S_GUIFadeInOut SeasonInfo(string name, string text, UnityAction dismiss)
    {
        GameObject canvas = Canvas(name);
        GameObject panel = New("Panel", canvas, false);
        Fader(panel, false);
        Label("Info", panel, text);
        Button("Got it", panel, dismiss);
        return canvas.GetComponent<S_GUIFadeInOut>();
    }

    static S_Checkbox Checkbox(string name, GameObject parent)
    {
        // The button is created with no action, and the checkbox's own Toggle is attached as its
        // listener.
        Button button = Button(name, parent, null);
        S_Checkbox checkbox = button.gameObject.AddComponent<S_Checkbox>();
        button.onClick.AddListener(checkbox.Toggle);
        Set(checkbox, "offBackgroundColor", Color.white);
        Set(checkbox, "onBackgroundColor", Color.green);
        Set(checkbox, "background", button.GetComponent<Image>());
        Set(checkbox, "switchRT", New("Switch", button.gameObject).GetComponent<RectTransform>());
        Set(checkbox, "yesIcon", New("Yes", button.gameObject).AddComponent<Image>());
        Set(checkbox, "noIcon", New("No", button.gameObject).AddComponent<Image>());
        return checkbox;
    }

    static Button Button(string name, GameObject parent, UnityAction action)
    {
        GameObject gameObject = New(name, parent);
        gameObject.AddComponent<Image>();
        Button button = gameObject.AddComponent<Button>();
        // The child label is named Label and shows the button's name. A null action adds no
        // listener.
        Label("Label", gameObject, name);
        if (action != null)
            button.onClick.AddListener(action);
        return button;
    }

    static Text Label(string name, GameObject parent, string text, bool active = true)
    {
        Text label = New(name, parent, active).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static S_StatBar Bar(string name, GameObject parent)
    {
        GameObject gameObject = New(name, parent);
        S_StatBar bar = gameObject.AddComponent<S_StatBar>();
        bar.fill = gameObject.AddComponent<Image>();
        return bar;
    }

    static ParticleSystem Particles(string name, GameObject parent, bool active)
    {
        return New(name, parent, active).AddComponent<ParticleSystem>();
    }

    static S_GUIFadeInOut Fader(GameObject gameObject, bool active)
    {
        // The active flag is set before the fader is added, so the fader component starts on an
        // object that is already shown or hidden.
        gameObject.SetActive(active);
        return gameObject.AddComponent<S_GUIFadeInOut>();
    }

    static GameObject Prefab(string name)
    {
        GameObject prefab = new GameObject(name);
        // The object is registered with Engine.MakePrefab and has no parent.
        Engine.MakePrefab(prefab);
        return prefab;
    }

    static GameObject New(string name, GameObject parent = null, bool active = true)
    {
        GameObject gameObject = new GameObject(name);
        if (parent != null)
            gameObject.transform.SetParent(parent.transform, false);
        gameObject.SetActive(active);
        return gameObject;
    }

    // Sets a private [SerializeField] as Unity's loader does
    static void Set(object target, string field, object value)
    {
        // GetField looks only at fields declared on the runtime type, so a private field of a base
        // class, or a misspelled name, returns null and SetValue then throws
        // NullReferenceException.
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }

    static IEnumerator DashEnd(S_GameHandler game)
    {
        // Waits one frame before ending the dash.
        yield return null;
        game.DashEnd();
    }
}
