/*
 * Keeps the prefab catalogue and serves it by PartType. GetParts maps Bottom, Blade and Top to
 * their arrays and any other value to animals; GetPart and GetUpgradesLen index into the array it
 * returns. Awake stores this component in the static instance, so the last one to wake is the one
 * reached there. GetRandomPart draws from the season-filtered parts, and GetRandomNNames draws
 * from the bot names.
 */
using System.Collections.Generic;
using UnityEngine;

public class S_PrefabManager : MonoBehaviour
{
    public static S_PrefabManager instance;

    public GameObject playerPrefab;
    public GameObject[] enemies;
    public GameObject[] TerrainSegments;

    [Header("Effects")]
    public GameObject deerExplosionVFX;
    public GameObject explosionEffect;
    public GameObject snakeReadyPrefab;
    public GameObject turtleShieldPrefab;
    public GameObject snakeProjectile;

    [Header("Animals")]
    public Material[] animalMats;
    public Sprite[] animalSprites;

    [Header("Parts")]
    public GameObject[] bottoms;
    public GameObject[] blades;
    public GameObject[] tops;
    public GameObject[] animals;

    [Header("Arena")]
    public string[] botNames;

    void Awake()
    {
        instance = this;
    }

    GameObject[] GetParts(PartType type)
    {
        switch (type)
        {
            case PartType.Bottom:
                return bottoms;
            case PartType.Blade:
                return blades;
            case PartType.Top:
                return tops;
        }
        return animals;
    }

    public GameObject GetPart(PartType type, int index)
    {
        return GetParts(type)[index];
    }

    public int GetUpgradesLen(PartType type)
    {
        return GetParts(type).Length;
    }

    /// <summary>
    /// Picks a random part that can be had in the current season
    /// </summary>
    /// <returns>int[0] = PartType  int[1] = part index</returns>
    public int[] GetRandomPart()
    {
        List<int[]> available = new List<int[]>();
        for (int type = 0; type < 4; type++)
        {
            GameObject[] parts = GetParts((PartType)type);
            for (int i = 0; i < parts.Length; i++)
            {
                Season season = parts[i].GetComponent<S_ItemStats>().availableInSeason;
                if (season == Season.None || season == DataManager.season)
                {
                    available.Add(new int[] { type, i });
                }
            }
        }
        // Every eligible part is equally likely, whatever its type. In the Halloween season,
        // Scene's catalogue offers 21 of its 22 parts, leaving out Frost blade. If none qualify,
        // indexing the empty list throws.
        return available[Random.Range(0, available.Count)];
    }

    public string[] GetRandomNNames(int n)
    {
        List<string> names = new List<string>(botNames);
        string[] result = new string[n];
        for (int i = 0; i < n; i++)
        {
            // Removing each pick keeps the names distinct. An n above botNames.Length empties the
            // list, and the next pick throws.
            int index = Random.Range(0, names.Count);
            result[i] = names[index];
            names.RemoveAt(index);
        }
        return result;
    }
}
