/*
 * Builds a test scene of the game from code and drives it from standard input in place of the
 * Unity editor and player loop. The top-level statements register Build as the scene, load it, and
 * run one 0.1 s frame. They then hand each input line to Command, print any exception as an error
 * line, and read on. Build creates every object inactive through Make and With, sets serialized
 * fields by name, and wakes them all at once with Activate. Command turns press, wait, send and
 * show into key presses, runs of frames, SendMessage calls and a printout of the active objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The host's part: Unity would load the scene and run the frames; here the commands on standard input drive them
Engine.Register("MainScene", MainScene.Build);
// LoadScene destroys every object not marked kept and then runs the builder found under this name;
// an unknown name only logs an error and builds nothing.
SceneManager.LoadScene("MainScene");
MainScene.Run(0.1f); // the first frame, as Unity runs it after loading
// Reads commands until standard input ends; a command that throws prints its message and the loop
// goes on to the next line.
for (string line; (line = Console.ReadLine()) != null;)
{
    try
    {
        MainScene.Command(line);
    }
    catch (Exception e)
    {
        Console.WriteLine($"error: {e.Message}");
    }
}

public static class MainScene
{
    /// <summary>
    /// Objects made since the last Activate, in the order made, which is also the order in which
    /// Activate wakes them.
    /// </summary>
    static readonly List<GameObject> made = new List<GameObject>();

    // An object of the scene, inactive until Activate, so that its fields are set before Awake
    public static GameObject Make(string name, float x = 0, float z = 0, params Type[] types)
    {
        var go = new GameObject(name, types);
        go.SetActive(false);
        go.transform.position = new Vector3(x, 0, z);
        made.Add(go);
        return go;
    }

    /// <summary>
    /// Adds T and sets each named field on it before the object wakes, then returns the component
    /// so that the caller can set more on it, as Build does with player.
    /// </summary>
    public static T With<T>(this GameObject go, params (string field, object value)[] fields) where T : Component, new()
    {
        var component = go.AddComponent<T>();
        foreach (var (field, value) in fields) Engine.Set(component, field, value);
        return component;
    }

    public static void Activate()
    {
        made.ForEach(go => go.SetActive(true));
        // Cleared so that a later Build, after a reload, wakes only the objects it made itself.
        made.Clear();
    }

    static RectTransform Ui(string name) => (RectTransform)Make(name, 0, 0, typeof(RectTransform)).transform;

    static TMP_Text Text(string name) => Ui(name).gameObject.With<TMP_Text>();

    public static void Build()
    {
        var audio = Make("Audio").With<AudioManager>();
        foreach (var id in new[] { "NightTheme1", "NightTheme2", "DayTheme1", "DayTheme2", "PopUp" })
        {
            // PopUp lasts 1 s (44100 samples at 44100 Hz) and plays once; each theme lasts 60 s
            // and loops.
            var clip = AudioClip.Create(id, id == "PopUp" ? 44100 : 44100 * 60, 1, 44100, false);
            audio.sounds.Add(new Sound { id = id, clip = clip, loop = id != "PopUp" });
        }

        var world = Make("World");
        world.With<WorldManager>();
        world.With<PlayerStats>();
        world.With<ScoreManager>();
        world.With<PointManager>();
        var moon = Make("Moon");
        world.With<WorldVisualManager>(("dayObject", Make("Sun")), ("nightObject", moon));
        var social = Ui("SocialPanel").gameObject;
        world.With<UIManager>(("socialPanel", social));

        var camera = Make("Main Camera", 0, -10);
        camera.tag = "MainCamera";
        camera.With<Camera>();

        Make("Point1", -8, 8).With<Point>();
        Make("Point2", 8, 8).With<Point>();
        Make("Point3", 8, -8).With<Point>();
        Make("Point4", -8, -8).With<Point>();
        Make("House1", -14, 0).With<NightHouse>();
        Make("House2", 14, 0).With<NightHouse>();

        var player = Make("Player");
        player.tag = "Player";
        // PlayerMovement requires a CharacterController, so one is added first; that controller is
        // the Collider a send command passes when Player is named as the other object.
        player.With<PlayerMovement>();

        foreach (var (name, x) in new[] { ("NPC1", -3f), ("NPC2", 3f) })
        {
            var npc = Make(name, x, 0);
            npc.With<NPC>();
            // The Collider lets a send command pass this NPC as the other object.
            npc.With<Collider>();
            var parts = npc.With<NpcParts>();
            parts.armLeft = Make(name + " LeftArm", x).With<ArmComponent>(("armData", new Arm())).gameObject;
            parts.armRight = Make(name + " RightArm", x).With<ArmComponent>(("armData", new Arm())).gameObject;
            parts.legLeft = Make(name + " LeftLeg", x).With<LegComponent>(("legData", new Leg())).gameObject;
            parts.legRight = Make(name + " RightLeg", x).With<LegComponent>(("legData", new Leg())).gameObject;
            parts.head = Make(name + " Head", x).With<HeadComponent>(("head", new Head())).gameObject;
        }

        var car = Make("Car", -20, -20);
        // The car starts on the first of four corner waypoints at ±20 on x and z, named Waypoint1
        // to Waypoint4.
        var waypoints = new[] { (-20, -20), (20, -20), (20, 20), (-20, 20) }
            .Select((p, i) => Make("Waypoint" + (i + 1), p.Item1, p.Item2).transform).ToArray();
        car.With<CarMovement>(("points", waypoints));
        car.With<CarHit>();
        car.With<Collider>();

        Make("Sprite", 0, 5).With<Billboard>();

        var menu = Make("Menu");
        menu.With<CharacterMenu>(("panel", Ui("MenuPanel")), ("dayText", Text("Days")), ("killText", Text("Kills")),
            ("moveText", Text("Moves")), ("LeftArmProcent", Text("LeftArm")), ("RightArmProcent", Text("RightArm")),
            ("LeftLegProcent", Text("LeftLeg")), ("RightLegProcent", Text("RightLeg")), ("HeadProcent", Text("Head")))
            .player = player;
        menu.With<Tomain>();

        Make("Banner").With<DayNightUI>(("panel", Ui("BannerPanel")), ("icon", Ui("BannerIcon").gameObject.With<Image>()),
            ("text", Text("BannerText")), ("background", Ui("BannerBackground").gameObject.With<Image>()),
            ("sunSprite", new Sprite { name = "Sun" }), ("moonSprite", new Sprite { name = "Moon" }),
            ("dayPanelBackground", new Sprite { name = "DayPanel" }), ("nightPanelBackground", new Sprite { name = "NightPanel" }));

        Make("Intro").With<IntroUIAndCamera>(("cameraTransform", camera.transform),
            ("cameraTarget", Make("CameraTarget", 0, -4).transform), ("returnButton", Ui("ReturnButton").gameObject));

        var zombie = Make("Zombie", 5, -3);
        Make("Grave", 5, -3).With<GraveIntro>(("coffinLid", Make("Lid", 5, -3).transform), ("zombie", zombie.transform),
            ("zombieAnimator", zombie.With<Animator>()));

        Make("WorldTest").With<TestWOrldTest>();

        Activate();
        // The moon and the social panel wake with the rest and are only hidden afterwards, since
        // Activate would turn them back on; the scene so starts by day with the panel closed.
        moon.SetActive(false);
        social.SetActive(false);
    }

    public static void Run(float seconds)
    {
        // Runs Math.Round(seconds × 10) frames of 0.1 s each: 2.5 gives 25 frames, 0.04 gives
        // none.
        for (int i = 0; i < Math.Round(seconds * 10); i++) Engine.Frame(0.1f);
    }

    /// <summary>
    /// Only objects that are active are searched, so a hidden object can't be the target or the
    /// other object of send.
    /// </summary>
    public static GameObject Find(string name) =>
        Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == name)?.gameObject;

    public static void Command(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            // Key names must match KeyCode exactly, so "press w" falls to unknown command; after
            // the press one 0.1 s frame runs so that scripts can read it.
            case "press" when words.Length == 2 && Enum.TryParse(words[1], out KeyCode key):
                Engine.Press(key);
                Run(0.1f);
                break;
            // Seconds are parsed with the invariant culture, so "1.5" works whatever the system
            // locale.
            case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                Run(seconds);
                break;
            // Form is "send target method [other]": the method is called on each script of target
            // with other's Collider, or null when other is left out or has none.
            case "send" when words.Length == 3 || words.Length == 4:
                var target = Find(words[1]);
                var other = words.Length == 4 ? Find(words[3]) : null;
                if (target == null || (words.Length == 4 && other == null))
                    Console.WriteLine($"no active object {(target == null ? words[1] : words[3])}");
                else
                    target.SendMessage(words[2], other?.GetComponent<Collider>());
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine($"unknown command: {line}");
                break;
        }
    }

    static void Show()
    {
        var playing = Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name);
        Console.WriteLine($"day: {WorldManager.Instance.isDay}; playing: {string.Join(", ", playing)}");
        foreach (var t in Object.FindObjectsOfType<Transform>())
        {
            var text = t.GetComponent<TMP_Text>();
            // UI objects print their anchored position, the rest their world position, each with
            // two decimals.
            string position = t is RectTransform r ? r.anchoredPosition.ToString() : t.position.ToString();
            // text is tested through the Object bool conversion, which is false when there is no
            // TMP_Text.
            Console.WriteLine($"  {t.name} {position}{(text ? $" \"{text.text}\"" : "")}");
        }
    }
}
