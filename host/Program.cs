// The start: does the part of Unity's player. Loads the game's settings and saved prefs, the MainMenu
// scene, runs frames of 0.02 s and takes typed commands, one a line, printing a status line after each.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Returned by the default case, for any first word that no case handles.
    /// </summary>
    const string Help = "commands: left N, right N, mouse X N, attack, hide, wait N, start, story, back, quit, restart, menu";

    public static void Main()
    {
        // The prefs file path is relative to the working directory; Start runs two frames, so the
        // menu is built and started before the first status line.
        Start("playerprefs.txt");
        Console.WriteLine(Status());
        string line;
        // Ends on a quit through Application.hasQuit, or when standard input closes and ReadLine
        // gives null.
        while (!Application.hasQuit && (line = Console.ReadLine()) != null)
            Console.WriteLine(Command(line));
    }

    public static void Start(string prefsFile)
    {
        Engine.Reset();
        PlayerPrefs.Load(prefsFile);
        // Must come before the first frame ends: LoadScene only records the name, and the frame's
        // end then looks the builder up in SceneManager.scenes, which throws for a name not yet
        // registered.
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        Run(2);
    }

    /// <summary>Runs one command and gives the status line, or says why the command does not fit.</summary>
    public static string Command(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return Status();
        // The last word counts as N only when there are two or more words and it parses as a
        // positive number, else 1: "left 5" runs 5 frames, "left" and "wait -3" run 1.
        int frames = words.Length > 1 && int.TryParse(words[^1], out var n) && n > 0 ? n : 1;
        var menu = Object.FindObjectOfType<MaineMenuButtonManager>();
        var plot = Object.FindObjectOfType<PlotCtrl>();
        var player = Object.FindObjectOfType<PlayerCtrl>();
        bool gameOver = player && player.isEndGame;
        // Checks only that the command fits the scene; a null result falls through to the switch,
        // where an unknown word still reaches the default.
        string misfit = words[0] switch
        {
            "left" or "right" or "attack" or "hide" when !player => "there is no villain in this scene",
            "mouse" when words.Length < 3 || !float.TryParse(words[1], out _) => "usage: mouse X N",
            "start" or "story" or "back" when !menu => "that button is on the main menu",
            "restart" or "menu" when !gameOver => "that button is on the game-over menu",
            _ => null
        };
        if (misfit != null) return misfit;
        switch (words[0])
        {
            case "left":
            case "right":
                Input.axes["Horizontal"] = words[0] == "left" ? -1 : 1;
                Run(frames);
                // Released afterwards so the axis is not still held during the next command.
                Input.axes["Horizontal"] = 0;
                break;
            case "mouse":
                // X is in screen pixels on the stub camera's 800 by 600 screen: 400 maps to the
                // camera's own x, 0 to about 6.67 units left of it, and y 300 is the middle row.
                Input.mousePosition = new Vector3(float.Parse(words[1]), 300);
                Input.mouseHeld = true;
                Run(frames);
                Input.mouseHeld = false;
                break;
            case "attack":
            case "hide":
                Input.pressed.Add(words[0] == "attack" ? KeyCode.E : KeyCode.S);
                // Input.pressed is cleared at the end of every frame, so the key is down for one
                // frame and any N is ignored.
                Run(1);
                break;
            case "wait":
                Run(frames);
                break;
            case "start":
                menu.StartGame();
                break;
            case "story":
                menu.ShowPlot();
                plot.SetPlots();
                break;
            case "back":
                plot.GoBack();
                break;
            case "quit":
                // Quits through the menu's script if present, else the player's, else the
                // application directly.
                if (menu) menu.QuitGame(); else if (player) player.QuitGame(); else Application.Quit();
                break;
            case "restart":
                player.Restart();
                break;
            case "menu":
                player.ToMainMenu();
                break;
            default:
                return Help;
        }
        // A button's scene load takes a frame, and the new scene's start another.
        if (words[0] is "start" or "story" or "back" or "quit" or "restart" or "menu") Run(2);
        return Status();
    }

    public static void Run(int frames)
    {
        for (int i = 0; i < frames && !Application.hasQuit; i++) Engine.Frame();
    }

    /// <summary>The scene, the game time and what a player would see.</summary>
    public static string Status()
    {
        // Keeps only texts a player could see: enabled, non-empty, not fully transparent and
        // within 1000 units of y 0, which leaves out the story pages that Scenes builds under Plot
        // at y 2000.
        var seen = Object.FindObjectsOfType<Text>()
            .Where(t => t.enabled && t.text != "" && t.color.a > 0 && Mathf.Abs(t.transform.position.y) < 1000)
            .Select(t => " | \"" + t.text + "\"");
        string scene = SceneManager.GetActiveScene().name;
        string status = scene + " " + Time.time.ToString("0.00") + "s" + string.Concat(seen);
        if (scene != "Jungle") return status;
        var villain = GameObject.Find("Villian");
        // A negative x scale counts as facing left.
        return status + (villain ? " | villain x=" + villain.transform.position.x.ToString("0.0") + " facing "
                + (villain.transform.localScale.x < 0 ? "left" : "right") : " | no villain")
            + " | villagers " + Object.FindObjectsOfType<GoodGuyAI>().Length + ", enemies " + Object.FindObjectsOfType<Enemy>().Length
            + ", souls " + Object.FindObjectsOfType<SoulCtrl>().Length;
    }
}
