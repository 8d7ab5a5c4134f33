/*
 * Drives the game's whole user interface: the intro sequence, menus, settings, end screen, garage,
 * lootbox room, in-run HUD and the sounds they trigger. One scene instance is kept in a static
 * field so gameplay code can call it directly. Most screens are shown and hidden through
 * S_GUIFadeInOut fades, and timed transitions run as coroutines that cover the change with the
 * fade canvas. Player preferences, unlocks and equipped parts live in DataManager.player and are
 * saved after each change. The garage reads and writes DataManager.player.EquippedItems, indexed
 * by PartType, and re-equips both the showroom blade and the live player from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public class S_GUIManager : MonoBehaviour {

    /// <summary>
    /// Scene singleton set in Awake; other scripts reach the GUI through this field.
    /// </summary>
    public static S_GUIManager instance;

    public Camera mainCamera;
    /// <summary>
    /// Which part type the garage camera is focused on: -1 is the overview, 0 to 3 are PartType
    /// values. Update's camera lerp reads index this + 1 in the cached pose arrays.
    /// </summary>
    private int currentGarageCameraPos = -1;

    public GameObject mainMenuCanvas;
    public GameObject ingameCanvas;
    public GameObject fadeCanvas;
    public GameObject settingsCanvas;
    public GameObject restartCanvas;
    public GameObject pauseCanvas;
    public GameObject welcomeCanvas;
    public GameObject crossPromoCanvas;
    public GameObject rateCanvas;
    public GameObject silentStartCanvas;
    public GameObject gpgAlertCanvas;

    public GameObject audioEffects;

    public S_PolicyScreen policyScreen;
    /// <summary>
    /// Starts true so the waiting loops in StartIE and PrivacyIE only block once a caller sets it
    /// to false; AcceptedPolicy releases them.
    /// </summary>
    bool acceptedPolicy = true;

    public UnityEngine.Audio.AudioMixer mixer;

    [Header("Main Menu")]
    public GameObject winterSeasonLogo;
    public GameObject halloweenSeasonLogo;

    [Header("Ingame")]
    public Image ingameAvatar;
    public GameObject ingameAvatarFire;
    public S_StatBar ingameHpBar;
    public S_StatBar ingameEpBar;
    public GameObject tutorial;
    public GameObject tutorial2;
    public GameObject driveText;

    [Header("Endscreen")]
    public GameObject endScreenCanvas;
    public Text endScreenText1;
    public Text endScreenText2;
    public S_GUIFadeInOut endVideoAd;              //This is the watch video ad button on the game over canvas

    [Header("Garage")]
    public S_GUIFadeInOut garageCanvas;
    public GameObject garage;
    public Transform garageCamera;
    /// <summary>
    /// Five cached garage camera poses: slot 0 is the overview, slots 1 to 4 match part types 0 to
    /// 3, so a focus value of pos uses slot pos + 1.
    /// </summary>
    private Vector3[] garageCameraPositions;
    private Quaternion[] garageCameraRotations;
    public Transform[] garageCameraReferences;
    /// <summary>
    /// Counts down from 0.25 seconds while the garage camera moves; Update only animates the camera
    /// while it is above zero.
    /// </summary>
    private float garageAnimTimer = 0f;
    /// <summary>
    /// Camera pose captured when a move starts, used as the lerp origin for the whole 0.25 second
    /// move.
    /// </summary>
    private Vector3 currentGarageCameraWorldPosition;
    private Quaternion currentGarageCameraWorldRotation;
    public S_PlayerController garagedBlade;
    public Vector3 garagedBladeStartRotation;
    public Animator garagedBladeANC;
    private Quaternion startGarageRot;
    /// <summary>
    /// Progress of the one-second music fade-in, from 0 to 1; Update advances it while fadeInSound
    /// is set.
    /// </summary>
    private float fadeInSoundt = 0;
    private bool fadeInSound = false;
    
    /// <summary>
    /// Highest possible total of each stat, built by CalculateMaxStats; UpdateBars divides by it,
    /// so it must be filled before the garage opens.
    /// </summary>
    private BladeStats maxStats;

    public S_StatBar[] bars;
    public float durabilityMaxLimit = 3f, rechargeMaxLimit = 3f, topSpeedMaxLimit = 3f, steeringMaxLimit = 3f;

    public GameObject[] garageBUttons;
    public Text itemName, itemDescription;

    public S_GUIFadeInOut previousGarageButton, nextGarageButton;

    public S_GUIFadeInOut garageItemsList;
    public Color garageItemSelectedItemColor, garageItemAvailableItemColor, garageItemLockedItemColor;
    public GameObject garageItemSlotImage;

    /// <summary>
    /// Anchored x that Update eases the garage item strip toward, so the equipped slot ends up
    /// centred.
    /// </summary>
    private float targetGarageHolderPositionX;

    [Header("Lootbox")]
    public GameObject lootboxUnlockedText;
    public GameObject lootboxDuplicatesText;

    public GameObject lootboxHolder;
    public S_GUIFadeInOut lootboxCanvas;
    public Text lootboxesRemaining;
    public S_GUIFadeInOut lootboxTop1, lootboxTop2, lootboxBottom;

    public Transform lootboxRewardHolder;
    public Text lootboxRewardName, lootboxDescription;
    public Button lootboxButtonOpen;
    public GameObject lootboxBottomOpenAnother, lootboxBottomDone;
    public S_GUIFadeInOut lootboxWatchVideoAd;

    public GameObject[] lootboxRegularObjects, lootboxXMassObjects, lootboxHalloweenObjects;
    public Material[] lootboxAreaQuadMaterials, lootboxVerticalQuadMaterials;
    public MeshRenderer lootboxAreaQuadMR, lootboxVerticalQuadMR;

    public Material newPartTrailColor, duplicatePartTrailColor, xmassTrailColor, halloweenTrailColor;
    public TrailRenderer lootboxTrailColorRenderer;

    [Header("Dash Setup")]
    public Image dashCooldownImage;
    public Animator dashAnimator;

    /// <summary>
    /// Theme picked by PlayRandomTheme; its volume follows the "Music" mixer parameter, not this
    /// field.
    /// </summary>
    AudioSource currentTheme;

    [Header("SeasonalEvents")]
    public S_GUIFadeInOut winterSeasonInfo;
    public S_GUIFadeInOut halloweenSeasonInfo;

    [Header("Arena")]
    public S_EnemyHPBar[] enemyHPBars;

    bool silentMenuActive;
    /// <summary>
    /// Keeps the first instance; any later copy destroys its whole GameObject, so nothing else
    /// should sit on that object.
    /// </summary>
    private void Awake() {
        if (!instance) {
            instance = this;
        }
        else
            Destroy(gameObject);
    }
	
	private void Start () {
        // FindObjectsOfTypeAll also returns inactive objects, so buttons on hidden canvases get
        // the click sound too.
        var allObjects = Resources.FindObjectsOfTypeAll(typeof(GameObject));
        //setup clicks:
        List<GameObject> sceneObjects = new List<GameObject>();
        foreach (var obj in allObjects)
        {
            if (obj is GameObject)
            {
                GameObject candidate = (GameObject)obj;
                
                // Skips objects with hide flags, such as editor-internal or hidden objects, so
                // only normal scene objects are wired.
                if(candidate.hideFlags == HideFlags.None)
                    sceneObjects.Add(candidate);
            }
        }

        foreach (GameObject item in sceneObjects)
        {
            if (item.GetComponent<Button>())
            {
                // Every button found here gets the shared click sound in addition to whatever
                // listeners it already has.
                item.GetComponent<Button>().onClick.AddListener(delegate
                {
                    var aud = audioEffects.transform.GetChild(1).GetChild(0);
                    // The click source is moved to the main camera so it sounds from the camera's
                    // position wherever the camera is.
                    aud.position = Camera.main.transform.position;
                    aud.GetComponent<AudioSource>().Play();
                });
                
            }
        }

        // In arena mode the intro, garage pose cache and maxStats are all skipped, so the garage
        // and stat bars rely on this non-arena path having run.
        if (!S_GameHandler.instance.IsArena)
        {
            welcomeCanvas.SetActive(true);
            UpdateSettingsCanvas();
            if (!DataManager.player.Sound)
                MuteSound();
            if (!DataManager.player.Music)
                MuteMusic();
            // Music starts fully down at -80 dB; StartIE later sets fadeInSound so Update raises
            // it smoothly instead of cutting in.
            mixer.SetFloat("Music", -80f);
            StartCoroutine(StartIE());

            // Caches the five reference transforms' world poses once, so the garage camera lerps
            // between fixed values even if the references move later.
            garageCameraPositions = new Vector3[5];
            garageCameraPositions[0] = garageCameraReferences[0].position;
            garageCameraPositions[1] = garageCameraReferences[1].position;
            garageCameraPositions[2] = garageCameraReferences[2].position;
            garageCameraPositions[3] = garageCameraReferences[3].position;
            garageCameraPositions[4] = garageCameraReferences[4].position;

            garageCameraRotations = new Quaternion[5];
            garageCameraRotations[0] = garageCameraReferences[0].rotation;
            garageCameraRotations[1] = garageCameraReferences[1].rotation;
            garageCameraRotations[2] = garageCameraReferences[2].rotation;
            garageCameraRotations[3] = garageCameraReferences[3].rotation;
            garageCameraRotations[4] = garageCameraReferences[4].rotation;

            // Remembered so OpenGarageIE can undo the turntable spin that Update applies while the
            // garage is open.
            startGarageRot = garagedBlade.transform.parent.rotation;


            // Must run before any UpdateBars call, because the stat bars divide by maxStats.
            CalculateMaxStats();
            if (DataManager.season == Season.WinterSeason)
                winterSeasonLogo.SetActive(true);
            else if (DataManager.season == Season.Halloween)
                halloweenSeasonLogo.SetActive(true);
        }
        else
        {
            ShowIngameCanvas();
        }
    }

    /// <summary>
    /// Assumes enemies has at least as many entries as enemyHPBars; each bar i is tied to enemy i
    /// and gets 1.0, 1.1, 1.2 and so on as its second argument.
    /// </summary>
    public void SetupEnemyBars(S_PlayerController[] enemies)
    {
        
        for (int i = 0; i < enemyHPBars.Length; i++)
        {
            enemyHPBars[i].Setup(enemies[i].BotName, 1f + i * 0.1f, enemies[i]);
        }
    }

    /// <summary>
    /// Intro sequence: logo in at 0.1 s, theme and fade-out at 1.6 s, optional policy wait, main
    /// menu, then audio fade-in half a second later.
    /// </summary>
    private IEnumerator StartIE() {
        yield return new WaitForSeconds(0.1f);
        welcomeCanvas.transform.GetChild(1).GetComponent<S_GUIFadeInOut>().FadeIn();
        PlayLogoSound();
        yield return new WaitForSeconds(1.5f);
        // The theme starts while the "Music" mixer group is still at -80 dB, so it is inaudible
        // until the fade in Update.
        PlayRandomTheme();
        welcomeCanvas.transform.GetChild(0).GetComponent<S_GUIFadeInOut>().FadeOut();
        welcomeCanvas.transform.GetChild(1).GetComponent<S_GUIFadeInOut>().FadeOut();
        // FirstLogIn is set to true at the end of this coroutine, so the policy check only runs
        // while it is still false; this method doesn't save the flag itself.
        if (!DataManager.player.FirstLogIn)
        {
            if (!DataManager.player.AcceptedPolicy)
            {
                acceptedPolicy = false;
                policyScreen.Show();
                // Polls once per frame until AcceptedPolicy sets the flag; the main menu only
                // appears after that.
                while (!acceptedPolicy)
                    yield return null;
            }

            ShowMainMenu();
        }
        else
        {
            ShowMainMenu();
        }
        yield return new WaitForSeconds(0.5f);
        // The fade-in starts only if music is enabled; otherwise the group stays at the -80 dB set
        // in Start.
        if (DataManager.player.Music)
            fadeInSound = true;
        if (DataManager.player.Sound)
            UnmuteSound();
        else
            MuteSound();

        if (TS_CPSManager.instance != null)
            TS_CPSManager.instance.ShowCPS();
        
        DataManager.player.FirstLogIn = true;
    }

    /// <summary>
    /// Called from the policy screen; it releases whichever coroutine, StartIE or PrivacyIE, is
    /// waiting, then saves.
    /// </summary>
    public void AcceptedPolicy()
    {
        acceptedPolicy = true;
        policyScreen.Hide();
        DataManager.Save();
    }

    /// <summary>
    /// Reopens the policy screen from settings; PrivacyIE brings the settings back once the player
    /// accepts again.
    /// </summary>
    public void ShowPrivacySettings()
    {
        acceptedPolicy = false;
        settingsCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
        policyScreen.Show();
        StartCoroutine(PrivacyIE());
    }

    IEnumerator PrivacyIE()
    {
        while (!acceptedPolicy)
            yield return null;
        
        settingsCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
    }

    public void ShowSilentMenu()
    {
        silentMenuActive = true;
        silentStartCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
    }
    public void HideSilentMenu()
    {
        silentMenuActive = false;
        silentStartCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
    }
    /// <summary>
    /// The Toggle calls flip only the preferences that are still on, so both end up off and are
    /// saved; the explicit mutes then silence both mixer groups.
    /// </summary>
    public void StartMuted()
    {
        if (DataManager.player.Sound)
            ToggleSound();
        if (DataManager.player.Music)
            ToggleMusic();
        MuteSound();
        MuteMusic();
        HideSilentMenu();
        ShowMainMenu();
    }
    /// <summary>
    /// Mirror of StartMuted: turns on whichever preference is off, then sets both mixer groups to 0
    /// dB.
    /// </summary>
    public void StartWithSound()
    {
        if (!DataManager.player.Sound)
            ToggleSound();
        if (!DataManager.player.Music)
            ToggleMusic();
        UnmuteSound();
        UnmuteMusic();
        HideSilentMenu();
        ShowMainMenu();
    }

    public void GPGAlertOk()
    {
        HideGPGAlert();
        ShowMainMenu();
    }

    /// <summary>
    /// A seasonal intro panel shows each time the menu opens during its season until
    /// HideWinterIntro or HideHalloweenIntro records it as seen; the panel's first child fades in
    /// half a second after the panel.
    /// </summary>
    public void ShowMainMenu() {
        mainMenuCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();

        if (!DataManager.player.XmassWelcomeSeen1 && DataManager.season == Season.WinterSeason)
        {
            winterSeasonInfo.FadeIn();
            winterSeasonInfo.transform.GetChild(0).GetComponent<S_GUIFadeInOut>().FadeInWithDelay(0.5f);
        }
        else if (!DataManager.player.HalloweenWelcomeSeen1 && DataManager.season == Season.Halloween)
        {
            halloweenSeasonInfo.FadeIn();
            halloweenSeasonInfo.transform.GetChild(0).GetComponent<S_GUIFadeInOut>().FadeInWithDelay(0.5f);
        }
    }

    public void HideMainMenu() {
        mainMenuCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    /// <summary>
    /// During a run the alert isn't shown and the main menu is left alone.
    /// </summary>
    public void ShowGPGAlert()
    {
        if (!S_GameHandler.instance.Ingame)
        {
            HideMainMenu();
            gpgAlertCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
        }
    }
    public void HideGPGAlert()
    {
        gpgAlertCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    public void ShowIngameCanvas() {
        ingameCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
    }

    public void HideIngameCanvas() {
        ingameCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    public void ShowSettingsCanvas() {
        UpdateSettingsCanvas();
        settingsCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
    }

    public void HideSettingsCanvas() {
        settingsCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    public void ShowTutorial() {
        tutorial.GetComponent<S_GUIFadeInOut>().FadeIn();
    }
    public void HideTutorial()
    {
        tutorial.GetComponent<S_GUIFadeInOut>().FadeOut();
    }
    public void ShowTutorial2() {
        tutorial2.GetComponent<S_GUIFadeInOut>().FadeIn();
    }
    public void HideTutorial2()
    {
        tutorial2.GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    public void AnimateDrive()
    {
        driveText.SetActive(true);
    }

    public void ShowFadeCanvas() {
        fadeCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
    }

    public void HideFadeCanvas() {
        fadeCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    public void ShowPauseCanvas()
    {
        pauseCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
    }

    public void HidePauseCanvas()
    {
        pauseCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    /// <summary>
    /// Called on death; it counts the death, reports achievements, updates and reports the high
    /// score, logs an analytics event and saves.
    /// </summary>
    public void ShowEndScreenCanvas() {
        endScreenCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();

        DataManager.player.NumberOfDeaths ++;
        // The checks are nested thresholds of 1, 10, 50 and 100 deaths; every death at or past a
        // threshold reports that achievement again, along with all lower ones.
        if (DataManager.player.NumberOfDeaths >= 1)
        {

            //Achievement 2
            UnityEngine.Social.ReportProgress("YOUR_ACHIEVEMENT_ID_2", 100.0f, (bool success) =>
            {

            });

            if (DataManager.player.NumberOfDeaths >= 10)
            {

                //Achievement 3
                UnityEngine.Social.ReportProgress("YOUR_ACHIEVEMENT_ID_3", 100.0f, (bool success) =>
                {

                });

                if (DataManager.player.NumberOfDeaths >= 50)
                {

                    //Achievement 4
                    UnityEngine.Social.ReportProgress("YOUR_ACHIEVEMENT_ID_4", 100.0f, (bool success) =>
                    {

                    });

                    if (DataManager.player.NumberOfDeaths >= 100)
                    {

                        //Achievement 5
                        UnityEngine.Social.ReportProgress("YOUR_ACHIEVEMENT_ID_5", 100.0f, (bool success) =>
                        {

                        });
                    }
                }
            }
        }
        

        endScreenText1.text = "You've survived for " + S_GameHandler.instance.Score.ToString("F2") + " seconds";
        // Strictly greater is needed, so equalling the high score shows the old value instead of
        // "New high score!".
        if (DataManager.player.HighScore < S_GameHandler.instance.Score) {
            endScreenText2.text = "New high score!";
            DataManager.player.HighScore = S_GameHandler.instance.Score;
            if (DataManager.player.HighScore > 0)
            {
                // The leaderboard takes an integer, so seconds are scaled to hundredths and
                // floored: 12.345 s is reported as 1234.
                UnityEngine.Social.ReportScore(Mathf.FloorToInt(DataManager.player.HighScore * 100), "YOUR_LEADERBOARD_ID", (bool success) =>
                {

                });
            }
        }
        else {
            endScreenText2.text = "High score: " + DataManager.player.HighScore.ToString("F2") + " seconds";
        }


        string analyticsEvent = "player_dead";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // Time.time is seconds since the app started, so this measures the whole session, not just
        // the run.
        parameters.Add("session_playtime", Time.time);
        parameters.Add("score", S_GameHandler.instance.Score);
        // EquippedItems is indexed by PartType: 0 bottom, 1 blade, 2 top, 3 animal, as the keys
        // here show.
        parameters.Add("bottom", DataManager.player.EquippedItems[0]);
        parameters.Add("blade", DataManager.player.EquippedItems[1]);
        parameters.Add("top", DataManager.player.EquippedItems[2]);
        parameters.Add("animal", DataManager.player.EquippedItems[3]);

        Analytics.CustomEvent(analyticsEvent, parameters);
        DataManager.Save();
    }

    public void HideEndScreenCanvas() {
        endScreenCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    /// <summary>
    /// Per frame it runs the music fade-in, the garage camera move, the turntable spin and the
    /// easing of the item strip.
    /// </summary>
    void Update() {

        if(fadeInSound && DataManager.player.Music)
        {
            // The fade takes one second: at fadeInSoundt 0.5 the volume is Lerp(-80, 0, 0.5) = -40
            // dB. Turning music off mid-fade stops updating it.
            fadeInSoundt += Time.deltaTime;
            if (fadeInSoundt >= 1)
            {
                fadeInSoundt = 1;
                fadeInSound = false;
            }
            mixer.SetFloat("Music", Mathf.Lerp(-80, 0f, fadeInSoundt));
        }

        if(garageAnimTimer > 0) {
            garageAnimTimer -= Time.deltaTime;
            if(garageAnimTimer < 0) {
                garageAnimTimer = 0;
            }

            // The fraction 1 - timer / 0.25 goes from 0 to 1 as the timer runs down; after 0.1 s
            // the timer is 0.15 and the camera is 40% of the way there. The + 1 maps focus -1 to
            // the overview pose in slot 0.
            garageCamera.transform.position = Vector3.Lerp(currentGarageCameraWorldPosition, garageCameraPositions[currentGarageCameraPos + 1], 1 - garageAnimTimer / 0.25f);
            garageCamera.transform.rotation = Quaternion.Lerp(currentGarageCameraWorldRotation, garageCameraRotations[currentGarageCameraPos + 1], 1 - garageAnimTimer / 0.25f);
        }
        if (garage.activeSelf && garagedBladeANC.GetBool("Active"))
        {
            // Spins the showroom blade's parent at 10 degrees per second around the blade's up
            // axis while the "Active" animator flag is set.
            garagedBlade.transform.parent.Rotate(garagedBlade.transform.up, Time.deltaTime * 10, Space.World);
        }

        // Only while a part type is focused, since currentGarageCameraPos indexes EquippedItems
        // here.
        if (garageItemsList.gameObject.activeInHierarchy && currentGarageCameraPos != -1) {
            RectTransform rt = garageItemsList.transform.GetChild(0).GetComponent<RectTransform>();
            float width = rt.rect.width;
            // Treats each slot as 100 units wide and centres the equipped one: width 800 with item
            // 2 equipped gives 400 - 200 - 50 = 150.
            targetGarageHolderPositionX = width / 2 - 100 * DataManager.player.EquippedItems[currentGarageCameraPos] - 50;
            // Moving a fraction deltaTime * 5 of the remaining distance each frame gives an
            // ease-out rather than a jump.
            rt.anchoredPosition = new Vector2(Mathf.Lerp(rt.anchoredPosition.x, targetGarageHolderPositionX, Time.deltaTime * 5), rt.anchoredPosition.y);
        }
    }

    public void StartGame() {
        
        S_GameHandler.instance.StartGame();
        HideMainMenu();
        ShowIngameCanvas();
    }

    /// <summary>
    /// Soft reset: the save is deleted, then the fade canvas covers the scene while
    /// DeleteSavedGamesIE rebuilds the world without reloading the scene.
    /// </summary>
    public void DeleteSavedGames() {
        
        DataManager.DeleteSavedGame();
        // The string overload starts the coroutine by method name, so renaming DeleteSavedGamesIE
        // would break this call silently.
        StartCoroutine("DeleteSavedGamesIE");
        ShowFadeCanvas();
        HideMainMenu();
    }
    IEnumerator DeleteSavedGamesIE()
    {
        yield return new WaitForSeconds(0.4f);
        HideFadeCanvas();
        S_GameHandler.instance.DestroyObjects();
        S_GameHandler.instance.Respawn();
        ShowMainMenu();
    }

    public void DisplaySettings()
    {
        HideMainMenu();
        HideIngameCanvas();
        HideEndScreenCanvas();
        ShowSettingsCanvas();
    }

    /// <summary>
    /// Returns to the end screen when the player is dead, so opening settings from the game-over
    /// screen leads back there.
    /// </summary>
    public void HideDisplaySettings()
    {
        HideSettingsCanvas();
        if (S_GameHandler.instance.player.Alive)
            ShowMainMenu();
        else
            endScreenCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
    }

    /// <summary>
    /// Relies on the settings canvas layout: children 1 to 4 are the music, sound, effects and
    /// controls buttons, each with its label text as child 0.
    /// </summary>
    public void UpdateSettingsCanvas() {
        settingsCanvas.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = "Music: " + (DataManager.player.Music ? "on" : "off");
        settingsCanvas.transform.GetChild(2).GetChild(0).GetComponent<Text>().text = "Sound: " + (DataManager.player.Sound ? "on" : "off");
        settingsCanvas.transform.GetChild(3).GetChild(0).GetComponent<Text>().text = "Effects: " + (DataManager.player.Effects ? "on" : "off");
        // The label is inverted: NewControls true shows "Use old controls: off".
        settingsCanvas.transform.GetChild(4).GetChild(0).GetComponent<Text>().text = "Use old controls: " + (DataManager.player.NewControls ? "off" : "on");
    }

    public void ToggleMusic() {
        DataManager.player.Music = !DataManager.player.Music;
        UpdateSettingsCanvas();
        DataManager.Save();
        if (DataManager.player.Music)
            UnmuteMusic();
        else
            MuteMusic();
    }

    public void ToggleSound() {
        DataManager.player.Sound = !DataManager.player.Sound;
        UpdateSettingsCanvas();
        if (DataManager.player.Sound)
            UnmuteSound();
        else
            MuteSound();
        DataManager.Save();
    }

    public void ToggleLegacyControls() {
        DataManager.player.NewControls = !DataManager.player.NewControls;
        UpdateSettingsCanvas();
        // S_PlayerController._instance must exist here, as this call isn't null-checked.
        S_PlayerController._instance.UpdateLegacyControls();
        DataManager.Save();
    }

    /// <summary>
    /// -80 dB is the lowest value a Unity audio mixer takes, so it acts as mute; 0 dB plays at the
    /// unchanged level. The mixer must expose parameters named "Music" and "Sfx".
    /// </summary>
    public void MuteMusic()
    {
        mixer.SetFloat("Music", -80f);
    }
    public void UnmuteMusic()
    {
        mixer.SetFloat("Music", 0f);
    }
    public void MuteSound()
    {
        mixer.SetFloat("Sfx", -80f);
    }
    public void UnmuteSound()
    {
        mixer.SetFloat("Sfx", 0f);
    }

    public void FadeInSound() {
    }

    public void ToggleEffects() {
        DataManager.player.Effects = !DataManager.player.Effects;
        UpdateSettingsCanvas();
        DataManager.Save();
    }
    public void ToggleAO()
    {
        DataManager.player.AO = !DataManager.player.AO;
        UpdateSettingsCanvas();
        DataManager.Save();
    }

    /// <summary>
    /// Signs in on demand; a failed sign-in routes to the alert, and its message text is set even
    /// if ShowGPGAlert hid nothing because a run is active.
    /// </summary>
    public void ShowLeaderboards() {

        if (UnityEngine.Social.localUser.authenticated)
        {
            UnityEngine.Social.ShowLeaderboardUI();
        }
        else
        {
            UnityEngine.Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    UnityEngine.Social.ShowLeaderboardUI();
                }
                else
                {
                    ShowGPGAlert();
                    gpgAlertCanvas.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = "We couldn't sign you in. You can always try again by tapping Achievements or Leaderboards Buttons.";
                }
            });
        }
    }

    public void ShowAchievements() {


        if (UnityEngine.Social.localUser.authenticated)
        {
            UnityEngine.Social.ShowAchievementsUI();
        }
        else
        {
            UnityEngine.Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    UnityEngine.Social.ShowAchievementsUI();
                }
                else
                {
                    ShowGPGAlert();
                    gpgAlertCanvas.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = "We couldn't sign you in. You can always try again by tapping Achievements or Leaderboards Buttons.";
                }
            });
        }
    }

    /// <summary>
    /// The audioEffects hierarchy is addressed by index: child 0 themes, 1 UI clicks, 2 lootbox
    /// sounds, 3 gameplay sounds, 4 logo. Reordering those children changes which clip plays.
    /// </summary>
    public void PlayLogoSound()
    {
        var audSource = audioEffects.transform.GetChild(4);
        audSource.GetComponent<AudioSource>().Play();
    }
    public void PlaySoundEnemyDead(Transform position)
    {
        // Random.Range with int bounds excludes the maximum, so one of children 1 to 4 plays;
        // child 0 is the player-death sound.
        var audSource = audioEffects.transform.GetChild(3).GetChild(UnityEngine.Random.Range(1,5));
        audSource.position = position.position;
        audSource.GetComponent<AudioSource>().Play();
    }
    public void PlaySoundPlayerDead(Transform position)
    {
        var audSource = audioEffects.transform.GetChild(3).GetChild(0);
        audSource.position = position.position;
        audSource.GetComponent<AudioSource>().Play();
    }
    public void PlaySoundPowerup()
    {
        var audSource = audioEffects.transform.GetChild(3).GetChild(5);
        audSource.GetComponent<AudioSource>().Play();
    }
    public void PlaySoundLootboxClicking()
    {
        var audSource = audioEffects.transform.GetChild(2).GetChild(0);
        audSource.GetComponent<AudioSource>().Play();
    }
    public void PlaySoundTokenFallen()
    {
        var audSource = audioEffects.transform.GetChild(2).GetChild(1);
        audSource.GetComponent<AudioSource>().Play();
    }
    public void PlaySoundLootboxOpen()
    {
        var audSource = audioEffects.transform.GetChild(2).GetChild(2);
        audSource.GetComponent<AudioSource>().Play();
    }
    public void PlaySoundLootboxWin()
    {
        var audSource = audioEffects.transform.GetChild(2).GetChild(3);
        audSource.GetComponent<AudioSource>().Play();
    }
    public void PlaySoundDash()
    {
        var audSource = audioEffects.transform.GetChild(3).GetChild(6);
        audSource.GetComponent<AudioSource>().Play();
    }
    public void PlayRandomTheme()
    {
        // Picks one of children 0 to 2, since the upper bound 3 is excluded.
        currentTheme = audioEffects.transform.GetChild(0).GetChild(UnityEngine.Random.Range(0, 3)).GetComponent<AudioSource>();
        currentTheme.Play();
    }

    public void ReturnToMainMenu()
    {
        S_GameHandler.instance.ReturnToMain();
    }

    public void ShowRateUs()
    {
        if(rateCanvas != null)
            rateCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
    }
    public void HideRateUs()
    {
        rateCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    public void RateGame()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.ralvino.bladebouncer");
        DataManager.player.Rated = true;
        DataManager.Save();

        HideRateUs();
        ShowEndScreenCanvas();
    }
    public void RateLater()
    {
        // Doubles the counter: 3 becomes 6. A counter of zero would stay zero.
        DataManager.player.ShowRateTries *= 2;
        DataManager.Save();
        HideRateUs();
        ShowEndScreenCanvas();
    }
    public void RateNever()
    {
        DataManager.player.Rated = true;
        DataManager.Save();
        HideRateUs();
        ShowEndScreenCanvas();
    }

    #region Garage
    /// <summary>
    /// Runs from the main menu, the end screen or CloseLootbox; the coroutine works out which
    /// screen to hide.
    /// </summary>
    public void OpenGarage() {
        StartCoroutine(OpenGarageIE());

    }

    IEnumerator OpenGarageIE() {
        // Only one source screen is hidden; the lootbox room is left for the fade-covered block
        // below.
        if (mainMenuCanvas.activeSelf) {
            HideMainMenu();
        }else if(endScreenCanvas.activeSelf) {
            HideEndScreenCanvas();
        }
        ShowFadeCanvas();
        yield return new WaitForSeconds(1f);

        if(lootboxHolder.activeSelf)
            lootboxHolder.SetActive(false);

        // garageBUttons is indexed by PartType. A button is enabled only if some part other than
        // index 0 is unlocked, so a type that only has its first part can't be browsed.
        for(int i = 0; i < garageBUttons.Length; i++) {
            Button button = garageBUttons[i].GetComponent<Button>();
            bool move = false;
            for(int j = 1; j < S_PrefabManager.instance.GetUpgradesLen((PartType)i); j++) {
                switch((PartType)i) {
                    case PartType.Bottom:
                        if(DataManager.player.BottomUpgrades[j])
                            move = true;
                        break;
                    case PartType.Blade:
                        if(DataManager.player.BladesUpgrades[j])
                            move = true;
                        break;
                    case PartType.Top:
                        if(DataManager.player.TopsUpgrades[j])
                            move = true;
                        break;
                    case PartType.Animal:
                        if(DataManager.player.AnimalUpgrades[j])
                            move = true;
                        break;
                }
            }
            button.interactable = move;
            // Child 1 of each part button is its selection marker; all are cleared because the
            // garage opens in the overview.
            garageBUttons[i].transform.GetChild(1).gameObject.SetActive(false);
        }
        // The showroom blade is re-equipped from EquippedItems before the bars read its stats.
        garagedBlade.EquipAll();
        garagedBlade.RefreshEquippedItems();
        UpdateBars();

        mainCamera.gameObject.SetActive(false);
        HideFadeCanvas();
        garage.SetActive(true);

        // Resets to the overview pose directly, without the lerp, because the fade canvas hides
        // the jump.
        currentGarageCameraPos = -1;
        garageCamera.transform.position = garageCameraPositions[0];
        garageCamera.transform.rotation = garageCameraRotations[0];
        garagedBlade.transform.parent.rotation = startGarageRot;
        garagedBladeANC.SetBool("Active", true);
        garageCanvas.FadeIn();
    }

    /// <summary>
    /// Two-step back action: while a part type is focused, it only returns to the overview; a
    /// second call leaves the garage.
    /// </summary>
    public void CloseGarage() {
        if (currentGarageCameraPos != -1)
            CameraPositionFocus(-1);
        else
            StartCoroutine(CloseGarageIE());
    }

    IEnumerator CloseGarageIE() {
        if (itemName.transform.parent.gameObject.activeSelf) {
            itemName.transform.parent.GetComponent<S_GUIFadeInOut>().FadeOut();
            itemDescription.transform.parent.GetComponent<S_GUIFadeInOut>().FadeOut();
        }

        garagedBladeANC.SetBool("Active", false);
        ShowFadeCanvas();
        garageCanvas.FadeOut();
        garagedBlade.UnequipAll();
        yield return new WaitForSeconds(1f);

        // The live player re-reads EquippedItems so garage choices show up in play; it is
        // null-checked because there may be no player.
        if (S_PlayerController._instance != null)
            S_PlayerController._instance.RefreshEquippedItems();

        // The equipped choices made in the garage are saved only here, on exit.
        DataManager.Save();
        garage.SetActive(false);
        HideFadeCanvas();
        mainCamera.gameObject.SetActive(true);
        S_GameHandler.instance.RestartGarage();

    }

    /// <summary>
    /// Moves the garage camera to a part type (0 to 3) or the overview (-1) and updates the arrows,
    /// item list, selection marker and description to match.
    /// </summary>
    public void CameraPositionFocus(int pos) {
        if (pos != currentGarageCameraPos) {
            if (pos != -1) {
                if (!previousGarageButton.gameObject.activeSelf) {
                    previousGarageButton.FadeIn();
                    nextGarageButton.FadeIn();
                }
                garageItemsList.FadeIn();
                // Set before CreateGarageListItems, which reads currentGarageCameraPos to choose
                // which parts to list.
                currentGarageCameraPos = pos;
                CreateGarageListItems();
            } else {
                if (previousGarageButton.gameObject.activeSelf) {
                    previousGarageButton.FadeOut();
                    nextGarageButton.FadeOut();
                }
                garageItemsList.FadeOut();
            }
        }

        garagedBladeANC.SetBool("Unpack",pos == -1 ? false : true);

        currentGarageCameraPos = pos;
        garageAnimTimer = 0.25f;
        // Capturing the current pose as the start lets a new focus begin mid-move and carry on
        // from where the camera is.
        currentGarageCameraWorldPosition = garageCamera.transform.position;
        currentGarageCameraWorldRotation = garageCamera.transform.rotation;
        for (int i = 0; i < garageBUttons.Length; i++) {
            garageBUttons[i].transform.GetChild(1).gameObject.SetActive(false);
        }
        if(pos != -1) {
            garageBUttons[pos].transform.GetChild(1).gameObject.SetActive(true);
            UpdateEquippedItemDescription((PartType)pos);
        }else {
            itemName.transform.parent.GetComponent<S_GUIFadeInOut>().FadeOut();
            itemDescription.transform.parent.GetComponent<S_GUIFadeInOut>().FadeOut();
        }
    }

    /// <summary>
    /// Rebuilds the item strip for the focused part type: one slot per part, with a seasonal badge
    /// and a locked, selected or available colour.
    /// </summary>
    private void CreateGarageListItems() {
        //clear previous items:
        for(int i = 0; i < garageItemsList.transform.GetChild(0).childCount; i++) {
            // Destroy takes effect at the end of the frame, so childCount stays the same through
            // this loop and the new slots are added beside the old ones until then.
            Destroy(garageItemsList.transform.GetChild(0).GetChild(i).gameObject);
        }


        int partsCount = S_PrefabManager.instance.GetUpgradesLen((PartType)currentGarageCameraPos);

        for (int i = 0; i < partsCount; i++)
        {
            GameObject item = Instantiate(garageItemSlotImage, garageItemsList.transform.position, garageItemSlotImage.transform.rotation);

            S_ItemStats stats = S_PrefabManager.instance.GetPart((PartType)currentGarageCameraPos, i).GetComponent<S_ItemStats>();
            // Every child is turned off first so only the matching seasonal badge ends up visible:
            // child 0 winter, child 1 Halloween.
            foreach (Transform child in item.transform)
                child.gameObject.SetActive(false);

            if (stats.availableInSeason == Season.WinterSeason)
                item.transform.GetChild(0).gameObject.SetActive(true);
            else if(stats.availableInSeason == Season.Halloween)
                item.transform.GetChild(1).gameObject.SetActive(true);

            //check unlocks stuff:
            bool unlocked = false;
            switch ((PartType)currentGarageCameraPos)
            {
                case PartType.Animal:
                    unlocked = DataManager.player.AnimalUpgrades[i];
                    break;
                case PartType.Blade:
                    unlocked = DataManager.player.BladesUpgrades[i];
                    break;
                case PartType.Bottom:
                    unlocked = DataManager.player.BottomUpgrades[i];
                    break;
                case PartType.Top:
                    unlocked = DataManager.player.TopsUpgrades[i];
                    break;
            }

            // Locked slots get no click listener, so EquipItemWithIndex is only ever reached for
            // unlocked parts.
            if (!unlocked)
                item.GetComponent<Image>().color = garageItemLockedItemColor;
            else if (DataManager.player.EquippedItems[currentGarageCameraPos] == i)
            {
                item.GetComponent<Image>().color = garageItemSelectedItemColor;
                // The copy gives each lambda its own value; capturing the loop variable i would
                // make every slot use its final value.
                int index = i;
                item.GetComponent<Button>().onClick.AddListener(() => EquipItemWithIndex(index));
            }
            else
            {
                item.GetComponent<Image>().color = garageItemAvailableItemColor;
                int index = i;
                item.GetComponent<Button>().onClick.AddListener(() => EquipItemWithIndex(index));
            }

                // SetParent keeps the world scale by default, so the scale is reset to 1
                // afterwards.
                item.transform.SetParent(garageItemsList.transform.GetChild(0));
                item.transform.localScale = Vector3.one;
        }
    }
    /// <summary>
    /// Recolours the existing slots in place; it assumes the strip was built by
    /// CreateGarageListItems for the current part type, since slot i is matched to part i.
    /// </summary>
    void UpdateGarageListItems() {
        for (int i = 0; i < garageItemsList.transform.GetChild(0).childCount; i++)
        {
            GameObject item = garageItemsList.transform.GetChild(0).GetChild(i).gameObject;

            //check unlocks stuff:
            bool unlocked = false;
            S_ItemStats stats = S_PrefabManager.instance.GetPart((PartType)currentGarageCameraPos, i).GetComponent<S_ItemStats>();
            if (stats.availableInSeason == Season.WinterSeason)
                item.transform.GetChild(0).gameObject.SetActive(true);
            else
                item.transform.GetChild(0).gameObject.SetActive(false);
            switch ((PartType)currentGarageCameraPos)
            {
                case PartType.Animal:
                    unlocked = DataManager.player.AnimalUpgrades[i];
                    break;
                case PartType.Blade:
                    unlocked = DataManager.player.BladesUpgrades[i];
                    break;
                case PartType.Bottom:
                    unlocked = DataManager.player.BottomUpgrades[i];
                    break;
                case PartType.Top:
                    unlocked = DataManager.player.TopsUpgrades[i];
                    break;
            }

            if (!unlocked)
                item.GetComponent<Image>().color = garageItemLockedItemColor;
            else if (DataManager.player.EquippedItems[currentGarageCameraPos] == i)
                item.GetComponent<Image>().color = garageItemSelectedItemColor;
            else
                item.GetComponent<Image>().color = garageItemAvailableItemColor;
        }
    }

    /// <summary>
    /// Each bar shows the current stat as a fraction of maxStats: hit points 6 against a maximum of
    /// 8 gives 0.75.
    /// </summary>
    public void UpdateBars() {

        BladeStats currentStats = garagedBlade.stats;

        bars[0].SetValue(currentStats.hitPoints / maxStats.hitPoints);
        bars[1].SetValue(currentStats.rechargeRate / maxStats.rechargeRate);
        bars[2].SetValue(currentStats.topSpeed / maxStats.topSpeed);
        bars[3].SetValue(currentStats.steering / maxStats.steering);
    }

    #region modifing blade
    public void PreviousGarageItem() {
        if (currentGarageCameraPos != -1) {
            EquipPreviousItem((PartType)currentGarageCameraPos);
            UpdateGarageListItems();
        }
    }

    public void NextGarageItem() {
        if (currentGarageCameraPos != -1) {
            EquipNextItem((PartType)currentGarageCameraPos);
            UpdateGarageListItems();
        }
    }

    /// <summary>
    /// Steps forward and wraps to 0 after the last part, skipping parts the player doesn't own:
    /// with 5 parts and id 4 it tries 0 next. If HasItem holds for the current id, the loop at
    /// worst comes back to it.
    /// </summary>
    public void EquipNextItem(PartType type) {
        int id = DataManager.player.EquippedItems[(int)type];
        do {
            id++;
            if (id == S_PrefabManager.instance.GetUpgradesLen(type))
                id = 0;
        } while (!DataManager.instance.HasItem(type, id));

        // Both blades are unequipped before the index changes and re-equipped after, because
        // EquipAll reads EquippedItems. S_PlayerController._instance must not be null here.
        garagedBlade.UnequipAll();
        S_PlayerController._instance.UnequipAll();

        DataManager.player.EquippedItems[(int)type] = id;

        S_PlayerController._instance.EquipAll();

        garagedBlade.EquipAll();
        garagedBlade.RefreshEquippedItems();

        UpdateBars();
        UpdateEquippedItemDescription(type);
    }

    /// <summary>
    /// Same as EquipNextItem but steps backward, wrapping from 0 to the last index.
    /// </summary>
    public void EquipPreviousItem(PartType type) {
        int id = DataManager.player.EquippedItems[(int)type];
        do {
            id--;
            if (id < 0)
                id = S_PrefabManager.instance.GetUpgradesLen(type) - 1;
        } while (!DataManager.instance.HasItem(type, id));

        garagedBlade.UnequipAll();
        S_PlayerController._instance.UnequipAll();

        DataManager.player.EquippedItems[(int)type] = id;

        S_PlayerController._instance.EquipAll();

        garagedBlade.EquipAll();
        garagedBlade.RefreshEquippedItems();

        UpdateBars();
        UpdateEquippedItemDescription(type);
    }

    /// <summary>
    /// Slot click handler; it uses the index as given, since only unlocked slots have this
    /// listener.
    /// </summary>
    public void EquipItemWithIndex(int index) {
        if (currentGarageCameraPos != -1) {
            garagedBlade.UnequipAll();
            S_PlayerController._instance.UnequipAll();

           

            DataManager.player.EquippedItems[currentGarageCameraPos] = index;

            S_PlayerController._instance.EquipAll();

            garagedBlade.EquipAll();
            garagedBlade.RefreshEquippedItems();

            UpdateBars();
            UpdateEquippedItemDescription((PartType)currentGarageCameraPos);
            UpdateGarageListItems();
        }
    }

    #endregion
    /// <summary>
    /// Shows the name and description of the equipped part of this type. For animals, the
    /// placeholders are filled with values adjusted by the showroom blade's recharge rate.
    /// </summary>
    public void UpdateEquippedItemDescription(PartType type) {
        itemName.transform.parent.GetComponent<S_GUIFadeInOut>().FadeIn();
        itemDescription.transform.parent.GetComponent<S_GUIFadeInOut>().FadeIn();

        int id = DataManager.player.EquippedItems[(int)type];
        itemName.transform.parent.GetComponent<S_GUIFadeInOut>().FadeIn();
        itemDescription.transform.parent.GetComponent<S_GUIFadeInOut>().FadeIn();
        S_ItemStats stats = S_PrefabManager.instance.GetPart(type, id).GetComponent<S_ItemStats>();
        itemName.text = stats.itemName;
        if (type != PartType.Animal)
            itemDescription.text = stats.itemDescription;
        else {
            // The base number is parsed with the invariant culture so "1.5" reads the same on any
            // device locale; a non-numeric field makes float.Parse throw.
            float value = float.Parse(stats.shortItemDescription, CultureInfo.InvariantCulture);
            // Base 10 with recharge rate 1.25 shows 12.50 when the value grows with recharge, or
            // 8.00 when it shrinks.
            if (stats.valueIncreasedByRecharge) {
                value *= garagedBlade.stats.rechargeRate;
            } else {
                value /= garagedBlade.stats.rechargeRate;
            }

            if(stats.itemDescription.IndexOf("{0}") != -1) {
                if(stats.itemDescription.IndexOf("{1}") != -1) {
                    float value2 = float.Parse(stats.shortItemDescription2, CultureInfo.InvariantCulture);
                    if (stats.value2IncreasedByRecharge) {
                        value2 *= garagedBlade.stats.rechargeRate;
                    } else {
                        value2 /= garagedBlade.stats.rechargeRate;
                    }
                    itemDescription.text = string.Format(stats.itemDescription, value.ToString("F2"), value2.ToString("F2"));
                } else {
                    itemDescription.text = string.Format(stats.itemDescription, value.ToString("F2"));
                }
            } else {
                itemDescription.text = stats.itemDescription;
            }
        }
    }

    #endregion
    #region Ingame
    public void UpdateAvatar() {
        // Picks the avatar sprite by the equipped animal index, so animalSprites must follow the
        // same order as the animal parts.
        ingameAvatar.sprite = S_PrefabManager.instance.animalSprites[DataManager.player.EquippedItems[3]];
        ingameAvatarFire.SetActive(false);
    }
    public void ActivateFire() {
        ingameAvatarFire.SetActive(true);
    }
    public void DeactivateFire() {
        ingameAvatarFire.SetActive(false);
    }

    public void UpdateIngameHPBar(float hp) {
        ingameHpBar.SetValue(hp);
    }
    public void UpdateIngameEPBar(float ep) {
        ingameEpBar.SetValue(ep);
    }
    #endregion

    #region Lootbox
    /// <summary>
    /// One button drives the room in three states: entering it, opening a box when no reward is on
    /// show, and resetting for the next box once a reward holder is active.
    /// </summary>
    public void OpenLootbox() {
        if (!lootboxHolder.activeSelf) {
            HideEndScreenCanvas();
            StartCoroutine(EnterLootboxRoomIE());
        }else if(!lootboxRewardHolder.gameObject.activeSelf) {
            StartCoroutine(UnboxIE());
        } else {
            StartCoroutine(NextLootboxIE());
        }

    }

    /// <summary>
    /// Turns every seasonal set off, then turns on the set for the current season; material slots
    /// 0, 1 and 2 belong to no season, winter and Halloween.
    /// </summary>
    void UpdateLootboxToSeason()
    {
        for (int i = 0; i < lootboxRegularObjects.Length; i++)
            lootboxRegularObjects[i].SetActive(false);
        for (int i = 0; i < lootboxXMassObjects.Length; i++)
            lootboxXMassObjects[i].SetActive(false);
        for (int i = 0; i < lootboxHalloweenObjects.Length; i++)
            lootboxHalloweenObjects[i].SetActive(false);
        if (DataManager.season == Season.None)
        {
            for (int i = 0; i < lootboxRegularObjects.Length; i++)
                lootboxRegularObjects[i].SetActive(true);
            lootboxAreaQuadMR.sharedMaterial = lootboxAreaQuadMaterials[0];
            lootboxVerticalQuadMR.sharedMaterial = lootboxVerticalQuadMaterials[0];
        }
        else if (DataManager.season == Season.WinterSeason)
        {
            for (int i = 0; i < lootboxXMassObjects.Length; i++)
                lootboxXMassObjects[i].SetActive(true);
            lootboxAreaQuadMR.sharedMaterial = lootboxAreaQuadMaterials[1];
            lootboxVerticalQuadMR.sharedMaterial = lootboxVerticalQuadMaterials[1];

        }
        else if (DataManager.season == Season.Halloween)
        {
            for (int i = 0; i < lootboxHalloweenObjects.Length; i++)
                lootboxHalloweenObjects[i].SetActive(true);
            lootboxAreaQuadMR.sharedMaterial = lootboxAreaQuadMaterials[2];
            lootboxVerticalQuadMR.sharedMaterial = lootboxVerticalQuadMaterials[2];
        }
    }

    /// <summary>
    /// The fade canvas covers the one-second wait before cameras and the live player are switched
    /// off.
    /// </summary>
    IEnumerator EnterLootboxRoomIE() {
        ShowFadeCanvas();
        yield return new WaitForSeconds(1f);

        UpdateLootboxToSeason();

        Camera.main.gameObject.SetActive(false);
        if(S_PlayerController._instance != null && S_PlayerController._instance.gameObject != null)
            S_PlayerController._instance.gameObject.SetActive(false);
        lootboxHolder.SetActive(true);
        lootboxWatchVideoAd.gameObject.SetActive(false);
        HideFadeCanvas();
        lootboxCanvas.FadeIn();
        UpdateLootboxesInfo();
        lootboxTop1.FadeIn();
        lootboxBottom.FadeIn();
        if (DataManager.player.Lootboxes > 0) {
            lootboxButtonOpen.gameObject.SetActive(true);
            lootboxBottomOpenAnother.SetActive(true);
            lootboxBottomDone.SetActive(false);
        } else {
            lootboxBottomOpenAnother.SetActive(false);
            lootboxBottomDone.SetActive(true);
        }
    }

    /// <summary>
    /// Matches the wording to the count: 0 gives "NO LOOTBOXES REMAINING", 3 gives "3 LOOTBOXES
    /// REMAINING".
    /// </summary>
    void UpdateLootboxesInfo() {
        int lootboxesToOpen = DataManager.player.Lootboxes;
        if (lootboxesToOpen == 0)
        {
            lootboxesRemaining.text = "NO LOOTBOXES REMAINING";
        }
        else if (lootboxesToOpen == 1)
        {
            lootboxesRemaining.text = "1 LOOTBOX REMAINING";
        }
        else
        {
            lootboxesRemaining.text = DataManager.player.Lootboxes + " LOOTBOXES REMAINING";
        }
    }

    IEnumerator UnboxIE() {
        // Hidden straight away so the box can't be opened again during the five-second reveal.
        lootboxButtonOpen.gameObject.SetActive(false);
        lootboxHolder.GetComponent<Animator>().SetTrigger("Open");

        // The result is read as a pair: element 0 is the PartType, element 1 the part index.
        int[] upgrade = DataManager.instance.GenerateLootbox();

        for (int i = 0; i < lootboxRewardHolder.childCount; i++) {
            Destroy(lootboxRewardHolder.GetChild(i).gameObject);
        }

        // True means a newly unlocked part, false a duplicate; this picks the message and the
        // trail colour.
        bool unlocked = DataManager.instance.UnlockUpgrade((PartType)upgrade[0], upgrade[1]);

        if(unlocked) {
            lootboxUnlockedText.SetActive(true);
            lootboxDuplicatesText.SetActive(false);
        } else {
            lootboxUnlockedText.SetActive(false);
            lootboxDuplicatesText.SetActive(true);
        }

        // The count drops and is saved before the reveal, so leaving during the animation still
        // uses up the box.
        DataManager.player.Lootboxes --;
        DataManager.Save();

        //give player upgrade
        GameObject reward = Instantiate(S_PrefabManager.instance.GetPart((PartType)upgrade[0], upgrade[1]), lootboxRewardHolder.position, lootboxRewardHolder.rotation);
        reward.transform.parent = lootboxRewardHolder;
        // Each part type gets its own fixed holder rotation and reward pose so the prize faces the
        // camera.
        switch ((PartType)upgrade[0]) {
            case PartType.Bottom:
                lootboxRewardHolder.transform.localRotation = Quaternion.Euler(17.987f, -441.205f, -182.014f);
                reward.transform.localScale = 0.8221777f * Vector3.one;
                reward.transform.localPosition = new Vector3(0,-0.315f,0);
                break;
            case PartType.Blade:
                lootboxRewardHolder.transform.localRotation = Quaternion.Euler(0.9110001f, -3.444f, -27.675f);
                reward.transform.localRotation = Quaternion.Euler(-180, 0, 0);
                reward.transform.localScale = 0.8221777f * Vector3.one;
                reward.transform.localPosition = new Vector3(0, 0.373f, 0);
                break;
            case PartType.Animal:
                lootboxRewardHolder.transform.localRotation = Quaternion.Euler(1.889f, 171.217f, 27.629f);
                reward.transform.localRotation = Quaternion.identity;
                reward.transform.localScale = Vector3.one * 0.8017505f;
                reward.transform.localPosition = Vector3.zero;
                break;
            case PartType.Top:
                lootboxRewardHolder.transform.localRotation = Quaternion.Euler(0.9110001f, -3.444f, -27.675f);
                reward.transform.localRotation = Quaternion.Euler(-180, 0, 0);
                reward.transform.localScale = 1.5f * Vector3.one;
                reward.transform.localPosition = new Vector3(0, 0.874f,0);
                break;
        }

        S_ItemStats stats = reward.GetComponent<S_ItemStats>();

        if (unlocked)
        {
            if(stats.availableInSeason == Season.None)
                lootboxTrailColorRenderer.sharedMaterial = newPartTrailColor;
            else if (stats.availableInSeason == Season.WinterSeason)
                lootboxTrailColorRenderer.sharedMaterial = xmassTrailColor;
            else if (stats.availableInSeason == Season.Halloween)
                lootboxTrailColorRenderer.sharedMaterial = halloweenTrailColor;
        }
        else
        {
            lootboxTrailColorRenderer.sharedMaterial = duplicatePartTrailColor;
        }

        lootboxRewardName.text = stats.itemName;
        // Unlike the garage, the short description fields go into the placeholders as raw text,
        // not scaled by recharge rate.
        if (stats.shortItemDescription != string.Empty) {
            if (stats.shortItemDescription2 != string.Empty) {
                lootboxDescription.text = string.Format(stats.itemDescription, stats.shortItemDescription, stats.shortItemDescription2);
            } else {
                lootboxDescription.text = string.Format(stats.itemDescription, stats.shortItemDescription);
            }
        } else {
            lootboxDescription.text = stats.itemDescription;
        }

        lootboxBottom.FadeOut();
        lootboxTop1.FadeOut();

        // Gives the opening animation time to play before the follow-up buttons appear.
        yield return new WaitForSeconds(5f);

        lootboxBottom.FadeIn();
        lootboxTop2.FadeIn();
        if (DataManager.player.Lootboxes > 0) {
            lootboxButtonOpen.gameObject.SetActive(true);
            lootboxWatchVideoAd.gameObject.SetActive(false);
        } else {
            lootboxBottomOpenAnother.SetActive(false);
            lootboxBottomDone.SetActive(true);
            // With no boxes left, a rewarded video is offered only if one is ready to play.
            if(DataManager.instance.RewardedVideoReady())
                lootboxWatchVideoAd.FadeIn();
        }

    }
    /// <summary>
    /// Fades the reward out, waits behind the fade canvas, then triggers "Close" and shows the
    /// box-ready state with fresh counts.
    /// </summary>
    IEnumerator NextLootboxIE() {
        lootboxBottom.FadeOut();
        lootboxTop2.FadeOut();
        lootboxCanvas.FadeOut();

        ShowFadeCanvas();
        yield return new WaitForSeconds(1f);

        
        lootboxHolder.GetComponent<Animator>().SetTrigger("Close");
        HideFadeCanvas();
        lootboxCanvas.FadeIn();
        UpdateLootboxesInfo();
        lootboxTop1.FadeIn();
        lootboxBottom.FadeIn();
        if (DataManager.player.Lootboxes > 0) {
            lootboxButtonOpen.gameObject.SetActive(true);
            lootboxBottomOpenAnother.SetActive(true);
            lootboxBottomDone.SetActive(false);
        }
        else
        {
            lootboxBottomOpenAnother.SetActive(false);
            lootboxBottomDone.SetActive(true);
        }
    }

    /// <summary>
    /// The active canvas decides which ad button to hide: the lootbox one in the room, otherwise
    /// the end-screen one.
    /// </summary>
    public void WatchVideoAd() {

        if (lootboxCanvas.gameObject.activeSelf)
        {
            lootboxWatchVideoAd.FadeOut();
        }
        else
        {
            endVideoAd.FadeOut();
        }
        DataManager.instance.ShowRewardedVideo();

    }

    /// <summary>
    /// In the lootbox room a finished ad grants one box and moves to the next box; elsewhere the
    /// game handler resumes the run.
    /// </summary>
    public void VideoAdComplete() {
        if (lootboxCanvas.gameObject.activeSelf)
        {
            lootboxBottomOpenAnother.SetActive(true);
            DataManager.player.VideoWatched = true;
            DataManager.player.Lootboxes++;
            DataManager.player.TotalLootboxes++;
            DataManager.Save();
            StartCoroutine(NextLootboxIE());
        }
        else
        {
            S_GameHandler.instance.ContinueCounting();
        }
    }

    public void VideoAdCanceled()
    {
        if(lootboxCanvas.gameObject.activeSelf)
            lootboxWatchVideoAd.gameObject.SetActive(false);
        else
            endVideoAd.gameObject.SetActive(false);
    }

    public void ShowEndVideoAd()
    {
        if(DataManager.instance.RewardedVideoReady())
            endVideoAd.FadeIn();
    }
    public void HideEndVideoAd()
    {
        endVideoAd.gameObject.SetActive(false);
    }

    /// <summary>
    /// Leaving the room leads into the garage; OpenGarageIE deactivates lootboxHolder after its
    /// one-second fade.
    /// </summary>
    public void CloseLootbox() {
        lootboxBottom.FadeOut();
        lootboxTop2.FadeOut();
        lootboxCanvas.FadeOut();
        lootboxHolder.GetComponent<Animator>().SetTrigger("Close");
        StartCoroutine(OpenGarageIE());
    }
    #endregion

    /// <summary>
    /// For each part type it takes the best value of each stat over all parts, then adds the four
    /// results. Stats are maximised separately, so the best hit points and the best speed may come
    /// from different parts: maxima of 3, 2, 1 and 0 give a hit-point ceiling of 6.
    /// </summary>
    private void CalculateMaxStats() {
        BladeStats tempStats = new BladeStats();

        maxStats = new BladeStats();
        for(int i = 0; i < S_PrefabManager.instance.GetUpgradesLen(PartType.Bottom); i++) {
            S_ItemStats stats = S_PrefabManager.instance.GetPart(PartType.Bottom, i).GetComponent<S_ItemStats>();
            tempStats.hitPoints = Mathf.Max(stats.stats.hitPoints, tempStats.hitPoints);
            tempStats.rechargeRate = Mathf.Max(stats.stats.rechargeRate, tempStats.rechargeRate);
            tempStats.steering = Mathf.Max(stats.stats.steering, tempStats.steering);
            tempStats.topSpeed = Mathf.Max(stats.stats.topSpeed, tempStats.topSpeed);
        }
        maxStats.hitPoints += tempStats.hitPoints;
        maxStats.rechargeRate += tempStats.rechargeRate;
        maxStats.steering += tempStats.steering;
        maxStats.topSpeed += tempStats.topSpeed;

        tempStats = new BladeStats();
        for (int i = 0; i < S_PrefabManager.instance.GetUpgradesLen(PartType.Blade); i++) {
            S_ItemStats stats = S_PrefabManager.instance.GetPart(PartType.Blade, i).GetComponent<S_ItemStats>();
            tempStats.hitPoints = Mathf.Max(stats.stats.hitPoints, tempStats.hitPoints);
            tempStats.rechargeRate = Mathf.Max(stats.stats.rechargeRate, tempStats.rechargeRate);
            tempStats.steering = Mathf.Max(stats.stats.steering, tempStats.steering);
            tempStats.topSpeed = Mathf.Max(stats.stats.topSpeed, tempStats.topSpeed);
        }
        maxStats.hitPoints += tempStats.hitPoints;
        maxStats.rechargeRate += tempStats.rechargeRate;
        maxStats.steering += tempStats.steering;
        maxStats.topSpeed += tempStats.topSpeed;

        tempStats = new BladeStats();
        for (int i = 0; i < S_PrefabManager.instance.GetUpgradesLen(PartType.Top); i++) {
            S_ItemStats stats = S_PrefabManager.instance.GetPart(PartType.Top, i).GetComponent<S_ItemStats>();
            tempStats.hitPoints = Mathf.Max(stats.stats.hitPoints, tempStats.hitPoints);
            tempStats.rechargeRate = Mathf.Max(stats.stats.rechargeRate, tempStats.rechargeRate);
            tempStats.steering = Mathf.Max(stats.stats.steering, tempStats.steering);
            tempStats.topSpeed = Mathf.Max(stats.stats.topSpeed, tempStats.topSpeed);
        }
        maxStats.hitPoints += tempStats.hitPoints;
        maxStats.rechargeRate += tempStats.rechargeRate;
        maxStats.steering += tempStats.steering;
        maxStats.topSpeed += tempStats.topSpeed;

        tempStats = new BladeStats();
        for (int i = 0; i < S_PrefabManager.instance.GetUpgradesLen(PartType.Animal); i++) {
            S_ItemStats stats = S_PrefabManager.instance.GetPart(PartType.Animal, i).GetComponent<S_ItemStats>();
            tempStats.hitPoints = Mathf.Max(stats.stats.hitPoints, tempStats.hitPoints);
            tempStats.rechargeRate = Mathf.Max(stats.stats.rechargeRate, tempStats.rechargeRate);
            tempStats.steering = Mathf.Max(stats.stats.steering, tempStats.steering);
            tempStats.topSpeed = Mathf.Max(stats.stats.topSpeed, tempStats.topSpeed);
        }
        maxStats.hitPoints += tempStats.hitPoints;
        maxStats.rechargeRate += tempStats.rechargeRate;
        maxStats.steering += tempStats.steering;
        maxStats.topSpeed += tempStats.topSpeed;
    }

    public void RestartProgressButton()
    {
        settingsCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
        restartCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
    }
    public void ReturnToSettings()
    {
        restartCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
        settingsCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
    }
    /// <summary>
    /// Full reset: unlike DeleteSavedGames, it reloads scene 0 so every object starts again.
    /// </summary>
    public void RestartProgress()
    {
        DataManager.DeleteSavedGame();
        SceneManager.LoadScene(0);
    }
    public void UpdateDashIconCooldown(float value)
    {
        // Clamped so values outside 0 to 1 can't overfill or invert the cooldown ring.
        dashCooldownImage.fillAmount = Mathf.Clamp01(value);
    }

    public void DashUsed()
    {
        dashAnimator.SetBool("Ready", false);
    }
    public void DashReady()
    {
        dashAnimator.SetBool("Ready", true);
    }

    /// <summary>
    /// Turned off at once, not faded; ShowDash brings it back with a fade.
    /// </summary>
    public void HideDash()
    {
        dashAnimator.gameObject.SetActive(false);
    }

    public void ShowDash()
    {
        dashAnimator.GetComponent<S_GUIFadeInOut>().FadeIn();
    }


    /// <summary>
    /// The panel fades out after half a second while its first child fades at once, the reverse of
    /// the order in ShowMainMenu; the saved flag stops the intro from showing again.
    /// </summary>
    public void HideWinterIntro()
    {
        winterSeasonInfo.FadeOutWithDelay(0.5f);
        winterSeasonInfo.transform.GetChild(0).GetComponent<S_GUIFadeInOut>().FadeOut();
        DataManager.player.XmassWelcomeSeen1 = true;
        DataManager.Save();
    }

    public void HideHalloweenIntro()
    {
        halloweenSeasonInfo.FadeOutWithDelay(0.5f);
        halloweenSeasonInfo.transform.GetChild(0).GetComponent<S_GUIFadeInOut>().FadeOut();
        DataManager.player.HalloweenWelcomeSeen1 = true;
        DataManager.Save();
    }
}
