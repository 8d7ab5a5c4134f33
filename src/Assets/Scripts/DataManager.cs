/*
 * Keeps the one static player profile and the services around it. The first instance to wake
 * becomes the shared instance, sets the screen once per process and picks a seasonal theme from
 * the date; any later copy saves and destroys itself. Start loads the profile from a binary file
 * in persistent storage and respawns the game. Two seconds later it signs in to Google Play Games
 * and sets up a rewarded-video ad, which is requested again three seconds after each failure,
 * close or reward. The XP, level, lootbox and unlock methods all change the static player, and
 * AddXP and UnlockAllUpgrades write it back through Save.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.UI;
using GoogleMobileAds.Api;


public class DataManager : MonoBehaviour {

    //Instance of DataManager
    public static DataManager instance;

    // Save Game location in the device
    private static string sgLoc = "/bbsg.gd";


    /// <summary>
    /// Static, so it outlives this component; the resolution and frame-rate setup in Awake runs
    /// once per process.
    /// </summary>
    private static bool firstLoad = true;

    //Current player game data
    public static PlayerData player;

    //ADS
    //Google Ads
    private InterstitialAd interstitial;

    //Version updates
    private string appVersion;

    [Header("Debug")]
    public bool overrideSeason;
    public Season debugSeason;

    //Cross Promotion Data
    private Action cpsLoaded;
    private string cpsLink;
    private string cpsImageUrl;
    private Texture2D cpsImage;

    private RewardBasedVideoAd rewardBasedVideo;
    public static Season season;

    //FPS Counter
    public S_FPS fpsCounter;

    //Cloud syncing
    private bool savingOnline;
    private bool cloudSyncInProgress;
    private DateTime lastSaveAt;
    private List<string> saveLoadQueue;
    private static string onlineSaveName = "blade_bouncer_save";

    void Awake()
    {
        if (!instance)
        {
            saveLoadQueue = new List<string>(2);
            lastSaveAt = DateTime.Now;
            appVersion = Application.version;
            instance = this;
            if (firstLoad)
            {
                // For example, a 1080x1920 screen gives an aspect of 0.5625, so it is set to
                // 720x1280 fullscreen; screens within 720x1280 keep their size.
                float aspectRatio = (float)Screen.width / Screen.height;
                if(Screen.width > 720 || Screen.height > 1280)
                    Screen.SetResolution(Mathf.RoundToInt(1280 * aspectRatio), 1280, true);
                Application.targetFrameRate = 60;
                firstLoad = false;
            }

            DateTime now = DateTime.Now;
            season = Season.Offseason;
            // Ranges are inclusive: 15 December to 15 January is winter and 15 October to 15
            // November is Halloween, otherwise Offseason. The debug override applies after the
            // date check.
            if ((now.Month == 12 && now.Day >= 15) || ((now.Month == 1) && (now.Day <= 15)))
            {
                season = Season.WinterSeason;
            }
            else if ((now.Month == 10 && now.Day >= 15) || ((now.Month == 11) && (now.Day <= 15)))
            {
                season = Season.Halloween;
            }
            if (overrideSeason)
                season = debugSeason;
        }
        else
        {
            // A duplicate writes the current static player to disk before it destroys its own
            // GameObject, which leaves the existing instance in charge.
            Save();
            Destroy(this.gameObject);
            return;
        }
    }
    
    void Start()
    {
        // These defaults stay only if Load finds no file, and then Load writes them to disk.
        player = new PlayerData();
        Load();

        S_GameHandler.instance.Respawn();

        StartCoroutine("StartIE");
    }

    private IEnumerator StartIE()
    {
        // Sign-in and ad setup wait two seconds after Start.
        yield return new WaitForSeconds(2);

        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();
        // The sign-in result is ignored.
        Social.localUser.Authenticate((bool success) => {
        });


        // Initialize the Google Mobile Ads SDK.
        MobileAds.Initialize("YOUR_ADMOB_APP_ID");

        // Get singleton reward based video ad reference.
        this.rewardBasedVideo = RewardBasedVideoAd.Instance;

        // Called when an ad request has successfully loaded.
        this.rewardBasedVideo.OnAdLoaded += OnRewardedVideoLoaded;
        // Called when an ad request failed to load.
        this.rewardBasedVideo.OnAdFailedToLoad += OnRewardedVideoFailedToLoad;
        // Called when an ad is shown.
        this.rewardBasedVideo.OnAdOpening += OnRewardedVideoOpening;
        // Called when the ad starts to play.
        this.rewardBasedVideo.OnAdStarted += OnRewardedVideoStarted;
        // Called when the ad is closed.
        this.rewardBasedVideo.OnAdClosed += OnRewardedVideoClosed;
        // Called when the user should be rewarded for watching a video.
        this.rewardBasedVideo.OnAdRewarded += OnRewardedVideoComplete;
        // Called when the ad causes the user to leave the application.
        this.rewardBasedVideo.OnAdLeavingApplication += OnRewardedVideoQuit;

        StartCoroutine(DelayedVideoRequest());
    }

    private IEnumerator DelayedVideoRequest()
    {
        // Failure, close and reward all come here, so a new rewarded ad is requested three seconds
        // after each.
        yield return new WaitForSeconds(3);
        RequestRewardBasedVideo();
    }

    public void RequestInterstitial()
    {
        // Each call builds a new interstitial that replaces the previous reference.
        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        // Create an interstitial.
        this.interstitial = new InterstitialAd(adUnitId);

        AdRequest request;
        // Create an empty ad request.
        if (player.Collectdata)
        {
            request = new AdRequest.Builder()
            .Build();
        }
        else
        {
            request = new AdRequest.Builder()
            .AddExtra("npa", "1")
            .Build();
        }
        // Load the interstitial with the request.
        this.interstitial.LoadAd(request);
    }
    
    void RequestRewardBasedVideo()
    {
        // Skips the request while a loaded ad is waiting to be shown, so extra delayed requests do
        // not reload it.
        if (rewardBasedVideo != null && rewardBasedVideo.IsLoaded())
            return;
        string adUnitId = "YOUR_REWARDED_VIDEO_AD_UNIT_ID";
        print("Video requested");
        
        // Create an empty ad request.
        AdRequest request;
        if (player.Collectdata)
        {
            request = new AdRequest.Builder()
            .Build();
        }
        else
        {
            request = new AdRequest.Builder()
            .AddExtra("npa", "1")
            .Build();
        }
        
        // Load the rewarded video ad with the request.
        this.rewardBasedVideo.LoadAd(request, adUnitId);
    }
    public void OnRewardedVideoLoaded(object sender, EventArgs args)
    {
        print("video loaded");
    }

    public void OnRewardedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("video failed to load");
        // Retries every three seconds for as long as loading keeps failing.
        StartCoroutine(DelayedVideoRequest());
    }

    public void OnRewardedVideoOpening(object sender, EventArgs args)
    {
        print("video opening");
    }

    public void OnRewardedVideoStarted(object sender, EventArgs args)
    {
        print("video started");
    }

    public void OnRewardedVideoClosed(object sender, EventArgs args)
    {
        print("video closed");
        StartCoroutine(DelayedVideoRequest());
    }

    public void OnRewardedVideoComplete(object sender, Reward args)
    {
        print("video complete");
        // The GUI manager grants the reward, and a new ad is then requested.
        S_GUIManager.instance.VideoAdComplete();

        StartCoroutine(DelayedVideoRequest());
    }

    public void OnRewardedVideoQuit(object sender, EventArgs args)
    {
        print("video closed due to quit");
    }

    public string AppVersion
    {
        get
        {
            return appVersion;
        }

        set
        {
            appVersion = value;
        }
    }

    /// <summary>
    /// Returns false without showing anything when no ad has loaded.
    /// </summary>
    public bool ShowRewardedVideo()
    {
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
            return true;
        }
        return false;
    }

    public bool RewardedVideoReady()
    {
        return rewardBasedVideo.IsLoaded();
    }

    public void ShowInterstitial()
    {
        // Stays null until RequestInterstitial has run, and then nothing is shown.
        if (interstitial != null)
        {
            interstitial.Show();
        }
    }


    /// <summary>
    /// Grants the XP earned in a finished run
    /// </summary>
    /// <param name="time"></param>
    /// <param name="enemiesKilled"></param>
    /// <returns>int[0] = startXP  int[1] = time xp  int[2] = enemies xp</returns>
    public int[] CalculateXPS(float time, int enemiesKilled)
    {
        // For example, time 45.7 and 10 kills give [XP before the run, 45, 20], and 65 XP is
        // added.
        int[] returnVal = new int[3];
        returnVal[0] = player.XP;
        returnVal[1] = Mathf.FloorToInt(time);
        returnVal[2] = enemiesKilled * 2;
        AddXP(returnVal[1] + returnVal[2]);
        return returnVal;
    }

    public void AddXP(int amount)
    {
        player.XP += amount;

        // The test is strictly greater, so XP equal to the requirement does not level up. For
        // example, at level 1 with 30 XP, adding 65 gives 95, which is more than 40, leaving 55 at
        // level 2. That is not more than 60, so the loop stops.
        while(player.XP > GetRequiredXP(player.Level))
        {
            player.XP -= GetRequiredXP(player.Level);
            player.Level++;
            // Each level gained grants one lootbox and clears VideoWatched.
            player.Lootboxes++;
            player.TotalLootboxes++;
            player.VideoWatched = false;

            // The thresholds are nested, and every level-up past a threshold reports full progress
            // for it and each lower one again.
            if (player.TotalLootboxes >= 5)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_LOOTBOXES_5", 100, (bool success) =>
                {

                });
                if (player.TotalLootboxes >= 20)
                {
                    Social.ReportProgress("ACHIEVEMENT_ID_LOOTBOXES_20", 100, (bool success) =>
                    {

                    });
                    if (player.TotalLootboxes >= 50)
                    {
                        Social.ReportProgress("ACHIEVEMENT_ID_LOOTBOXES_50", 100, (bool success) =>
                        {

                        });
                        if (player.TotalLootboxes >= 100)
                        {
                            Social.ReportProgress("ACHIEVEMENT_ID_LOOTBOXES_100", 100, (bool success) =>
                            {

                            });

                        }
                    }
                }
            }
        }
        Save();
    }

    public static int GetRequiredXP(int level)
    {
        // Level 1 needs 40 and level 13 needs 280. From level 14 the cap holds it at 300.
        int xp = 20 + (20 * level);
        if (xp > 300)
            xp = 300;
        return xp;
    }

    public bool HasItem(PartType type, int index)
    {
        // The index must lie within the chosen array. Any other part type returns false.
        switch (type)
        {
            case PartType.Bottom:
                if (player.BottomUpgrades[index])
                    return true;
                break;
            case PartType.Blade:
                if (player.BladesUpgrades[index])
                    return true;
                break;
            case PartType.Top:
                if (player.TopsUpgrades[index])
                    return true;
                break;
            case PartType.Animal:
                if (player.AnimalUpgrades[index])
                    return true;
                break;
        }
        return false;
    }

    public bool UnlockUpgrade(PartType type, int index)
    {
        // Returns true only when the part was not owned before. It does not save, so callers must
        // call Save.
        switch (type)
        {
            case PartType.Bottom:
                if (!player.BottomUpgrades[index])
                {
                    player.BottomUpgrades[index] = true;
                    return true;
                }
                break;
            case PartType.Blade:
                if (!player.BladesUpgrades[index])
                {
                    player.BladesUpgrades[index] = true;
                    return true;
                }
                break;
            case PartType.Top:
                if (!player.TopsUpgrades[index])
                {
                    player.TopsUpgrades[index] = true;
                    return true;
                }
                break;
            case PartType.Animal:
                if (!player.AnimalUpgrades[index])
                {
                    player.AnimalUpgrades[index] = true;
                    return true;
                }
                break;
        }
        return false;
    }
    
    /// <summary>
    /// Goes through every index of all four arrays, then saves once at the end.
    /// </summary>
    public void UnlockAllUpgrades()
    {
        for(int i = 0; i < player.AnimalUpgrades.Length; i++)
        {
            UnlockUpgrade(PartType.Animal, i);
        }
        for (int i = 0; i < player.BladesUpgrades.Length; i++)
        {
            UnlockUpgrade(PartType.Blade, i);
        }
        for (int i = 0; i < player.BottomUpgrades.Length; i++)
        {
            UnlockUpgrade(PartType.Bottom, i);
        }
        for (int i = 0; i < player.TopsUpgrades.Length; i++)
        {
            UnlockUpgrade(PartType.Top, i);
        }
        Save();
    }


    /// <summary>
    /// Returns the parts to unlock from the lootbox
    /// </summary>
    /// <returns>Returns array of Ints 0 = PartType using enum.  1 = Parts specific part index</returns>
    public int[] GenerateLootbox()
    {
        // Until blade 1 is owned, every lootbox gives that blade; after that the prefab manager
        // picks a random part. Either way the result is [part type as int, part index].
        if (player.BladesUpgrades[1])
        {
            return S_PrefabManager.instance.GetRandomPart();
        }
        else
        {
            int[] returnVal = new int[2];
            returnVal[0] = (int)PartType.Blade;
            returnVal[1] = 1;
            return returnVal;
        }
    }






    //Saving and Loading Functions
    public static void Save()
    {
        BinaryFormatter bf = new BinaryFormatter();
        // File.Create truncates any existing save, so the file always holds only the latest
        // player.
        FileStream file = File.Create(Application.persistentDataPath + sgLoc);

        bf.Serialize(file, player);
        file.Close();
    }

    public static void Load()
    {
        if (File.Exists(Application.persistentDataPath + sgLoc))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + sgLoc, FileMode.Open);
            try
            {
                // The cast expects the file to hold a serialized PlayerData.
                player = (PlayerData)bf.Deserialize(file);
                file.Close();
            }
            catch
            {
                // A file that cannot be read is closed and deleted. DeleteSavedGame then resets
                // the player and calls Load, which finds no file and saves the defaults.
                file.Close();
                DeleteSavedGame();
            }

            // A loaded profile with a level below 1 or any null upgrade array is thrown away in
            // the same way.
            if (player.Level < 1 || player.BottomUpgrades == null || player.BladesUpgrades == null || player.TopsUpgrades == null || player.AnimalUpgrades == null)
            {
                DeleteSavedGame();
            }
        }
        else
        {
            // With no save file, the current player is written out so the file exists from then
            // on.
            Save();
        }
    }

    void ReadFromLoad()
    {
    }

    /// <summary>
    /// Deletes the saved game from the device
    /// </summary>
    public static void DeleteSavedGame()
    {
        // Does nothing when there is no file, so the player in memory is not reset in that case.
        if (File.Exists(Application.persistentDataPath + sgLoc))
        {
            File.Delete(Application.persistentDataPath + sgLoc);
            player = new PlayerData();
            Load();
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            // Losing focus freezes game time. Regaining it restores normal speed only when the
            // game handler is not paused, so a paused game stays frozen.
            Time.timeScale = 0;
        }
        else if (!S_GameHandler.instance.Paused)
        { 
            Time.timeScale = 1;
        }
    }
}
