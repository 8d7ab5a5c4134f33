/*
 * Drives the game through typed commands. Start resets the engine and builds the scene, and
 * registers a loader so later scene loads rebuild it with the same arena and season. Command
 * splits a line into words: waits run Engine.Frame 60 times a second, key and touch hold their
 * input for the waited time, and click invokes a shown button found by name. Show turns the active
 * canvases, the player and the live enemies into the text screen the tests read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// Does Unity's part: builds the scene, runs its frames at 60 a second and turns typed commands into input.
public static class Host
{
    public const string Help = "Commands: wait SECONDS | click NAME [#N] | key A|D|W SECONDS | touch X Y SECONDS | screen | quit";

    public static void Start(bool arena, Season? season)
    {
        Engine.Reset();
        // The loader ignores the scene index and rebuilds with the arena and season passed to
        // Start, so a reload inside the game keeps them.
        Engine.SceneLoader = index => Scene.Build(arena, season);
        Scene.Build(arena, season);
    }

    public static void Wait(float seconds)
    {
        // Rounds to whole frames and runs at least one. For example, 2.5 s gives 150 frames,
        // 0.0167 s gives 1, and 0.005 s rounds to 0 but still runs 1.
        int frames = Mathf.Max(1, Mathf.RoundToInt(seconds * 60));
        for (int i = 0; i < frames; i++)
            Engine.Frame();
    }

    // Runs one command; false once the player quits
    public static bool Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;
        float seconds = 0, x = 0, y = 0;
        switch (words[0])
        {
            case "quit":
                return false;
            case "screen":
                Engine.Log(Show());
                return true;
            case "click":
                if (words.Length > 1)
                {
                    Click(line.Substring(line.IndexOf("click") + 5).Trim());
                    return true;
                }
                break;
            case "wait":
                if (words.Length == 2 && Number(words[1], out seconds))
                {
                    Wait(seconds);
                    return true;
                }
                break;
            case "key":
                // The key word must parse as a KeyCode and occur in "ADW". The key is held down
                // for every waited frame and released after them.
                if (words.Length == 3 && Enum.TryParse(words[1], out KeyCode key) && "ADW".Contains(words[1]) && Number(words[2], out seconds))
                {
                    Input.SetKey(key, true);
                    Wait(seconds);
                    Input.SetKey(key, false);
                    return true;
                }
                break;
            case "touch":
                if (words.Length == 4 && Number(words[1], out x) && Number(words[2], out y) && Number(words[3], out seconds))
                {
                    Input.SetTouch(new Vector2(x, y));
                    Wait(seconds);
                    Input.SetTouch(null);
                    return true;
                }
                break;
        }
        // Reached by an unknown word and by every break from a known command with bad arguments.
        // Quit is the only case that returns false.
        Engine.Log("Bad command: " + line + "\n" + Help);
        return true;
    }

    static bool Number(string word, out float value)
    {
        // Invariant culture keeps "2.5" readable whatever the current culture is. Negative values
        // and NaN fail the >= 0 test and count as a bad number.
        return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value) && value >= 0;
    }

    static void Click(string name)
    {
        int index;
        // Only a " #N" after at least one character counts. "Play #2" picks the second Play
        // button. "Play #0" fails index > 0, so it keeps its whole text as the name, uses index 1
        // and finds no button called "Play #0".
        int hash = name.LastIndexOf(" #");
        if (hash > 0 && int.TryParse(name.Substring(hash + 2), out index) && index > 0)
            name = name.Substring(0, hash);
        else
            index = 1;
        List<Button> shown = new List<Button>();
        foreach (GameObject canvas in Scene.Canvases)
            if (canvas.activeInHierarchy)
                Buttons(canvas.transform, name, shown);
        if (shown.Count < index)
        {
            Engine.Log(shown.Count > 0 ? "There are only " + shown.Count + " buttons named " + name + " on the screen" : "No button named " + name + " is on the screen");
            return;
        }
        Button button = shown[index - 1];
        if (!button.interactable)
        {
            Engine.Log("The button " + name + " is disabled");
            return;
        }
        button.onClick.Invoke();
        // One frame runs after the handler, so a click also advances the game by a frame.
        Engine.Frame();
    }

    static void Buttons(Transform parent, string name, List<Button> found)
    {
        foreach (Transform child in parent)
        {
            // activeSelf skips an inactive child together with its whole subtree. Unlike Describe,
            // the search also goes into a button's children, so buttons are numbered depth-first.
            if (!child.gameObject.activeSelf)
                continue;
            Button button = child.GetComponent<Button>();
            if (button != null && child.name == name)
                found.Add(button);
            Buttons(child, name, found);
        }
    }

    // What is on the screen: the canvases that show something, with their texts, bars and buttons, then the blade and the enemies
    public static string Show()
    {
        StringBuilder screen = new StringBuilder();
        foreach (GameObject canvas in Scene.Canvases)
        {
            StringBuilder shown = new StringBuilder();
            if (canvas.activeInHierarchy)
                Describe(canvas.transform, shown);
            if (shown.Length > 0)
                screen.Append("== ").Append(canvas.name).Append('\n').Append(shown);
        }
        S_PlayerController player = S_GameHandler.instance ? S_GameHandler.instance.player : null;
        if (player != null)
            screen.Append("Player at ").Append(player.transform.position).Append(", HP ").Append(player.GetHPRatio().ToString("F2")).Append(player.Alive ? ", alive" : ", dead").Append('\n');
        int enemies = 0;
        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
            if (enemy.GetComponent<S_EnemyScriptCar>().Alive)
                enemies++;
        // In an arena the live-enemy count is replaced by the size of the players list minus one.
        if (S_GameHandler.instance && S_GameHandler.instance.IsArena && S_GameHandler.instance.allPlayers != null)
            enemies = S_GameHandler.instance.allPlayers.Count - 1;
        return screen.Append("Enemies: ").Append(enemies).ToString();
    }

    static void Describe(Transform parent, StringBuilder screen)
    {
        foreach (Transform child in parent)
        {
            if (!child.gameObject.activeSelf)
                continue;
            Button button = child.GetComponent<Button>();
            S_StatBar bar = child.GetComponent<S_StatBar>();
            Text text = child.GetComponent<Text>();
            Image image = child.GetComponent<Image>();
            if (button != null)
            {
                // The label is the first child's Text when that child is active. It is printed
                // only when it differs from the button's name.
                Text label = child.childCount > 0 && child.GetChild(0).gameObject.activeSelf ? child.GetChild(0).GetComponent<Text>() : null;
                screen.Append("  [").Append(child.name).Append(button.interactable ? "]" : "] (disabled)");
                if (label != null && label.text != child.name)
                    screen.Append(' ').Append(label.text);
                screen.Append('\n');
                continue;
            }
            // Each child prints at most one line: a stat bar before text, and text before a partly
            // filled image. An image filled to 1 prints nothing, yet the child is still searched
            // below.
            if (bar != null)
                screen.Append("  ").Append(child.name).Append(" bar: ").Append(bar.fill.fillAmount.ToString("F2")).Append('\n');
            else if (text != null && text.text != "")
                screen.Append("  ").Append(text.text).Append('\n');
            else if (image != null && image.fillAmount < 1)
                screen.Append("  ").Append(child.name).Append(": ").Append(image.fillAmount.ToString("F2")).Append('\n');
            Describe(child, screen);
        }
    }
}
