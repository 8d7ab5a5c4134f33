/*
 * Holds one player's saved state: settings toggles, counters such as high score and deaths,
 * progression (level, XP, lootboxes), four flag arrays with equipped slots, and flags for one-time
 * screens and policy consent. Each private field is reached through a plain get/set property with
 * no checks, so other code reads and writes it directly. The constructor sets fresh-game defaults.
 * AddStats resets only the progression and graphics subset, and leaves settings, scores and
 * consent untouched. GetUpgrades picks one of the four flag arrays by part type.
 */
using UnityEngine;

[System.Serializable]
public class PlayerData
{
    /// <summary>
    /// The constructor does not assign this, so it starts false; the same holds for collectdata,
    /// acceptedPolicy and halloweenWelcomeSeen1.
    /// </summary>
    bool crashedForFirstTime;
    float highScore = 0;
    int numberOfDeaths = 0;
    bool music = true, sound = true, effects = true;
    bool showCps;
    /// <summary>
    /// Starts at 10; inside this class only the ShowRateTries setter changes it.
    /// </summary>
    int showRateTries = 10;
    bool rated;
    int enemiesCrashed = 0;
    bool firstLogIn;
    bool bloom = true, aO = true;
    bool collectdata;

    int playerLevel, xp, lootboxes;
    /// <summary>
    /// Each array gets 25 flags and starts with only index 0 set true.
    /// </summary>
    bool[] bottomsUpgrades, bladesUpgrades, topsUpgrades, animalUpgrades;

    /// <summary>
    /// Four ints, all zero after construction or AddStats.
    /// </summary>
    int[] equippedItems;

    int totalLootboxes;
    bool xmassWelcomeSeen1;

    /// <summary>
    /// Repeats the field initializers and also allocates the arrays, sets firstLogIn false and sets
    /// newControls true; without it the array fields would stay null.
    /// </summary>
    public PlayerData()
    {
        highScore = 0;
        numberOfDeaths = 0;
        music = true;
        sound = true;
        effects = true;
        showCps = false;
        showRateTries = 10;
        rated = false;
        enemiesCrashed = 0;

        firstLogIn = false;

        bloom = true;
        aO = true;

        playerLevel = 1;
        xp = 0;
        lootboxes = 0;

        bottomsUpgrades = new bool[25];
        bladesUpgrades = new bool[25];
        topsUpgrades = new bool[25];
        animalUpgrades = new bool[25];
        // A chained assignment sets index 0 of all four arrays in one statement; the other 24
        // entries stay false.
        bottomsUpgrades[0] = bladesUpgrades[0] = topsUpgrades[0] = animalUpgrades[0] = true;

        equippedItems = new int[4];

        // videoWatched and newControls are declared further down the class, which C# allows.
        videoWatched = false;

        totalLootboxes = 0;

        xmassWelcomeSeen1 = false;

        newControls = true;
    }
    /// <summary>
    /// Resets graphics options and progression to the constructor's values, allocating new arrays
    /// so references held elsewhere keep the old contents; high score, deaths, sound settings,
    /// consent and seasonal flags keep their current values.
    /// </summary>
    public void AddStats()
    {
        bloom = true;
        aO = true;

        playerLevel = 1;
        xp = 0;
        lootboxes = 0;

        bottomsUpgrades = new bool[25];
        bladesUpgrades = new bool[25];
        topsUpgrades = new bool[25];
        animalUpgrades = new bool[25];
        bottomsUpgrades[0] = bladesUpgrades[0] = topsUpgrades[0] = animalUpgrades[0] = true;

        equippedItems = new int[4];

        videoWatched = false;
        totalLootboxes = 0;
    }
    public bool Music
    {
        get { return music; }
        set { music = value; }
    }
    public bool Sound
    {
        get { return sound; }
        set { sound = value; }
    }
    public bool CrashedForFirstTime
    {
        get { return crashedForFirstTime; }
        set { crashedForFirstTime = value; }
    }
    public float HighScore
    {
        get { return highScore; }
        set { highScore = value; }
    }
    public bool Effects
    {
        get { return effects; }
        set { effects = value; }
    }
    public int NumberOfDeaths
    {
        get { return numberOfDeaths; }
        set { numberOfDeaths = value; }
    }
    public bool ShowCps
    {
        get { return showCps; }
        set { showCps = value; }
    }
    public int ShowRateTries
    {
        get { return showRateTries; }
        set { showRateTries = value; }
    }
    public bool Rated
    {
        get { return rated; }
        set { rated = value; }
    }
    public int EnemiesCrashed
    {
        get { return enemiesCrashed; }
        set { enemiesCrashed = value; }
    }
    public bool FirstLogIn
    {
        get { return firstLogIn; }
        set { firstLogIn = value; }
    }

    public bool Bloom
    {
        get { return bloom; }
        set { bloom = value; }
    }
    public bool AO
    {
        get { return aO; }
        set { aO = value; }
    }
    public int Level
    {
        get { return playerLevel; }
        set { playerLevel = value; }
    }
    public int XP
    {
        get { return xp; }
        set { xp = value; }
    }
    public int Lootboxes
    {
        get { return lootboxes; }
        set { lootboxes = value; }
    }
    public bool[] BottomUpgrades
    {
        get { return bottomsUpgrades; }
        set { bottomsUpgrades = value; }
    }
    bool videoWatched;
    public bool VideoWatched
    {
        get { return videoWatched; }
        set { videoWatched = value; }
    }

    public bool[] BladesUpgrades
    {
        get { return bladesUpgrades; }
        set { bladesUpgrades = value; }
    }
    public bool[] TopsUpgrades
    {
        get { return topsUpgrades; }
        set { topsUpgrades = value; }
    }
    public bool[] AnimalUpgrades
    {
        get { return animalUpgrades; }
        set { animalUpgrades = value; }
    }
    public int TotalLootboxes
    {
        get { return totalLootboxes; }
        set { totalLootboxes = value; }
    }
    public bool XmassWelcomeSeen1
    {
        get { return xmassWelcomeSeen1; }
        set { xmassWelcomeSeen1 = value; }
    }
    public int[] EquippedItems
    {
        get { return equippedItems; }
        set { equippedItems = value; }
    }
    public bool Collectdata
    {
        get { return collectdata; }
        set { collectdata = value; }
    }

    /// <summary>
    /// Returns the live array rather than a copy, so setting a flag on the result changes this
    /// player's data directly.
    /// </summary>
    public bool[] GetUpgrades(PartType type)
    {
        switch (type)
        {
            case PartType.Animal:
                return animalUpgrades;
            case PartType.Blade:
                return bladesUpgrades;
            case PartType.Bottom:
                return bottomsUpgrades;
            case PartType.Top:
                return topsUpgrades;
        }
        // Any PartType value not matched above falls back to the blades array.
        return bladesUpgrades;
    }


    /// <summary>
    /// The constructor does not set this, so it starts as TimeSpan.Zero.
    /// </summary>
    System.TimeSpan timeSpan;

    public System.TimeSpan TimeSpan
    {
        get
        {
            return timeSpan;
        }

        set
        {
            timeSpan = value;
        }
    }

    bool halloweenWelcomeSeen1;

    public bool HalloweenWelcomeSeen1
    {
        get
        {
            return halloweenWelcomeSeen1;
        }

        set
        {
            halloweenWelcomeSeen1 = value;
        }
    }

    public bool NewControls
    {
        get
        {
            return newControls;
        }

        set
        {
            newControls = value;
        }
    }
    bool newControls;

    bool acceptedPolicy;
    public bool AcceptedPolicy
    {
        get { return acceptedPolicy; }
        set { acceptedPolicy = value; }
    }
}
