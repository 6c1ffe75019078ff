// The start: does the Unity player's part for this game. It builds the two scenes that the code loads from the
// game's real classes (blank placeholders for art and sound), loads "Menu", then reads commands from standard
// input, one a line, and runs the frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Keeps the current scene's buttons, pages and levels in static lists so that commands can find
/// what to click and Seen can report what is shown; NewScene empties all three before each scene is
/// built.
/// </summary>
public static class Program
{
    /// <summary>
    /// Each button with the component and method name a click calls; Click matches on the
    /// component's type name plus the method, as in "Menu.StartGame".
    /// </summary>
    static readonly List<(Button button, Component target, string method)> buttons = new();
    /// <summary>
    /// Pages are kept in creation order, which is the order Seen prints the active ones; levels
    /// holds the level roots of the "All Levels" scene for Seen's "level:" entries.
    /// </summary>
    static readonly List<GameObject> pages = new(), levels = new();

    /// <summary>
    /// Reads standard input until it ends. A command that throws, from an unknown verb, a missing
    /// argument or an unparsable number, prints the usage line, and the loop goes on.
    /// </summary>
    public static void Main()
    {
        Start();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            try { Command(line); }
            catch (Exception) { Console.WriteLine("commands: click Type.Method [value] | touch down|up | axis Vertical|Horizontal value | key Space|A | wait seconds"); }
        }
    }

    public static void Start()
    {
        // The invariant culture makes float.Parse and Convert.ChangeType accept "0.5", and makes
        // Seen print numbers with a dot, whatever the machine's locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Layer 8 gets the name that Level looks up with NameToLayer, so every ground lands on
        // layer 8.
        LayerMask.names[8] = "OpponentPath";
        // Scene loads are deferred: LoadScene only records the name, and the builder registered
        // here runs at the end of a later Time.Frame.
        SceneManager.builders["Menu"] = BuildMenu;
        SceneManager.builders["All Levels"] = BuildLevels;
        // This only marks Menu as pending; the first frame below builds it at its end.
        SceneManager.LoadScene("Menu");
        // The first frames load the menu and show its page before any input comes.
        for (int i = 0; i < 5; i++) Time.Frame();
    }

    // Runs one command; "wait" returns the line it prints.
    public static string Command(string line)
    {
        // Splitting into at most two parts keeps the rest of the line as one argument, so "click
        // LevelSelectionHandler.PlayLevel 1" gives the verb "click" and the argument
        // "LevelSelectionHandler.PlayLevel 1".
        string[] w = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        // With no argument, touch ends the touch and click reports that no button is shown, while
        // axis, key and wait throw, so Main prints the usage line.
        string arg = w.Length > 1 ? w[1] : "";
        switch (w.Length > 0 ? w[0] : "")
        {
            case "click": Click(arg.Split(' ')); break;
            // Any argument other than "down" releases, so "touch up" and "touch x" both end a
            // touch.
            case "touch": Input.touching = arg == "down"; break;
            // The value stays in force for Input.GetAxis until another axis command changes it;
            // words after the value are ignored.
            case "axis": Input.axes[arg.Split(' ')[0]] = float.Parse(arg.Split(' ')[1]); break;
            // A pressed key lasts one frame, because Time.Frame clears the set at its end, so a
            // key given before "wait" is seen by GetKeyDown only in the first frame of that wait.
            case "key": Input.pressed.Add(Enum.Parse<KeyCode>(arg)); break;
            case "wait":
                // The wait is rounded to whole frames of 0.02 s: "wait 1" runs 50 frames and "wait
                // 0.5" runs 25. A zero or negative wait runs none but still prints.
                for (int i = (int)Math.Round(float.Parse(arg) / Time.deltaTime); i > 0; i--) Time.Frame();
                string seen = Seen();
                Console.WriteLine(seen);
                return seen;
            case "": break;
            // An unknown verb throws, and Main then prints the usage line.
            default: throw new ArgumentException(line);
        }
        return null;
    }

    /// <summary>
    /// a[0] is "Type.Method" and an optional a[1] is the single argument; only the first registered
    /// button that matches, is shown and is interactable gets clicked.
    /// </summary>
    static void Click(string[] a)
    {
        // Several buttons can share a target and method, such as the Menu buttons that call GoMenu
        // on three pages; the one that is clicked is the one whose page is shown.
        var b = buttons.FirstOrDefault(b => b.target.GetType().Name + "." + b.method == a[0] && Shown(b.button.gameObject) && b.button.interactable);
        // When nothing matches, FirstOrDefault gives the default tuple, whose null button tests
        // false through Object's bool conversion.
        if (!b.button)
        {
            Console.WriteLine("no button shown for " + a[0]);
            return;
        }
        // The overload is picked by name and by a parameter count equal to the words after the
        // name, so "click MobileControls.SetAcc 1" calls SetAcc(float). First throws when no
        // overload fits, and Main prints the usage line.
        MethodInfo m = b.target.GetType().GetMethods().First(m => m.Name == b.method && m.GetParameters().Length == a.Length - 1);
        // Convert.ChangeType turns the text into the parameter's type, for example "2" into int 2
        // for PlayLevel. An exception thrown inside the method is logged as an error, and the host
        // carries on.
        try { m.Invoke(b.target, a.Length == 1 ? null : new[] { Convert.ChangeType(a[1], m.GetParameters()[0].ParameterType) }); }
        catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
    }

    static bool Shown(GameObject g)
    {
        // A disabled Canvas anywhere up the parent chain hides the object even when it is active,
        // which activeInHierarchy alone would not catch.
        for (Transform t = g.transform; t; t = t.parent)
            if (t.GetComponent<Canvas>() is Canvas c && !c.enabled) return false;
        return g.activeInHierarchy;
    }

    // One line of what a player sees and hears.
    static string Seen()
    {
        // The scene name comes first, then the active pages by name; the parts are joined with " |
        // " at the end.
        List<string> s = new() { SceneManager.GetActiveScene().name, "pages: " + string.Join(" ", pages.Where(p => p.activeSelf).Select(p => p.name)) };
        s.AddRange(levels.Where(l => l.activeSelf).Select(l => "level: " + l.name));
        // Only texts that pass Shown are printed, each as "object name: text".
        s.AddRange(Object.FindObjectsOfType<Text>().Where(t => Shown(t.gameObject)).Select(t => t.name + ": " + t.text));
        // The fuel bar is printed with two decimals, and only while its image is shown.
        if (UIHandlerBase.Instance && UIHandlerBase.Instance.fuelLevelImg && Shown(UIHandlerBase.Instance.fuelLevelImg.gameObject))
            s.Add($"fuel {UIHandlerBase.Instance.fuelLevelImg.fillAmount:0.00}");
        // Each truck prints its position to one decimal, its z angle in whole degrees and its
        // speed as the length of its body's velocity.
        foreach (TruckController t in Object.FindObjectsOfType<TruckController>())
            s.Add($"{t.name} ({t.transform.position.x:0.0}, {t.transform.position.y:0.0}) angle {t.transform.eulerAngles.z:0} speed {t.rb.velocity.magnitude:0.0}");
        if (CamFollow2D.instance)
            s.Add($"camera x {CamFollow2D.instance.transform.position.x:0.0}");
        // A particle system counts as an effect while its emission rate is above zero; Distinct
        // merges the player's two "fire" effects into one name.
        s.Add("effects: " + string.Join(" ", Object.FindObjectsOfType<ParticleSystem>().Where(p => p.emissionRate > 0).Select(p => p.name).Distinct()));
        // A sound is a source that is playing and not muted, printed by clip name, with the pitch
        // added when it is not 1.
        s.Add("sounds: " + string.Join(" ", Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying && !a.mute).Select(a => a.clip.name + (a.pitch == 1 ? "" : $" pitch {a.pitch:0.00}"))));
        return string.Join(" | ", s);
    }

    /// <summary>
    /// Runs while SceneManager.loading is set, so no Awake runs until the whole scene exists and
    /// every field set below is in place.
    /// </summary>
    static void BuildMenu()
    {
        SoundManager sound = NewScene();
        GameObject ui = Canvas("UI");
        UiHandler h = ui.AddComponent<UiHandler>();
        Menu menu = new GameObject("Menu").AddComponent<Menu>();
        GameObject main = Page(ui, "MainMenu"), select = Page(ui, "LevelSelection"), upgrade = Page(ui, "Upgrade");
        Obj(main, "Title").AddComponent<Image>();
        // The element set tweens the title, found as MainMenu's child 0, together with the Start
        // button. Title must be created before Start for GetChild(0) to return it.
        main.AddComponent<UIBase>().elementSets = new[] { new UiElementSet { elements = new[] { main.transform.GetChild(0), Btn(main, "Start", menu, "StartGame").transform } } };
        LevelSelectionHandler selection = select.AddComponent<LevelSelectionHandler>();
        Btn(select, "Level", selection, "PlayLevel");
        Btn(select, "Menu", h, "ShowMenu");
        Btn(upgrade, "Play", h, "ShowPage");
        Btn(upgrade, "Menu", h, "ShowMenu");
        // The sound toggles go on MainMenu. In the page array, with its three null slots, MainMenu
        // has index 0, LevelSelection 4 and Upgrade 5.
        Pages(h, sound, main, main, null, null, null, select, upgrade);
    }

    static void BuildLevels()
    {
        SoundManager sound = NewScene();
        GameObject ui = Canvas("UI");
        UiHandler h = ui.AddComponent<UiHandler>();
        GameObject ingame = Page(ui, "InGame"), failed = Page(ui, "LevelFailed"), complete = Page(ui, "LevelComplete"), cont = Page(ui, "Continue"), pause = Page(ui, "Pause");
        // The order of the text fields is: InGame score, then LevelComplete score, flips and
        // coins.
        h.textfields = new[] { Label(ingame, "Score"), Label(complete, "Score"), Label(complete, "Flips"), Label(complete, "Coins") };
        h.pauseButton = Btn(ingame, "Pause", h, "PauseGame");
        h.fuelLevelImg = Obj(ingame, "Fuel").AddComponent<Image>();
        GameObject notice = Obj(ingame, "SavePointNotice");
        notice.AddComponent<Image>();
        Label(notice, "Notice").text = "Save point";
        Set(h, "savePoint", notice.transform);
        h.lfTitle = Label(failed, "Title");
        // The Next button on LevelFailed calls Retry, and its Text child named NextButton goes
        // into _retryText.
        Set(h, "_retryText", Label(Btn(failed, "Next", h, "Retry").gameObject, "NextButton"));
        Btn(failed, "Retry", h, "OnlyRetry");
        Btn(failed, "Menu", h, "GoMenu");
        h.lcTitle = Label(complete, "Title");
        Btn(complete, "Next", h, "NextLevel");
        Btn(complete, "Menu", h, "GoMenu");
        Set(h, "failTxt", Label(cont, "Message"));
        Set(h, "failtimer", Obj(cont, "Timer").AddComponent<Image>());
        Set(h, "timerTxt", Label(cont, "Countdown"));
        Set(h, "continueBtn", Btn(cont, "Continue", h, "VideoContinue"));
        // Both the Continue and TestVideo buttons call VideoContinue.
        Set(h, "testVideoButton", Btn(cont, "TestVideo", h, "VideoContinue"));
        Btn(cont, "Exit", h, "ExitGame");
        Btn(pause, "Resume", h, "ResumeGame");
        Btn(pause, "Menu", h, "GoMenu");
        // Page indices are InGame 0, LevelFailed 1, LevelComplete 2, Continue 3 and Pause 4, so
        // the 2 that FinishLine passes to ShowPage is LevelComplete. The sound toggles go on
        // InGame.
        Pages(h, sound, ingame, ingame, failed, complete, cont, pause);

        // The controls have their own canvas, outside the pages, so Pedals and Lean stay clickable
        // whichever page is shown; each takes one float argument.
        GameObject controls = Canvas("MobileControls");
        MobileControls mc = controls.AddComponent<MobileControls>();
        Btn(controls, "Pedals", mc, "SetAcc");
        Btn(controls, "Lean", mc, "SetLean");
        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        // The camera starts at (0, 1); CamFollow2D keeps its z and moves its x and y with the
        // player.
        Obj(null, "Main Camera", 0, 1).AddComponent<CamFollow2D>();
        GameObject all = new GameObject("Levels");
        levels.Add(Level(all, "Level1", 300));
        levels.Add(Level(all, "Level2", 400));
        // allLevels is filled only after both levels exist and are listed.
        Set(all.AddComponent<LevelHandler>(), "allLevels", levels.ToArray());
        // Seen lists this effect only while it is active, because FindObjectsOfType skips inactive
        // objects.
        Obj(null, "FinishEffects").AddComponent<ParticleSystem>().emissionRate = 10;
        // This field is set after AddComponent<GameManager>, which works only because Awake waits
        // until the build ends, and GameManager.Awake reads _mainCar.
        manager._mainCar = Player();
    }

    // A ground on the OpponentPath layer from x -20 to 1000 with its top at y 0, ending in a drop at each end.
    static GameObject Level(GameObject all, string name, float finish)
    {
        GameObject level = Obj(all, name), ground = Obj(level, "Ground", 490, -1);
        ground.layer = LayerMask.NameToLayer("OpponentPath");
        ground.AddComponent<BoxCollider2D>().size = new Vector2(1020, 2);
        Truck(level, "Opponent", 5, CONTROLS.auto).MaxSpeed = 8;
        // In both levels the fuel can at 100 and the save point at 150 come before the finish at
        // 300 or 400.
        Trigger<FuelCan>(level, 100);
        Trigger<SavePoint>(level, 150);
        Trigger<FinishLine>(level, finish);
        return level;
    }

    static void Trigger<T>(GameObject level, float x) where T : Component, new()
    {
        // The box is centred 1 above the level origin, so it spans x within 0.5 of the given x and
        // y from -1 to 3; Physics2D.Triggers fires when a body's position falls inside it.
        GameObject g = Obj(level, typeof(T).Name, x, 1);
        g.AddComponent<T>();
        BoxCollider2D c = g.AddComponent<BoxCollider2D>();
        c.isTrigger = true;
        c.size = new Vector2(1, 4);
    }

    static TruckController Truck(GameObject parent, string name, float x, CONTROLS controls)
    {
        GameObject t = Obj(parent, name, x, 1);
        t.AddComponent<Rigidbody2D>().mass = 30;
        t.AddComponent<BoxCollider2D>().size = new Vector2(3, 0.8f);
        // Each wheel has its own Rigidbody2D, so a wheel entering a trigger reports its circle
        // collider, whose attachedRigidbody is the wheel's body, not the truck's.
        foreach (var (wheel, wx) in new[] { ("BackWheel", -1.2f), ("FrontWheel", 1.2f) })
        {
            GameObject w = Obj(t, wheel, wx, -0.5f);
            w.AddComponent<CircleCollider2D>().radius = 0.4f;
            w.AddComponent<Rigidbody2D>();
        }
        TruckController c = t.AddComponent<TruckController>();
        c.controlss = controls;
        return c;
    }

    static GameObject Player()
    {
        // The player is built at the scene root, outside every level, so it is not among Seen's
        // level entries.
        TruckController p = Truck(null, "Player", 0, CONTROLS.user);
        GameObject t = p.gameObject, front = Obj(t, "front"), rear = Obj(t, "rear"), dummy = Obj(t, "dummy");
        Obj(front, "wheel", 1.2f, -0.5f);
        Obj(rear, "wheel", -1.2f, -0.5f);
        dummy.SetActive(false);
        Set(p, "frontWheels", front);
        Set(p, "rareWheels", rear);
        Set(p, "dummyWheels", dummy);
        p.joint1 = t.AddComponent<WheelJoint2D>();
        p.joint2 = t.AddComponent<WheelJoint2D>();
        p.fireEff1 = Effect(t, "fire", 10);
        p.fireEff2 = Effect(t, "fire", 10);
        p.DustEff = Effect(t, "dust", 0);
        // The explosion sits at the root and starts inactive, so Seen lists it only once something
        // activates it.
        p.exp = Effect(null, "explosion", 10).gameObject;
        p.exp.SetActive(false);
        // FailChecker reaches the truck through transform.parent, so it must be a direct child of
        // the player.
        Obj(t, "FailChecker").AddComponent<FailChecker>();
        return t;
    }

    // Starts a scene: forgets the old scene's buttons, pages and levels, and makes the scene's SoundManager.
    static SoundManager NewScene()
    {
        buttons.Clear();
        pages.Clear();
        levels.Clear();
        // The music source is assigned before SoundManager.Awake runs, which reads music.mute.
        SoundManager s = new GameObject("SoundManager").AddComponent<SoundManager>();
        s.music = s.gameObject.AddComponent<AudioSource>();
        // These clip names are what Seen prints under sounds.
        s.source2clips = Clips("engine idle", "engine accelerating");
        s.musicClips = Clips("music 0", "music 1", "music 2", "music 3");
        return s;
    }

    static void Pages(UiHandler h, SoundManager sound, GameObject soundButtons, params GameObject[] p)
    {
        // The pages array takes p in the given order, so a page's index is its position in p,
        // nulls included.
        Set(h, "pages", p);
        Set(h, "_soundManager", sound);
        // The wiring is crosswise: the button named SoundOn calls SoundOff and goes into sounOn,
        // and the button named SoundOff calls SoundOn and goes into soundOff.
        Set(h, "sounOn", Btn(soundButtons, "SoundOn", h, "SoundOff").gameObject);
        Set(h, "soundOff", Btn(soundButtons, "SoundOff", h, "SoundOn").gameObject);
    }

    static AudioClip[] Clips(params string[] names) => names.Select(n => new AudioClip { name = n }).ToArray();

    static GameObject Obj(GameObject parent, string name, float x = 0, float y = 0)
    {
        GameObject g = new GameObject(name);
        // Setting the parent first keeps the world position through the Transform setter; the next
        // line then overwrites it with the local offset.
        if (parent) g.transform.parent = parent.transform;
        g.transform.localPosition = new Vector3(x, y);
        return g;
    }

    static GameObject Canvas(string name)
    {
        GameObject g = new GameObject(name);
        g.AddComponent<Canvas>();
        return g;
    }

    static GameObject Page(GameObject ui, string name)
    {
        GameObject g = Obj(ui, name);
        // Pages are created switched off, so none shows until something activates it.
        g.SetActive(false);
        pages.Add(g);
        return g;
    }

    static Text Label(GameObject parent, string name) => Obj(parent, name).AddComponent<Text>();

    static ParticleSystem Effect(GameObject parent, string name, float rate)
    {
        ParticleSystem e = Obj(parent, name).AddComponent<ParticleSystem>();
        e.emissionRate = rate;
        return e;
    }

    static Button Btn(GameObject parent, string name, Component target, string method)
    {
        GameObject g = Obj(parent, name);
        g.AddComponent<Image>();
        Button b = g.AddComponent<Button>();
        // The stub Button has no click list, so this record is the only way Click finds a button's
        // target and method.
        buttons.Add((b, target, method));
        return b;
    }

    // Sets a serialized field, as the editor's inspector does.
    static void Set(object o, string field, object value)
    {
        // The walk from the runtime type up through its base types finds private fields declared
        // in a base class, and the first class that declares the name wins. A name no class
        // declares ends in a NullReferenceException once t passes object.
        for (Type t = o.GetType(); ; t = t.BaseType)
            if (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f)
            {
                f.SetValue(o, value);
                return;
            }
    }
}
