// The start: does the engine player's part for the game in src/. It holds the table of scenes (the
// script objects each scene has, with their inspector values), reads an input script and runs frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Each Run fills the scene table, builds the start scene at frame 0, then drives EngineLoop one
/// frame per script step, setting Input before every Step.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        return Run(args, Console.In, Console.Out);
    }

    /// <summary>
    /// [--scene NAME] [--seed N] [--platform P] [--screen WxH] [--prefs FILE] [field=value ...];
    /// the input script, one instruction a line: wait N, press KEY..., hold KEY N, click X Y,
    /// until SCENE N. Returns 1 where an until is not met.
    /// </summary>
    public static int Run(string[] args, TextReader script, TextWriter trace)
    {
        // The scene built first unless --scene names another key of SceneManager.scenes; an
        // unknown name makes Load throw at the dictionary lookup.
        string start = "logo";
        Dictionary<string, string> fields = new Dictionary<string, string>();
        // Seeded from the clock so runs differ; a --seed among the arguments reseeds it, giving
        // the same Random.Range sequence on each run.
        UnityEngine.Random.InitState(Environment.TickCount);
        // These defaults are set on every call because the engine keeps them in static fields,
        // which would otherwise carry values from an earlier Run in the same process.
        Application.platform = RuntimePlatform.LinuxPlayer;
        Screen.width = 480;
        Screen.height = 320;
        // Each option takes the next argument through ++i, so an option left last throws
        // IndexOutOfRangeException; --screen 800x600 gives a width of 800 and a height of 600.
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--scene": start = args[++i]; break;
                case "--seed": UnityEngine.Random.InitState(int.Parse(args[++i])); break;
                case "--platform": Application.platform = System.Enum.Parse<RuntimePlatform>(args[++i]); break;
                case "--prefs": PlayerPrefs.path = args[++i]; break;
                case "--screen":
                    string[] wh = args[++i].Split('x');
                    Screen.width = int.Parse(wh[0]);
                    Screen.height = int.Parse(wh[1]);
                    break;
                default:
                    // Splits at the first '=' only, so a=b=c sets field a to b=c; an argument
                    // without '=' leaves one part and kv[1] throws, and a repeated key keeps its
                    // last value.
                    string[] kv = args[i].Split('=', 2);
                    fields[kv[0]] = kv[1];
                    break;
            }
        }
        // The table must be filled before Load, which calls the entry for start straight away.
        Scenes(fields);
        EngineLoop.Reset();
        EngineLoop.trace = trace;
        // The start scene is built before any Step, so its Start methods run in frame 1.
        EngineLoop.Load(start);
        int result = Play(script);
        // The engine writes its preferences when the player quits.
        PlayerPrefs.Save();
        return result;
    }

    private static int Play(TextReader script)
    {
        // Every frame reports the point of the last click, or this starting position before any
        // click.
        Vector3 mouse = Input.mousePosition;
        string line;
        while ((line = script.ReadLine()) != null)
        {
            // Runs of spaces count as one separator; blank lines and lines starting with # are
            // skipped.
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) continue;
            switch (w[0])
            {
                case "wait":
                    // wait N steps N frames with no key or button held, so anything a hold left
                    // down is released in the first of them.
                    for (int i = 0; i < int.Parse(w[1]); i++) Frame(new KeyCode[0], false, mouse);
                    break;
                case "press":
                    // press gives one frame with all the named keys held, then one with none, so
                    // GetKeyDown sees them in the first frame unless a hold had them held in the
                    // frame before.
                    List<KeyCode> keys = new List<KeyCode>();
                    for (int i = 1; i < w.Length; i++) keys.Add(System.Enum.Parse<KeyCode>(w[i]));
                    Frame(keys, false, mouse);
                    Frame(new KeyCode[0], false, mouse);
                    break;
                case "hold":
                    KeyCode key = System.Enum.Parse<KeyCode>(w[1]);
                    // GetKeyDown is true only in the first of the N frames; the key stays held
                    // until the next instruction's frame releases it, unless that frame holds it
                    // too.
                    for (int i = 0; i < int.Parse(w[2]); i++) Frame(new[] { key }, false, mouse);
                    break;
                case "click":
                    // X and Y are screen pixels from the bottom left; a pressed frame then a
                    // released one, so GetMouseButtonDown fires once per click.
                    mouse = new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0f);
                    Frame(new KeyCode[0], true, mouse);
                    Frame(new KeyCode[0], false, mouse);
                    break;
                case "until":
                    // Only a load after this line that names SCENE ends the wait, so staying in
                    // the current scene never meets it; with N = 2 two frames run, then left is 0,
                    // the miss is traced and Play returns 1 without reading further.
                    int left = int.Parse(w[2]);
                    int loads = EngineLoop.loads;
                    while (!(EngineLoop.loads > loads && EngineLoop.scene == w[1]))
                    {
                        if (left-- <= 0)
                        {
                            EngineLoop.Trace("until " + w[1] + " not reached");
                            return 1;
                        }
                        Frame(new KeyCode[0], false, mouse);
                    }
                    break;
                default:
                    // The exception leaves Run before PlayerPrefs.Save, so nothing is saved.
                    throw new ArgumentException("unknown instruction: " + line);
            }
        }
        return 0;
    }

    private static void Frame(IEnumerable<KeyCode> keys, bool mouseButton, Vector3 mouse)
    {
        Input.SetFrame(keys, mouseButton, mouse);
        EngineLoop.Step();
    }

    private static Sprite[] Sprites(string name, int count)
    {
        Sprite[] sprites = new Sprite[count];
        // Sprites("dice", 6) gives sprites named dice_0 to dice_5.
        for (int i = 0; i < count; i++) sprites[i] = new Sprite { name = name + "_" + i };
        return sprites;
    }

    private static T Make<T>(string name) where T : Component, new()
    {
        return new GameObject(name).AddComponent<T>();
    }

    /// <summary>What every scene holds: the fade cover, the main camera and, where none was kept, the sound manager.</summary>
    private static void Common()
    {
        Make<FadeChange>("Fade");
        GameObject cam = new GameObject("Main Camera");
        // The camera stays at x and y 0, so a click at the screen centre maps to world 0,0.
        cam.transform.position = new Vector3(0f, 0f, -10f);
        cam.AddComponent<Camera>();
        cam.AddComponent<CameraSizeSet>();
        // Has skips destroyed objects, so a sound manager that survived the last load prevents a
        // second one, with its sources and clip tables, from being built.
        if (EngineLoop.Has("SoundManager")) return;
        SoundManager sm = Make<SoundManager>("SoundManager");
        // Each source is a child of the sound manager named BGM0, BGM1 or SE, the names that play
        // and stop trace lines show.
        AudioSource Source(string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = sm.transform;
            return go.AddComponent<AudioSource>();
        }
        sm.bgmSource = new[] { Source("BGM0"), Source("BGM1") };
        sm.seSource = Source("SE");
        // Both enums begin with None = -1, which has no clip.
        sm.bgmtrack = new AudioClip[System.Enum.GetValues(typeof(Enum.BGM)).Length - 1];
        sm.bgmloopf = new bool[sm.bgmtrack.Length];
        for (int i = 0; i < sm.bgmtrack.Length; i++)
        {
            // Clip i takes the name of the enum member with value i, which is the name the trace
            // prints when it plays.
            sm.bgmtrack[i] = new AudioClip { name = ((Enum.BGM)i).ToString() };
            // The logo's jingle plays once; every other track loops.
            sm.bgmloopf[i] = (Enum.BGM)i != Enum.BGM.O_TJ_001951;
        }
        sm.setrack = new AudioClip[System.Enum.GetValues(typeof(Enum.SE)).Length - 1];
        for (int i = 0; i < sm.setrack.Length; i++) sm.setrack[i] = new AudioClip { name = ((Enum.SE)i).ToString() };
    }

    private static void Scenes(Dictionary<string, string> fields)
    {
        // Each entry runs on every Load of its scene, so the scene's objects are built afresh each
        // time it is entered.
        SceneManager.scenes["logo"] = () =>
        {
            Common();
            Make<RogoTimer>("RogoTimer").Chr = Sprites("rogo", 12);
            Make<ResourcesLoader>("ResourcesLoader");
        };
        SceneManager.scenes["intro"] = () =>
        {
            Common();
            Make<Intro_ButtonCtrl>("Ground").myChr = Sprites("intro", 32);
        };
        SceneManager.scenes["title"] = () =>
        {
            Common();
            Title_ButtonCtrl t = Make<Title_ButtonCtrl>("Title_ButtonCtrl");
            t.myChr = Sprites("chara", 4);
            t.plcomChr = Sprites("plcom", 2);
            // The privacy link sits in the bottom right corner of a 480x320 view.
            Title_PrivacyLink link = Make<Title_PrivacyLink>("PrivacyLink");
            // While the camera keeps size 1.6 on a 320-pixel-high screen one pixel is 0.01 units,
            // so this box spans pixels 420 to 480 across and 0 to 30 up, around a click at 450 15.
            link.transform.position = new Vector3(2.1f, -1.45f, 0f);
            link.gameObject.AddComponent<Collider2D>().size = new Vector2(0.6f, 0.3f);
        };
        SceneManager.scenes["game"] = () =>
        {
            Common();
            // Game_Main scrolls the field by moving its own object, the parent of the field.
            Game_Main g = Make<Game_Main>("ScrollParent");
            g.plcomChr = Sprites("plcom", 2);
            g.numberChr = Sprites("number", 10);
            g.spacegoalChr = Sprites("spacegoal", 2);
            g.itemChr = Sprites("item", 17);
            g.lnumberChr = Sprites("lnumber", 10);
            g.litemChr = Sprites("litem", 17);
            g.diceChr = Sprites("dice", 6);
            g.myChr = Sprites("my", 4 * 23);
            g.mysubChr = Sprites("mysub", 22);
            g.effectChr = Sprites("effect", 11);
            // The item box, 100 pixels to a unit: Game_Main places its slots in pixels.
            Transform box = new GameObject("Select").transform.Find("ItemBox");
            box.position = new Vector3(0f, -0.9f, 0f);
            box.localScale = new Vector3(0.01f, 0.01f, 1f);
            // OverlapPoint multiplies size by world scale, so each 44 collider on slots 0 to 3 is
            // 0.44 units, 44 screen pixels at the default view.
            for (int i = 0; i < 4; i++) box.Find(i.ToString()).gameObject.AddComponent<Collider2D>().size = new Vector2(44f, 44f);
            GameObject pad = new GameObject("GPad_Pause");
            // At the default 480x320 view the pause pad is centred on screen pixel 415 255 and
            // spans 40 pixels each way.
            pad.transform.position = new Vector3(1.75f, 0.95f, 0f);
            pad.AddComponent<Collider2D>().size = new Vector2(0.4f, 0.4f);
        };
        SceneManager.scenes["result"] = () =>
        {
            Common();
            Make<Result_ButtonCtrl>("Result_ButtonCtrl").myChr = Sprites("result", 24);
        };
        SceneManager.scenes["debug"] = () =>
        {
            Common();
            _Debug_Status d = Make<_Debug_Status>("_Debug_Status");
            foreach (KeyValuePair<string, string> kv in fields)
            {
                // A name that is not a public field throws only here, when the debug scene loads,
                // not while the arguments are read.
                FieldInfo f = typeof(_Debug_Status).GetField(kv.Key) ?? throw new ArgumentException("no field " + kv.Key);
                f.SetValue(d, Parse(f.FieldType, kv.Value));
            }
        };
    }

    /// <summary>Whole numbers, true/false, enums by name, arrays comma-separated.</summary>
    private static object Parse(Type type, string value)
    {
        // Each comma starts a new element, so "1,2,3" gives a three-element int[]; an empty value
        // gives one empty part, which int.Parse rejects.
        if (type.IsArray)
        {
            string[] parts = value.Split(',');
            Array a = Array.CreateInstance(type.GetElementType(), parts.Length);
            for (int i = 0; i < parts.Length; i++) a.SetValue(Parse(type.GetElementType(), parts[i]), i);
            return a;
        }
        // Enum names match case-sensitively, and Enum.Parse also takes a number string.
        if (type.IsEnum) return System.Enum.Parse(type, value);
        if (type == typeof(bool)) return bool.Parse(value);
        // Any other type is read as an int, which SetValue refuses for a field that cannot hold
        // one.
        return int.Parse(value);
    }
}
