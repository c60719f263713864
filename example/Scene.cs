// The start: does the engine's part and no more. It sets up what the scene would hold, with blank
// placeholder art and video, runs the frames, hands the player's lines to the stand-ins and draws
// each frame as text.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using WearHFPlugin;

public static class Scene
{
    /// <summary>
    /// Seconds of game time in each engine frame that Run steps through, so one input line of
    /// LINE_TIME 1.5 runs 1.5 / 0.05 = 30 frames.
    /// </summary>
    public static float FRAME_TIME = 0.05f;
    /// <summary>
    /// Game time that passes after every input line, even one that does nothing; "wait 2" adds to
    /// it, so that line runs 3.5 s, or 70 frames.
    /// </summary>
    public static float LINE_TIME = 1.5f;
    // Half of what a camera sees: each screen is 17 units high, as the camera stops lie apart.
    static float VIEW_HALF_HEIGHT = 8.5f;
    /// <summary>
    /// A camera sees 30 units across; InView uses both half sizes, so Draw leaves out anything
    /// further from the camera than this.
    /// </summary>
    static float VIEW_HALF_WIDTH = 15f;
    // Block offsets from the pivot of the seven pieces: I, O, T, S, Z, J, L.
    static int[][] SHAPES =
    {
        new[] { -1, 0, 0, 0, 1, 0, 2, 0 }, new[] { 0, 0, 1, 0, 0, 1, 1, 1 }, new[] { -1, 0, 0, 0, 1, 0, 0, 1 },
        new[] { -1, 0, 0, 0, 0, 1, 1, 1 }, new[] { -1, 1, 0, 1, 0, 0, 1, 0 }, new[] { -1, 1, -1, 0, 0, 0, 1, 0 },
        new[] { -1, 0, 0, 0, 1, 0, 1, 1 }
    };

    /// <summary>
    /// Sets up the scene in the default data folder, then plays one console line at a time until
    /// input ends, printing the frame after each.
    /// </summary>
    static void Main()
    {
        Console.WriteLine(Start(null));
        for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
        {
            Console.WriteLine(Do(line));
        }
    }

    // Sets up the scene, with its saved data in dataPath (or the default folder), and runs the intro.
    public static string Start(string dataPath)
    {
        // Reset removes every object and clears time, input, the keyboard and the cached prefs, so
        // each Start builds a fresh scene even when called again.
        Engine.Reset();
        // A null path keeps the current folder. This is set before anything reads PlayerPrefs, so
        // the prefs file is loaded from this folder, since Reset emptied the cache.
        Application.persistentDataPath = dataPath ?? Application.persistentDataPath;
        // The head starts facing yaw 0.
        Input.gyro.attitude = Look(0);
        // Draw prints the first character of a sprite's name, so the wall cells show as '|'.
        Sprite wall = new Sprite { name = "|" };

        GameObject canvas = Make("Canvas", 0, 0, null);
        canvas.AddComponent<Canvas>();
        Put<TextMeshProUGUI>("startGameText", 14, 12, canvas).text = "say READY";
        Put<TextMeshProUGUI>("PauseText", 14, 10, canvas).text = "PAUSE";
        Put<TextMeshProUGUI>("ScoreText", 14, 8, canvas);
        // The leaderboard rows hang below the y where the leaderboard camera stops, and Draw
        // measures view from that camera.
        GameObject rows = Make("Leaderboard_UI", 0, UIManager.CAMERA_POS_LEADERBOARD_Y, canvas);
        for (int i = 1; i <= LeaderboardManager.MAX_SCORES; i++)
        {
            // Each Score text is a child of its Name text, one row of the board per i. Draw sorts
            // by y and then x, so a row reads name (x 0), then score (x 10).
            Put<TextMeshProUGUI>("Score" + i, 10, -3 - i, Put<TextMeshProUGUI>("Name" + i, 0, -3 - i, rows).gameObject);
        }
        Put<TextMeshProUGUI>("PlayerNameText", 2, 31, canvas);
        // The three sensitivity toggles share one group, so turning one on turns the other two
        // off.
        ToggleGroup group = canvas.AddComponent<ToggleGroup>();
        Put<Toggle>("SensToggleLOW", 2, 29, canvas).group = group;
        Put<Toggle>("SensToggleMEDIUM", 8, 29, canvas).group = group;
        Put<Toggle>("SensToggleHIGH", 14, 29, canvas).group = group;
        Put<Toggle>("InvertScrollToggle", 2, 27, canvas);
        Put<Toggle>("SFXToggle", 2, 25, canvas);
        Put<Toggle>("MusicToggle", 2, 23, canvas);
        // The prompt texts lie around x 30 to 40, inside the view of PromptCamera at x 36.
        Put<TextMeshProUGUI>("PromptText", 30, 12, canvas);
        Put<Text>("PromptYesText", 30, 6, canvas);
        // OptionText is a child of OptionButton, so hiding the button also hides the text from
        // Find and from Draw.
        Put<Text>("OptionText", 40, 6, Make("OptionButton", 40, 6, canvas));
        // While the canvas is inactive, none of the UI is drawn or found by GameObject.Find. The
        // VideoManager below is handed its Canvas.
        canvas.SetActive(false);

        Put<Camera>("GameCamera", UIManager.CAMERA_POS_X, UIManager.CAMERA_POS_GAME_Y, null).transform.position += new Vector3(0, 0, UIManager.CAMERA_POS_Z);
        // Both cameras start enabled. Draw takes the first enabled camera in creation order, so
        // GameCamera is the one shown while both are on.
        Put<Camera>("PromptCamera", 36, UIManager.CAMERA_POS_GAME_Y, null);
        // Cell rounds away from zero, so the borders at -0.5 and Grid.w - 0.5 = 9.5 draw in
        // columns -1 and 10, just outside the board's columns 0 to 9.
        foreach ((string name, float x) in new[] { ("LeftBorder", -0.5f), ("RightBorder", Grid.w - 0.5f) })
        {
            GameObject border = Make(name, x, 0, null);
            // One wall sprite per row from 0 to Grid.h - 1. Row 0 uses the border object itself
            // and the other rows use child Wall objects.
            for (int y = 0; y < Grid.h; y++)
            {
                (y == 0 ? border.AddComponent<SpriteRenderer>() : Put<SpriteRenderer>("Wall", x, y, border)).sprite = wall;
            }
            border.SetActive(false);
        }

        Make("WearHFManager", 0, 0, null).AddComponent<WearHF>();
        Make("UIManager", 0, 0, null).AddComponent<UIManager>();
        Make("SettingsManager", 0, 0, null).AddComponent<SettingsManager>();
        // ScoreManager takes the AudioSource on its own object in Start, so the source is added
        // first.
        Put<AudioSource>("ScoreManager", 0, 0, null).gameObject.AddComponent<ScoreManager>();
        Make("LeaderboardManager", 0, 0, null).AddComponent<LeaderboardManager>();
        // Placed at x (10 - 1) / 2 = 4.5 and y Grid.h - 3 = 13.
        TetrominoManager manager = Put<AudioSource>("TetrominoManager", (Grid.w - 1) / 2f, Grid.h - 3, null).gameObject.AddComponent<TetrominoManager>();
        // Each shape becomes a prefab that is kept out of the scene.
        manager.Tetrominos = SHAPES.Select(Prefab).ToArray();
        // The first character of each sprite name is what Draw prints for a block.
        manager.BlockVariants = "#@%&".Select(c => new Sprite { name = c.ToString() }).ToArray();
        // Find only sees active objects, so every manager is made before any is hidden. Hidden
        // managers do not start until something activates them, and activation then sets the order
        // in which they start.
        foreach (string name in new[] { "WearHFManager", "UIManager", "SettingsManager", "ScoreManager", "LeaderboardManager", "TetrominoManager" })
        {
            GameObject.Find(name).SetActive(false);
        }

        GameObject video = Make("IntroVideo", 0, 0, null);
        // The clip moves one frame per engine frame, so its 20 frames end within the 30 frames of
        // the first Run.
        video.AddComponent<VideoPlayer>().frameCount = 20;
        video.AddComponent<VideoManager>().UICanvas = canvas.GetComponent<Canvas>();
        Run(LINE_TIME);
        return Draw();
    }

    // One line of the player's input, then LINE_TIME of game time, then the frame drawn.
    public static string Do(string line)
    {
        string[] words = line.Trim().Split(' ');
        float seconds = LINE_TIME;
        string note = string.Empty;
        // While a keyboard is open, the whole line is what the player typed. Done ends its Visible
        // status, which a waiting keyboard routine can then see.
        if (TouchScreenKeyboard.visible)
        {
            TouchScreenKeyboard.active.text = line;
            TouchScreenKeyboard.active.status = TouchScreenKeyboard.Status.Done;
        }
        else if (words[0] == "look" || words[0] == "wait")
        {
            // The invariant culture makes "look 12.5" parse with a dot in any locale.
            float value = float.Parse(words[1], CultureInfo.InvariantCulture);
            // "look" turns the head to that yaw in degrees. "wait" keeps the head still and
            // lengthens this line's run.
            Input.gyro.attitude = words[0] == "look" ? Look(value) : Input.gyro.attitude;
            seconds += words[0] == "wait" ? value : 0f;
        }
        else if (line == "back")
        {
            // The key reads as down only in the next frame.
            Input.Press(KeyCode.Escape);
        }
        else if (line == "away" || line == "return")
        {
            // While away, Frame returns at once, so the frames that Run steps through add no game
            // time.
            Engine.SetAway(line == "away");
        }
        else if (!(UnityEngine.Object.FindObjectOfType<WearHF>()?.Speak(line) ?? false))
        {
            note = "(no command \"" + line.Trim() + "\")\n";
        }
        Run(seconds);
        return note + Draw();
    }

    public static void Run(float seconds)
    {
        // The count is rounded because float division can fall just short, for example 29.999
        // frames for 1.5 s.
        for (int i = (int)Math.Round(seconds / FRAME_TIME); i > 0; i--)
        {
            Engine.Frame(FRAME_TIME);
        }
    }

    // What the enabled camera shows: the screen, the voice commands, the texts and toggles in view,
    // the sound, and the sprites as board cells.
    public static string Draw()
    {
        Camera camera = Resources.FindObjectsOfTypeAll<Camera>().First(c => c.enabled);
        Vector3 at = camera.transform.position;
        // The camera's y is compared exactly with UIManager's stops, so a camera between stops
        // reads as "moving".
        string screen = camera.gameObject.name == "PromptCamera" ? "prompt" : at.y == UIManager.CAMERA_POS_GAME_Y ? "game"
            : at.y == UIManager.CAMERA_POS_LEADERBOARD_Y ? "scores" : at.y == UIManager.CAMERA_POS_SETTINGS_Y ? "settings" : "moving";
        WearHF whf = UnityEngine.Object.FindObjectOfType<WearHF>();
        // No commands are listed while WearHF is inactive.
        StringBuilder text = new StringBuilder("== " + screen + " screen | commands: " + string.Join(", ", whf?.Commands ?? new string[0]) + "\n");
        if (TouchScreenKeyboard.visible)
        {
            text.AppendLine("  keyboard: " + TouchScreenKeyboard.active.text);
        }
        // Only components on active objects count. Sounds are listed whether or not they are in
        // view.
        Component[] shown = Resources.FindObjectsOfTypeAll<Component>().Where(c => c.gameObject.activeInHierarchy).ToArray();
        // The top row comes first, then left to right, so the lines read like the screen.
        foreach (Component c in shown.Where(c => InView(c.transform.position, at)).OrderBy(c => -c.transform.position.y).ThenBy(c => c.transform.position.x))
        {
            // Only Text, TextMeshProUGUI and Toggle give a value, and empty texts are skipped.
            string value = c is Text t ? t.text : c is TextMeshProUGUI m ? m.text : c is Toggle g ? (g.isOn ? "on" : "off") : null;
            if (!string.IsNullOrEmpty(value))
            {
                text.AppendLine("  " + c.gameObject.name + ": " + value.Trim());
            }
        }
        foreach (AudioSource a in shown.OfType<AudioSource>())
        {
            text.AppendLine("  sound " + a.gameObject.name + ": " + (a.isPlaying ? "playing" : a.isPaused ? "paused" : "stopped") + (a.mute ? ", muted" : ""));
        }
        var cells = shown.OfType<SpriteRenderer>().Where(s => s.sprite != null && InView(s.transform.position, at))
            .Select(s => (x: Cell(s.transform.position.x), y: Cell(s.transform.position.y), c: s.sprite.name[0])).ToList();
        // With no cells, y starts at -1, below bottom 0, so no rows are drawn.
        int left = cells.Count > 0 ? cells.Min(s => s.x) : 0, bottom = cells.Count > 0 ? cells.Min(s => s.y) : 0;
        for (int y = cells.Count > 0 ? cells.Max(s => s.y) : -1; y >= bottom; y--)
        {
            // Each row spans the leftmost to the rightmost cell. Empty cells are spaces, and where
            // two sprites share a cell the first one found is printed.
            char[] row = Enumerable.Range(left, cells.Max(s => s.x) - left + 1)
                .Select(x => cells.Where(s => s.x == x && s.y == y).Select(s => s.c).FirstOrDefault(' ')).ToArray();
            text.AppendLine("  " + new string(row).TrimEnd());
        }
        return text.ToString();
    }

    // What the gyroscope reports when the head turns to yaw degrees: the inverse of the conversion
    // in TetrominoManager.GetCurrentAngleFromGyro.
    public static Quaternion Look(float yaw)
    {
        return Quaternion.Inverse(new Quaternion(0.5f, 0.5f, -0.5f, 0.5f)) * Quaternion.AngleAxis(yaw, Vector3.up) * Quaternion.Inverse(new Quaternion(0, 0, 1, 0));
    }

    static bool InView(Vector3 p, Vector3 at)
    {
        // Both edges count as in view.
        return Math.Abs(p.x - at.x) <= VIEW_HALF_WIDTH && Math.Abs(p.y - at.y) <= VIEW_HALF_HEIGHT;
    }

    static int Cell(float f)
    {
        // Halves go away from zero: 9.5 gives 10, -0.5 gives -1 and 4.5 gives 5, where Mathf.Round
        // would give 4.
        return (int)Math.Round(f, MidpointRounding.AwayFromZero);
    }

    static GameObject Make(string name, float x, float y, GameObject parent)
    {
        GameObject go = new GameObject(name);
        // The parent is set before the position, so x and y are world coordinates.
        go.transform.parent = parent?.transform;
        go.transform.position = new Vector3(x, y);
        return go;
    }

    static T Put<T>(string name, float x, float y, GameObject parent) where T : Component, new()
    {
        return Make(name, x, y, parent).AddComponent<T>();
    }

    static GameObject Prefab(int[] shape)
    {
        // The tag is copied onto each instance, so FindGameObjectsWithTag finds live pieces.
        GameObject piece = new GameObject("Tetromino") { tag = "Tetromino" };
        piece.AddComponent<Tetromino>();
        for (int i = 0; i < shape.Length; i += 2)
        {
            // The piece sits at the origin, so each block's world position is its offset from the
            // pivot.
            Put<SpriteRenderer>("Block", shape[i], shape[i + 1], piece);
        }
        // Removed from the scene, this prefab's Tetromino never starts. Only its copies, made by
        // Instantiate, take part.
        Engine.MakePrefab(piece);
        return piece;
    }
}
