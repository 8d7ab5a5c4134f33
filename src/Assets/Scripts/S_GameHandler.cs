/*
 * Runs the game session as a scene singleton. Respawn builds either an endless streamed world or a
 * six-player arena, StartGame resets the run counters, Update advances score, spawns chasing
 * enemies and recycles terrain, and PlayerDead ends the run with rewards and ads. Terrain is a 3x3
 * window (worldSegments) of pooled prefab instances (spawnedSegments), which InstantiateSegments
 * shifts by one row or column whenever the player's 100-unit cell changes. The rebuild coroutines
 * fade, call DestroyObjects and then Respawn in that order, so the old enemies, player and SFX are
 * gone before new ones appear. Pause sets timeScale to zero, and the callers that wait on
 * WaitForSeconds undo it first.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class S_GameHandler : MonoBehaviour
{

    /// <summary>
    /// Singleton set in Awake; any later duplicate destroys its own GameObject.
    /// </summary>
    public static S_GameHandler instance;
    public Material[] possibleMaterialColors;
    public S_XPBar xpBar;
    public S_PlayerController player;
    public bool spawnEnemies = true;
    /// <summary>
    /// Player's current grid cell on x and z, from floor((pos - 50) / 100); see Update.
    /// </summary>
    int playerx, playery;
    /// <summary>
    /// Cell change since the last grid shift; InstantiateSegments consumes and zeroes these.
    /// </summary>
    int deltax, deltay;
    /// <summary>
    /// Seconds survived in endless mode; Update adds Time.deltaTime while a run is active.
    /// </summary>
    float score;
    
    /// <summary>
    /// Enemies spawned this run; it drives both spawn pacing and which enemy prefabs may appear.
    /// </summary>
    int totalEnemies;
    int coinsPickedUp;
    bool ingame;
    public Text scoreText;

    /// <summary>
    /// worldSize x worldSize grid of random S_Chunk entries, rebuilt by each non-arena Respawn.
    /// </summary>
    S_Chunk[][] segments;
    /// <summary>
    /// Current 3x3 terrain window, indexed [x column][z row], with column 0 and row 0 lowest.
    /// </summary>
    GameObject[][] worldSegments;
    bool worldInstantiated;

    /// <summary>
    /// Enemy cars and arena bots created by this handler; cleared by DestroyObjects and by
    /// non-arena Respawn.
    /// </summary>
    List<GameObject> enemies;
    public int worldSize = 10;
    int trails;

    /// <summary>
    /// Terrain pool with three instances per TerrainSegments prefab, prefab k at slots 3k..3k+2;
    /// created once and reused across respawns.
    /// </summary>
    GameObject[] spawnedSegments;
    bool pause;

    float min, max;

    /// <summary>
    /// Runs started since the last interstitial; StartGame raises it and PlayerDead may reset it.
    /// </summary>
    int tries;

    int enemiesDestroyed;

    /// <summary>
    /// XP offered by the end-screen video ad, applied by ContinueCounting.
    /// </summary>
    int bonusAmount;

    
    
    private void Awake()
    {

        //singleton
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        enemies = new List<GameObject>();
    }

    // Use this for initialization
    void Start()
    {
        if(DataManager.player.CrashedForFirstTime){
            Analytics.CustomEvent("returning_user", new Dictionary<string, object>{
                {"app_version",DataManager.instance.AppVersion}
            });
        }
        // Pool of ten explosion effects, created inactive up front so ShowDeerExplosion only has
        // to reactivate one.
        deerExplosions = new S_VFX[10];
        for (int i = 0; i < deerExplosions.Length; i++)
        {
            GameObject explosion= Instantiate(S_PrefabManager.instance.deerExplosionVFX, transform.position, Quaternion.identity);
            deerExplosions[i]= explosion.GetComponent<S_VFX>();
            explosion.SetActive(false);
        }
    }
    /// <summary>
    /// Tears down a run. Terrain is only deactivated so the pool can be reused, while enemies, the
    /// player and SFX-tagged objects are destroyed. player must still be set, since its GameObject
    /// is destroyed without a check.
    /// </summary>
    public void DestroyObjects()
    {
        
        //remove segments
        if (worldSegments != null)
        {
            for (int j = 0; j < worldSegments.Length; j++)
            {
                for (int i = 0; i < worldSegments[j].Length; i++)
                {
                    worldSegments[j][i].SetActive(false);
                }
            }
        }
        for (int i = 0; i < enemies.Count; i++)
        {
            Destroy(enemies[i]);
        }
        enemies.Clear();

        Destroy(player.gameObject);
        // Clears the controller's static reference so the next spawned player can take it.
        S_PlayerController._instance = null;
        player = null;
        ingame = false;
        foreach (GameObject item in GameObject.FindGameObjectsWithTag("SFX"))
        {
            Destroy(item);
        }
        System.GC.Collect();
    }

    /// <summary>
    /// Spawns a new player at this object's position lifted 1.1 units, builds either the streamed
    /// world or the arena, and points the camera at the player. Call this after DestroyObjects so
    /// the old player and enemies are already gone.
    /// </summary>
    public void Respawn()
    { 
        //spawn player
        player = Instantiate(S_PrefabManager.instance.playerPrefab, transform.position + Vector3.up * 1.1f, Quaternion.identity).GetComponent<S_PlayerController>();
        if (!IsArena)
        {
            // StartGame runs after Respawn, so tries is 1 here while the second run after a reset
            // is being prepared.
            if (tries == 1)
            {
                DataManager.instance.RequestInterstitial();
            }
            ingame = false;
            //generate segments
            segments = new S_Chunk[worldSize][];

            for (int j = 0; j < worldSize; j++)
            {
                segments[j] = new S_Chunk[worldSize];

                for (int i = 0; i < worldSize; i++)
                {
                    // Each chunk gets a random prefab index and a rotation step from 0 to 3.
                    segments[j][i] = new S_Chunk(UnityEngine.Random.Range(0, S_PrefabManager.instance.TerrainSegments.Length), UnityEngine.Random.Range(0, 4));
                }
            }

            //remove enemies
            for (int i = 0; i < enemies.Count; i++)
            {
                Destroy(enemies[i]);
            }
            enemies.Clear();

            //remove segments
            if (worldSegments != null)
            {
                for (int j = 0; j < worldSegments.Length; j++)
                {
                    for (int i = 0; i < worldSegments[j].Length; i++)
                    {
                        worldSegments[j][i].SetActive(false);
                    }
                }
            }

            //get world data
            worldSegments = new GameObject[3][];
            worldSegments[0] = new GameObject[3];
            worldSegments[1] = new GameObject[3];
            worldSegments[2] = new GameObject[3];
            // The cell index uses a 50-unit offset: x=149 gives floor(0.99)=0, x=150 gives 1, and
            // x=30 gives -1.
            playerx = Mathf.FloorToInt((player.transform.position.x-50) / 100);
            playery = Mathf.FloorToInt((player.transform.position.z-50) / 100);

            // Makes InstantiateSegments lay out a fresh 3x3 grid around the new cell instead of
            // shifting the old one.
            worldInstantiated = false;

            //setup world
            InstantiateSegments();
        }
        else
        {
            // In the arena, the player takes one of six spawn points at random and faces this
            // object's position.
            int randPos = UnityEngine.Random.Range(0,6);
            player.transform.position=spawnPoints[randPos].position;
            player.transform.rotation=Quaternion.LookRotation(transform.position - spawnPoints[randPos].position);
            player.transform.position += Vector3.up * 1.1f;
            player.WaitForBattle();
            allPlayers = new List<S_PlayerController>(6);
            allPlayers.Add(player);
            S_PlayerController[] allBots = new S_PlayerController[5];
            string[] botNames = S_PrefabManager.instance.GetRandomNNames(5);
            // Bot i uses spawn (randPos + i) % 6, so all six spawns are distinct; with randPos 4
            // the bots use 5, 0, 1, 2 and 3.
            for (int i = 1; i <= 5; i++)
            {
                GameObject bot = Instantiate(S_PrefabManager.instance.playerPrefab, spawnPoints[(randPos + i) % 6].position + Vector3.up * 1.1f, Quaternion.identity);
                bot.transform.rotation=Quaternion.LookRotation(transform.position - spawnPoints[(randPos + i) % 6].position);
                allBots[i-1] = bot.GetComponent<S_PlayerController>();
                allBots[i - 1].WaitForBattle();
                allBots[i - 1].BotName = botNames[i - 1];
                allPlayers.Add(allBots[i - 1]);
                // Bots are tracked in enemies so that DestroyObjects removes them; this branch
                // does not clear enemies itself.
                enemies.Add(bot);
            }
            S_GUIManager.instance.SetupEnemyBars(allBots);
            // Runs only after every bot is in allPlayers, so each bot gets the full roster.
            for (int i = 0; i < 5; i++)
            {
                allBots[i].SetupBot(allPlayers);
            }
            StartCoroutine(ArenaTick());
        }

        //setup camera
        Camera.main.GetComponent<S_CameraController>().target = player.transform;
        foreach (GameObject item in GameObject.FindGameObjectsWithTag("SFX"))
        {
            Destroy(item);
        }
    }

    /// <summary>
    /// Drops a bot from allPlayers; a bot that is not in the list is ignored.
    /// </summary>
    public void BotDead(S_PlayerController bot)
    {
        if (allPlayers.Contains(bot))
        {
            allPlayers.Remove(bot);
        }
    }

    /// <summary>
    /// Holds everyone for one second after spawning, then starts the battle for all players and
    /// marks the game as running.
    /// </summary>
    IEnumerator ArenaTick()
    {
        yield return new WaitForSeconds(1);
        int count = allPlayers.Count;
        for (int i = 0; i < count; i++)
        {
            allPlayers[i].StartBattle();
        }
        ingame = true;
        S_GUIManager.instance.AnimateDrive();
    }

    /// <summary>
    /// Resets the per-run counters and counts the run in tries; the score label shows 0 straight
    /// away.
    /// </summary>
    public void StartGame()
    {
        ingame = true;
        if (DataManager.player.CrashedForFirstTime)
        {
            S_GUIManager.instance.AnimateDrive();
        }
        totalEnemies = 0;
        coinsPickedUp = 0;

        score = 0;
        scoreText.text = "Score: " + Mathf.FloorToInt(score).ToString();

        trails = 0;

        tries++;

        enemiesDestroyed = 0;
    }
    /// <summary>
    /// Counts a kill and forwards it to the player, but only while a player exists, so kills during
    /// teardown are not counted.
    /// </summary>
    public void EnemyDead(Transform enemyTransform)
    {
        if (player != null)
        {
            enemiesDestroyed++;
            player.EnemyDestroyed(enemyTransform);
        }
    }
    public int GetEnemiesDestroyed()
    {
        return enemiesDestroyed;
    }
    /// <summary>
    /// Ends the run once, because the ingame check turns repeat calls into no-ops. It shows the
    /// rate prompt or the end screen, saves, may schedule an interstitial, and works out the XP
    /// rewards and whether to offer the bonus video.
    /// </summary>
    public void PlayerDead()
    {

        if (ingame)
        {
            ingame = false;//stop game
            // The rate prompt appears once NumberOfDeaths has reached ShowRateTries, until the
            // player has rated.
            if (!DataManager.player.Rated && DataManager.player.ShowRateTries <= DataManager.player.NumberOfDeaths)
            {
                S_GUIManager.instance.ShowRateUs();
            }
            else
            {
                S_GUIManager.instance.ShowEndScreenCanvas();
            }
            S_GUIManager.instance.HideIngameCanvas();

            DataManager.Save();
            // Range(2, 4) on ints returns 2 or 3, so the ad fires after the third or fourth run
            // since the last reset.
            if (tries > UnityEngine.Random.Range(2, 4))
            {
                tries = 0;
                StartCoroutine("DelayedAddShow");
            }

            //generate xp rewards
            int lastLevel = DataManager.player.Level;
            int lastXP = DataManager.player.XP;
            int lastLootboxes = DataManager.player.Lootboxes;
            int[] xpChange=DataManager.instance.CalculateXPS(score,enemiesDestroyed);
            xpBar.StartCounting(xpChange,lastLevel, lastXP,lastLootboxes);
            // The bonus is offered if the gains would push XP past the level requirement, or if
            // score exceeds 40. For example, required 100, XP 70 and gains of 20 + 15 give 105 >
            // 100. bonusAmount is then the two gains summed.
            if (DataManager.GetRequiredXP(DataManager.player.Level) < xpChange[1] + xpChange[2] + DataManager.player.XP||score>40)
            {
                S_GUIManager.instance.ShowEndVideoAd();
                bonusAmount = xpChange[1] + xpChange[2];
            }
            else
            {
                S_GUIManager.instance.HideEndVideoAd();
                bonusAmount = 0;
            }
        }
    }
    /// <summary>
    /// Grants the bonus XP stored by PlayerDead and lets the bar animate it; the amount is 0 if no
    /// offer was made.
    /// </summary>
    public void ContinueCounting()
    {
        DataManager.instance.AddXP(bonusAmount);
        xpBar.ContinueCounting(bonusAmount);
    }
    IEnumerator DelayedAddShow()
    {
        yield return new WaitForSeconds(1);
        DataManager.instance.ShowInterstitial();
    }
    /// <summary>
    /// Unpauses first, because the fade waits use scaled time and would never finish at timeScale
    /// 0.
    /// </summary>
    public void EndGame()
    {

        ingame = false;
        if (pause)
        {
            PauseGame();
        }
        S_GUIManager.instance.HideEndScreenCanvas();
        StartCoroutine("EndGameIE");
    }



    /// <summary>
    /// Fades out, swaps the old run for a new one while the screen is covered, then shows the
    /// in-game UI and starts the run.
    /// </summary>
    IEnumerator EndGameIE()
    {
        //show fade canvas
        S_GUIManager.instance.ShowFadeCanvas();
        yield return new WaitForSeconds(0.4f);

        //hide canvas
        S_GUIManager.instance.HideFadeCanvas();

        DestroyObjects();
        Respawn();
        yield return new WaitForSeconds(0.4f);

        S_GUIManager.instance.ShowIngameCanvas();
        StartGame();
    }
    public void RestartGarage(){
        StartCoroutine(RestartGarageIE());
    }
    /// <summary>
    /// Same rebuild as EndGameIE, but without the fade.
    /// </summary>
    IEnumerator RestartGarageIE()
    {
        DestroyObjects();

        Respawn();
        yield return new WaitForSeconds(0.4f);

        S_GUIManager.instance.ShowIngameCanvas();

        StartGame();
    }



    /// <summary>
    /// Handles pause the same way as EndGame, but the rebuilt world waits behind the main menu
    /// without StartGame, so ingame stays false.
    /// </summary>
    public void ReturnToMain()
    {
        ingame = false;
        if (pause)
        {
            PauseGame();
        }
        S_GUIManager.instance.HidePauseCanvas();
        StartCoroutine("ReturnToMainIE");
    }

    IEnumerator ReturnToMainIE()
    {
        //show fade canvas
        S_GUIManager.instance.ShowFadeCanvas();
        yield return new WaitForSeconds(0.4f);

        //hide canvas
        S_GUIManager.instance.HideFadeCanvas();

        DestroyObjects();
        Respawn();
        yield return new WaitForSeconds(0.4f);

        S_GUIManager.instance.ShowMainMenu();
    }


    public void EndGameWithoutRestart()
    {
        StartCoroutine("EndGameWithoutRestartIE");

    }

    /// <summary>
    /// Fades out and tears down without spawning; player stays null afterwards until a Respawn.
    /// </summary>
    IEnumerator EndGameWithoutRestartIE()
    {
        S_GUIManager.instance.ShowFadeCanvas();
        yield return new WaitForSeconds(0.4f);

        DestroyObjects();

    }

    /// <summary>
    /// Each frame in endless mode, advances score and spawns enemies. In any mode, it polls dash
    /// input and, outside the arena, shifts terrain when the player crosses a cell boundary.
    /// </summary>
    void Update()
    {
        if (ingame)
        {
            if (DataManager.player.CrashedForFirstTime&&!IsArena)
            {
                //update score
                score += Time.deltaTime;

                // The threshold is (totalEnemies - 1) * 3 seconds, giving -3, 0, 3, 6 and so on,
                // so the first two enemies come at once and then one about every three seconds.
                if (score > (totalEnemies - 1) * 3 && spawnEnemies)
                {
                    float angle = UnityEngine.Random.value * Mathf.PI * 2;
                    // Enemy type is capped at totalEnemies / 3: enemies 0–2 are type 0, enemies
                    // 3–5 may be type 0 or 1, and so on.
                    int index = Mathf.Clamp(UnityEngine.Random.Range(0, S_PrefabManager.instance.enemies.Length), 0, totalEnemies / 3);

                    // Spawns on a 50-unit circle around the player at a random angle, raised 0.24
                    // units per type index.
                    GameObject enemy = Instantiate(S_PrefabManager.instance.enemies[index], player.transform.position + new Vector3(50 * Mathf.Sin(angle), index * 0.24f, 50 * Mathf.Cos(angle)), Quaternion.identity);

                    enemy.GetComponent<S_EnemyScriptCar>().Target=player.transform;

                    totalEnemies++;

                    enemies.Add(enemy);

                    int colorIndex = UnityEngine.Random.Range(0, possibleMaterialColors.Length);
                    enemy.transform.GetChild(0).GetComponent<TrailRenderer>().material = possibleMaterialColors[colorIndex];
                }

                //update labels
                scoreText.text = "Score: " + Mathf.FloorToInt(score).ToString();
            }
        }
        if (player != null)
        {
            // Dash is a held input: Dash is called every frame between DashStart and DashEnd.
            if (wantToDash)
            {
                player.Dash();
            }
            if (!IsArena)
            {
                //check player location
                if (Mathf.FloorToInt((player.transform.position.x - 50) / 100) != playerx)
                {
                    // Saves the old cell, recomputes it, then stores the difference; a move from
                    // cell 2 to cell 3 gives deltax 1.
                    deltax = playerx;
                    playerx = Mathf.FloorToInt((player.transform.position.x - 50) / 100);
                    deltax = playerx - deltax;
                }

                if (Mathf.FloorToInt((player.transform.position.z - 50) / 100) != playery)
                {
                    deltay = playery;
                    playery = Mathf.FloorToInt((player.transform.position.z - 50) / 100);
                    deltay = playery - deltay;
                }

                if (deltax != 0 || deltay != 0)
                {
                    InstantiateSegments();
                }
            }
        }
    }

    /// <summary>
    /// Maps any integer into 0..worldSize-1. With worldSize 10, -3 becomes 7, -10 becomes 10 and
    /// then 0, and 23 becomes 3.
    /// </summary>
    public int WrapToWorldSize(int value)
    {
        if (value < 0)
        {
            value = worldSize + value % worldSize;
        }
        if (value >= worldSize)
        {
            value %= worldSize;
        }
        return value;
    }
    /// <summary>
    /// Activates the first free pooled instance of the prefab index by checking slots 3*index to
    /// 3*index+2. If all three are in use, it tries the next prefab, wrapping to 0 past the end.
    /// </summary>
    GameObject ActivateTerrainIndex(int index, Vector3 position, Quaternion rotation)
    {
        if (index >= S_PrefabManager.instance.TerrainSegments.Length)
        {
            index = 0;
        }
        for (int i = 0; i < 3; i++)
        {
            if (!spawnedSegments[index * 3 + i].activeSelf)
            {
                spawnedSegments[index * 3 + i].GetComponent<S_Terrain>().Activate(position, rotation);
                return spawnedSegments[index * 3 + i];
            }
        }
        return ActivateTerrainIndex(index + 1, position, rotation);
    }
    /// <summary>
    /// Lays out or shifts the 3x3 terrain window. On the first call after Respawn, it builds the
    /// pool if needed, hides every instance and fills the grid from origin (playerx*100,
    /// playery*100) with offsets 0, 100 and 200. Later calls handle one step per axis: the row or
    /// column leaving the window is hidden, the rest move one slot, and a new random piece fills
    /// the freed edge.
    /// </summary>
    void InstantiateSegments()
    {
        if (!worldInstantiated)
        {
            worldInstantiated = true;
            if (spawnedSegments == null)
            {
                spawnedSegments = new GameObject[3 * S_PrefabManager.instance.TerrainSegments.Length];
                for (int i = 0; i < S_PrefabManager.instance.TerrainSegments.Length; i++)
                {
                    spawnedSegments[i * 3] = Instantiate(S_PrefabManager.instance.TerrainSegments[i], Vector3.zero, Quaternion.identity);
                    spawnedSegments[i * 3 + 1] = Instantiate(S_PrefabManager.instance.TerrainSegments[i], Vector3.zero, Quaternion.identity);
                    spawnedSegments[i * 3 + 2] = Instantiate(S_PrefabManager.instance.TerrainSegments[i], Vector3.zero, Quaternion.identity);
                }
            }

            // Hides all pooled pieces so the fresh grid can use any of them.
            foreach (GameObject item in spawnedSegments)
            {
                item.SetActive(false);
            }
            for (int j = 0; j < 3; j++)
            {
                for (int i = 0; i < 3; i++)
                {
                    Vector3 offset = new Vector3(j * 100, 0, i * 100);
                    //segments
                    worldSegments[j][i] = ActivateTerrainIndex(
                        UnityEngine.Random.Range(0, S_PrefabManager.instance.TerrainSegments.Length), new Vector3(playerx * 100, 0, playery * 100) + offset,
                        Quaternion.Euler(new Vector3(0, 90 * UnityEngine.Random.Range(0, 4), 0)));
                }
            }
        }
        if (deltay > 0)
        {
            worldSegments[0][0].SetActive(false);
            worldSegments[1][0].SetActive(false);
            worldSegments[2][0].SetActive(false);
            for (int j = 0; j < 3; j++)
            {
                worldSegments[j][0] = worldSegments[j][1];
                worldSegments[j][1] = worldSegments[j][2];

                Vector3 offset = new Vector3(j * 100, 0, 200);
                // The z shift runs before the x shift, so it still uses the old column origin,
                // playerx - deltax, to stay aligned with the columns that have not moved yet.
                worldSegments[j][2] = ActivateTerrainIndex(
                    UnityEngine.Random.Range(0, S_PrefabManager.instance.TerrainSegments.Length), new Vector3((playerx - deltax) * 100, 0, playery * 100) + offset,
                    Quaternion.Euler(new Vector3(0, 90 * UnityEngine.Random.Range(0, 4), 0)));
            }
        }
        else if (deltay < 0)
        {
            worldSegments[0][2].SetActive(false);
            worldSegments[1][2].SetActive(false);
            worldSegments[2][2].SetActive(false);
            for (int j = 0; j < 3; j++)
            {
                worldSegments[j][2] = worldSegments[j][1];
                worldSegments[j][1] = worldSegments[j][0];

                Vector3 offset = new Vector3(j * 100, 0, 0);
                worldSegments[j][0] = ActivateTerrainIndex(
                    UnityEngine.Random.Range(0, S_PrefabManager.instance.TerrainSegments.Length), new Vector3((playerx - deltax) * 100, 0, playery * 100) + offset,
                    Quaternion.Euler(new Vector3(0, 90 * UnityEngine.Random.Range(0, 4), 0)));
            }
        }
        if (deltax > 0)
        {
            worldSegments[0][0].SetActive(false);
            worldSegments[0][1].SetActive(false);
            worldSegments[0][2].SetActive(false);
            for (int i = 0; i < 3; i++)
            {
                worldSegments[0][i] = worldSegments[1][i];
                worldSegments[1][i] = worldSegments[2][i];

                Vector3 offset = new Vector3(200, 0, i * 100);
                // The rows were already shifted above, so the new column uses the current playery.
                worldSegments[2][i] = ActivateTerrainIndex(
                    UnityEngine.Random.Range(0, S_PrefabManager.instance.TerrainSegments.Length), new Vector3(playerx * 100, 0, playery * 100) + offset,
                    Quaternion.Euler(new Vector3(0, 90 * UnityEngine.Random.Range(0, 4), 0)));
            }
        }
        else if (deltax < 0)
        {
            worldSegments[2][0].SetActive(false);
            worldSegments[2][1].SetActive(false);
            worldSegments[2][2].SetActive(false);
            for (int i = 0; i < 3; i++)
            {
                worldSegments[2][i] = worldSegments[1][i];
                worldSegments[1][i] = worldSegments[0][i];

                Vector3 offset = new Vector3(0, 0, i * 100);
                worldSegments[0][i] = ActivateTerrainIndex(
                    UnityEngine.Random.Range(0, S_PrefabManager.instance.TerrainSegments.Length), new Vector3(playerx * 100, 0, playery * 100) + offset,
                    Quaternion.Euler(new Vector3(0, 90 * UnityEngine.Random.Range(0, 4), 0)));
            }
        }

        // The deltas are consumed here, so the next shift happens only on a new cell change.
        deltax = 0;
        deltay = 0;
    }


    public bool Ingame
    {
        get { return ingame; }
        set { ingame = value; }
    }

    public bool Paused
    {
        get { return pause; }
    }

    public float Score
    {
        get { return score; }
        set { score = value; }
    }

    public int CoinsPickedUp
    {
        get { return coinsPickedUp; }
        set { coinsPickedUp = value; }
    }

    public int Trails
    {
        get { return trails; }
        set { trails = value; }
    }

    /// <summary>
    /// Toggles pause. Time stops at timeScale 0, and on resume the in-game UI returns only if a run
    /// is active.
    /// </summary>
    public void PauseGame()
    {
        pause = !pause;
        if (pause)
        {
            S_GUIManager.instance.ShowPauseCanvas();
            S_GUIManager.instance.HideIngameCanvas();
            Time.timeScale = 0;
        }
        else
        {
            S_GUIManager.instance.HidePauseCanvas();
            if (ingame)
            {
                S_GUIManager.instance.ShowIngameCanvas();
            }
            Time.timeScale = 1;
        }
    }


    bool wantToDash = false;
    public void DashStart()
    {
        wantToDash = true;
    }
    public void DashEnd()
    {
        wantToDash = false;
    }

    S_VFX[] deerExplosions;
    
    /// <summary>
    /// Plays the first idle explosion from the pool; when all ten are active, nothing is shown.
    /// </summary>
    public void ShowDeerExplosion(Vector3 position){
        for (int i = 0; i < deerExplosions.Length; i++)
        {
            if(!deerExplosions[i].gameObject.activeSelf){
                deerExplosions[i].Setup( position);
                break;
            }
        }
    }
    /// <summary>
    /// Six arena spawn points, which Respawn indexes modulo 6.
    /// </summary>
    public Transform[] spawnPoints;
    public bool IsArena = false;


    /// <summary>
    /// Arena participants with the player first; bots leave the list through BotDead.
    /// </summary>
    public List<S_PlayerController> allPlayers;
}
