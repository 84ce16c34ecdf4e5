// The host's part that the engine plays for the scripts: builds the two scenes they load, as the
// engine would from the scene files, runs frames while the player waits and passes typed taps on.
// Art and sound are blank placeholders.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Host
{
    /// <summary>
    /// Length of every simulated frame in seconds; Wait runs Math.Round(seconds / Step) frames, so
    /// Wait(1.5f) runs 75 frames, while Wait(0.01f) gives 0.5, which Math.Round rounds to even, 0,
    /// so no frame runs.
    /// </summary>
    public const float Step = 0.02f;
    /// <summary>
    /// Name of the scene last built, set by each builder and printed in brackets at the start of
    /// every Print.
    /// </summary>
    public static string current;
    /// <summary>
    /// Names of the template objects made by Prefab; Print treats any scene object with one of
    /// these names as a field object, which includes copies made by Instantiate, since they keep
    /// the template's name.
    /// </summary>
    static readonly HashSet<string> prefabs = new HashSet<string>();

    /// <summary>
    /// Must run before the first SceneManager.LoadScene, because Engine.Load looks builders up by
    /// name; registering again just replaces the two entries.
    /// </summary>
    public static void Register()
    {
        Engine.scenes["title"] = Title;
        Engine.scenes["game"] = Game;
    }

    /// <summary>
    /// Only the returned roots and their children enter the scene, so the GameManager's endPanel
    /// gets in through the canvas and starts hidden.
    /// </summary>
    static GameObject[] Title()
    {
        current = "title";
        GameObject canvas = new GameObject("Canvas");
        GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.endPanel = Child(canvas, "endPanel", false);
        return new[] { gm.gameObject, new GameObject("GPGSManager", typeof(GPGSManager)), canvas };
    }

    static GameObject[] Game()
    {
        current = "game";
        GameObject canvas = new GameObject("Canvas");
        // The bottom line: a wide trigger below the aims.
        BattleManager bm = new GameObject("BattleManager", typeof(Collider2D), typeof(AudioSource)).AddComponent<BattleManager>();
        bm.transform.position = new Vector3(0, -5, 0);
        // With the stub's box test, a 1.2 by 1.6 walker touches this line once its centre is less
        // than 1.3 from y -5 vertically and less than 5.6 horizontally, so walkers in all three
        // lanes reach it.
        bm.GetComponent<Collider2D>().size = new Vector2(10, 1);
        bm.GetComponent<Collider2D>().isTrigger = true;
        bm.efxSource = bm.GetComponent<AudioSource>();
        SoundManager sm = new GameObject("SoundManager", typeof(AudioSource)).AddComponent<SoundManager>();
        sm.efxSource = sm.GetComponent<AudioSource>();

        // Templates are never returned as roots, so they stay out of Engine.scene:
        // FindObjectsOfType and Print see only the copies that scripts or tests Instantiate.
        bm.aimObj = Prefab("aim");
        bm.blowEff = Prefab("blowEff", typeof(TimeDestroy));
        bm.peopleDieEff = Prefab("peopleDieEff", typeof(TimeDestroy));
        bm.aPerfect = Prefab("Perfect", typeof(TimeDestroy));
        bm.aGreat = Prefab("Great", typeof(TimeDestroy));
        bm.aGood = Prefab("Good", typeof(TimeDestroy));
        bm.aBad = Prefab("Bad", typeof(TimeDestroy));
        // Index 0 is the zombie tagged Monster and index 1 the bystander tagged People; the tests
        // choose kinds by these indices.
        bm.target = new[] { Walker("zombie", "Monster"), Walker("bystander", "People") };

        // A panel built inactive hides its children too, because activeInHierarchy checks every
        // parent, so Print and FindObjectsOfType skip them until a script shows the panel.
        bm.HPindicator = Child(canvas, "HPindicator", true);
        bm.WaveInfo = Child(canvas, "WaveInfo", true);
        Child(bm.WaveInfo, "wavenum", true).AddComponent<Text>();
        bm.ScorePanel = Child(canvas, "ScorePanel", true);
        bm.scoreText = Child(bm.ScorePanel, "scoreText", true).AddComponent<Text>();
        bm.comboText = Child(canvas, "comboText", false);
        bm.combo = Child(bm.comboText, "combo", true).AddComponent<Text>();
        bm.ShotButton = Child(canvas, "ShotButton", true);
        bm.Result = Child(canvas, "Result", false);
        bm.currentScore = Child(bm.Result, "currentScore", true).AddComponent<Text>();
        bm.BestScore = Child(bm.Result, "BestScore", true).AddComponent<Text>();
        bm.contPanel = Child(canvas, "contPanel", false);
        bm.readyPanel = Child(canvas, "readyPanel", false);
        bm.endPanel = Child(canvas, "endPanel", false);

        bm.monDieSounds = new[] { new AudioClip("monDie1"), new AudioClip("monDie2") };
        bm.peopleDie = new AudioClip("peopleDie");
        bm.gunSound = new AudioClip("gun");
        bm.startSound = new AudioClip("start");
        return new[] { bm.gameObject, sm.gameObject, canvas };
    }

    static GameObject Child(GameObject parent, string name, bool active)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.SetActive(active);
        return child;
    }

    static GameObject Prefab(string name, params Type[] components)
    {
        prefabs.Add(name);
        return new GameObject(name, components);
    }

    static GameObject Walker(string name, string tag)
    {
        GameObject walker = Prefab(name, typeof(Enemy), typeof(Rigidbody2D), typeof(Collider2D));
        walker.tag = tag;
        walker.GetComponent<Collider2D>().size = new Vector2(1.2f, 1.6f);
        return walker;
    }

    public static void Wait(float seconds)
    {
        // The loop stops early once a script has asked to quit, so a long wait after that runs no
        // further frames.
        for (int i = 0; i < Math.Round(seconds / Step) && !Engine.quit; i++) Engine.Frame(Step);
    }

    /// <summary>
    /// A tap on the button wired to a script's public method, "wait SECONDS" or "esc".
    /// </summary>
    public static void Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        if (words[0] == "wait" && words.Length == 2)
        {
            // The invariant culture makes "1.5" parse the same on every locale; a malformed number
            // throws, and Main reports it as an error.
            Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
            return;
        }
        if (words[0] == "esc")
        {
            // Escape is held for exactly one frame, so a script polling Input.GetKey sees a single
            // press, not a key stuck down.
            Input.held.Add(KeyCode.Escape);
            Engine.Frame(Step);
            Input.held.Clear();
            return;
        }
        int lane = 0;
        // Scripts on active objects are tried in scene order, and the first public method declared
        // on a script's own class with this name and one parameter per remaining word wins: "Shot
        // 1" calls Shot(1). Only an integer argument is accepted, so "Shot x" falls through to
        // unknown command.
        foreach (MonoBehaviour script in Object.FindObjectsOfType<MonoBehaviour>())
        {
            MethodInfo tap = script.GetType().GetMethod(words[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (tap != null && tap.GetParameters().Length == words.Length - 1 && (words.Length == 1 || int.TryParse(words[1], out lane)))
            {
                tap.Invoke(script, words.Length == 1 ? null : new object[] { lane });
                return;
            }
        }
        Console.WriteLine("unknown command: " + line);
    }

    /// <summary>
    /// The screen: what is shown on the canvas, the field by lane, and the sounds since last time.
    /// </summary>
    public static void Print()
    {
        Transform[] all = Object.FindObjectsOfType<Transform>();
        // Only objects with a parent are listed, which leaves out roots such as Canvas and the
        // managers and shows the active UI beneath them.
        Console.WriteLine("[" + current + "] " + string.Join(" | ", all.Where(t => t.parent != null).Select(Describe)));
        for (int lane = 0; lane < 3; lane++)
        {
            // Lanes are centred at x -1.8, 0 and 1.8, and each lane takes objects strictly within
            // 0.9 of its centre, so an aim at x 1.8 is listed under lane 2.
            IEnumerable<string> field = all.Where(t => prefabs.Contains(t.gameObject.name) && Math.Abs(t.position.x - (-1.8f + lane * 1.8f)) < 0.9f)
                .Select(t => t.gameObject.name + " " + t.position.y.ToString("0.00", CultureInfo.InvariantCulture));
            if (field.Any()) Console.WriteLine("  lane " + lane + ": " + string.Join(", ", field));
        }
        if (Engine.played.Count > 0) Console.WriteLine("  sounds: " + string.Join(", ", Engine.played));
        // Clearing after each print makes the sound line show only the clips played since the
        // previous screen.
        Engine.played.Clear();
    }

    static string Describe(Transform t)
    {
        Text text = t.GetComponent<Text>();
        // A Text shows its string in quotes, the HP bar shows its x scale as the fill, and
        // anything else shows only its name.
        if (text) return t.gameObject.name + " \"" + text.text + "\"";
        if (t.gameObject.name == "HPindicator") return "HP bar " + t.localScale.x.ToString("0.00", CultureInfo.InvariantCulture);
        return t.gameObject.name;
    }
}

public static class Program
{
    public static void Main()
    {
        Host.Register();
        SceneManager.LoadScene("title");
        Host.Print();
        string line;
        // One command is read per input line until input ends or a script quits, and the screen
        // prints after every line, even one that failed.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                Host.Command(line);
            }
            catch (Exception e)
            {
                // Methods reached through reflection wrap their exceptions in a
                // TargetInvocationException, so the inner message shows what the script itself
                // threw.
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
            Host.Print();
        }
    }
}
