/*
 * Runs scene "10" or "Wheel" from standard input: Main builds the chosen scene through Start, then
 * Run turns each input line into frames, held keys, button presses, ad answers or printed views of
 * objects. Start resets the Host, loads player prefs, registers the two scene builders and runs
 * one frame, so the scene's active behaviours get Awake, Start and a first Update before any
 * command. BuildGame and BuildWheel create the objects and set the fields that the game scripts
 * read, and buttons maps each button name to the action a click runs. Show and Format print an
 * object and the public fields of its components, one line per component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The host: builds scene "10" and the wheel scene, steps frames, passes keys and button presses
/// read from standard input, and prints what a player would see.
/// </summary>
public static class Program
{
    /// <summary>
    /// Read by Start through Host.UsePrefs and rewritten by PlayerPrefs.SetInt, so saved values
    /// carry over from one run of Main to the next.
    /// </summary>
    public const string PrefsFile = "playerprefs.txt";
    public const string WheelShader = "Hidden/Example/Wheel Motion";
    /// <summary>
    /// Layer of every cube template and its copies; the detectors get the mask 1 &lt;&lt; 8 = 256,
    /// which lets Physics.Raycast see only objects on this layer.
    /// </summary>
    public const int CubesLayer = 8;
    public static MaterialFactory Materials;
    /// <summary>
    /// Button name to the action a click runs. Button fills it while a scene is built, and
    /// BuildGame clears it first so names from an earlier build do not linger.
    /// </summary>
    static readonly Dictionary<string, Action> buttons = new Dictionary<string, Action>();

    public static void Main(string[] args)
    {
        // With no argument the game scene "10" is played; a name other than "10" or "Wheel" throws
        // KeyNotFoundException, because Host.LoadScene indexes Scenes directly.
        Start(args.Length > 0 ? args[0] : "10", PrefsFile);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Run(line);
        }
        Materials.Dispose();
    }

    public static void Start(string scene, string prefsFile)
    {
        // Reset must come first: it clears scene builders, shaders, held keys, routines and prefs,
        // so anything registered before it would be lost.
        Host.Reset();
        Host.UsePrefs(prefsFile);
        // Every ad is answered Finished until the "ad" command picks another answer.
        Advertisement.playerAnswer = ShowResult.Finished;
        Materials = new MaterialFactory();
        // Shader.Find gives null for any name not added here; BuildGame's materials ask for
        // "Standard".
        Host.AddShader("Standard");
        Host.AddShader(WheelShader);
        Host.Scenes["10"] = BuildGame;
        Host.Scenes["Wheel"] = BuildWheel;
        // Builds the scene at once; the Frame after it runs Awake, Start and Update, so the first
        // command meets a started scene.
        Host.LoadScene(scene);
        Host.Frame();
    }

    public static void Run(string line)
    {
        // Repeated spaces are dropped, so "key  W   5" reads as three words; rest rejoins the
        // words after the first with single spaces, which is how names containing spaces arrive.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var rest = string.Join(" ", words.Skip(1));
        // The last word as an int, or -1 when it is not one: "frames 3" gives 3, while "frames"
        // alone or "frames -2" fall to unknown command, since that case needs count >= 0.
        int count = words.Length > 0 && int.TryParse(words.Last(), out var n) ? n : -1;
        switch (words.FirstOrDefault())
        {
            // A blank line gives no words and does nothing.
            case null:
                break;
            case "frames" when count >= 0:
                Frames(count);
                break;
            // "key W 5" holds W for the next five frames and runs them; GetKey is true in all
            // five, GetKeyDown only in the first.
            case "key" when words.Length == 3 && count >= 0:
                // Key names are matched case-sensitively against KeyCode, e.g. "W" or "UpArrow".
                if (!Enum.TryParse<KeyCode>(words[1], out var key))
                {
                    Console.WriteLine("unknown key: " + words[1]);
                    break;
                }
                Host.HoldKey(key, count);
                Frames(count);
                break;
            case "click":
                if (!buttons.TryGetValue(rest, out var press))
                {
                    Console.WriteLine("unknown button: " + rest);
                    break;
                }
                // The press runs inside the frame, after Start and before Update, and only if an
                // active, undestroyed object with the button's name exists at that moment;
                // GameStart, inactive as built, answers "is not shown".
                Host.Frame(() =>
                {
                    if (GameObject.Find(rest) == null)
                    {
                        Console.WriteLine(rest + " is not shown");
                    }
                    else
                    {
                        press();
                    }
                });
                break;
            case "show":
                Show(rest);
                break;
            case "ad":
                // Names are matched case-sensitively; every ad shown afterwards gets this answer.
                if (Enum.TryParse<ShowResult>(rest, out var answer))
                {
                    Advertisement.playerAnswer = answer;
                }
                else
                {
                    Console.WriteLine("unknown ad answer: " + rest);
                }
                break;
            case "material":
                // An ArgumentException from Materials.Get is printed as the reply and the loop
                // goes on; other exceptions are not caught here.
                try
                {
                    Console.WriteLine("material: " + Materials.Get(rest).name);
                }
                catch (ArgumentException e)
                {
                    Console.WriteLine(e.Message);
                }
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Host.Frame();
        }
    }

    static void Show(string name)
    {
        // Searches scene objects only, assets excluded and inactive ones included; with duplicate
        // names, such as the many BlueCube copies, the earliest created wins.
        var shown = Host.Objects.FirstOrDefault(g => g.name == name);
        if (shown == null)
        {
            Console.WriteLine("unknown object: " + name);
            return;
        }
        // The position printed is the local position plus all parents' positions.
        Console.WriteLine(name + ": " + (shown.activeInHierarchy ? "active" : "inactive") + " at " + Format(shown.transform.position));
        foreach (var c in shown.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            // Only public instance fields, inherited ones included, are printed; properties are
            // not, and name and hideFlags from Object are left out.
            var fields = c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.DeclaringType != typeof(Object));
            Console.WriteLine("  " + c.GetType().Name + ": " + string.Join(", ", fields.Select(f => f.Name + " " + Format(f.GetValue(c)))));
        }
    }

    static string Format(object value)
    {
        // Case order matters: Material and Component come before Object, and string before
        // IEnumerable, since each later case would also match.
        switch (value)
        {
            case null:
                return "null";
            case Material m:
                // A material named Blue with no floats prints "Blue"; with a float x of 0.5 it
                // prints "Blue x=0.5".
                return m.name + string.Concat(m.floats.Select(f => " " + f.Key + "=" + Format(f.Value)));
            case Component c:
                // A destroyed component tests false and prints "none"; a live one prints its
                // GameObject's name.
                return c ? c.gameObject.name : "none";
            case Object o:
                return o ? o.name : "none";
            case Vector3 v:
                return "(" + Format(v.x) + ", " + Format(v.y) + ", " + Format(v.z) + ")";
            case Color c:
                // Alpha is not printed: new Color(1, 1, 1) shows as (1, 1, 1).
                return "(" + Format(c.r) + ", " + Format(c.g) + ", " + Format(c.b) + ")";
            case float f:
                // At most three decimals, trailing zeros dropped: 0.2f prints 0.2, 1f/3 prints
                // 0.333.
                return f.ToString("0.###");
            case string s:
                return s;
            case IEnumerable e:
                // Arrays such as FirstPrefabs print as [BlueRow, RedRow, BlueRow, RedRow], each
                // element formatted by this method.
                return "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]";
            default:
                return value.ToString();
        }
    }

    static GameObject Make(string name, GameObject parent, params Type[] components)
    {
        // The GameObject constructor adds the object to Host.all, so it is a scene object until
        // MarkAsset takes it out.
        var made = new GameObject(name, components);
        // Setting parent keeps world position, so a child made here stays at the world origin
        // whatever its parent's position; a null parent leaves it at the root.
        made.transform.parent = parent?.transform;
        return made;
    }

    static GameObject Cube(string name, string tag, Material material)
    {
        // The Collider makes each copy a box of side .2 for Physics.Raycast.
        var cube = Make(name, null, typeof(MeshFilter), typeof(MeshRenderer), typeof(Collider), typeof(CubeSetup));
        cube.tag = tag;
        cube.layer = CubesLayer;
        cube.transform.localScale = new Vector3(.2f, .2f, .2f);
        cube.GetComponent<MeshRenderer>().material = material;
        // Out of the scene list the template gets no frames and Find and Raycast skip it; only its
        // Instantiate copies act.
        Host.MarkAsset(cube);
        return cube;
    }

    /// <summary>
    /// A prefab: PrefabSetup over three cubes in the lanes z -0.3, 0 and 0.3, each `step` further on x.
    /// </summary>
    static GameObject Row(string name, GameObject cube, float step)
    {
        var row = Make(name, null, typeof(PrefabSetup));
        for (int lane = 0; lane < 3; lane++)
        {
            // Each copy is placed in world space and then parented, which keeps it there since the
            // row sits at the origin; with step .2 the red cubes land at x 0, .2 and .4.
            Object.Instantiate(cube, new Vector3(lane * step, .1f, (lane - 1) * .3f), Quaternion.identity).transform.parent = row.transform;
        }
        // Runs after the copies are parented, so it takes them out of the scene along with the
        // row.
        Host.MarkAsset(row);
        return row;
    }

    static GameObject Lights(string name, GameObject parent, Material material)
    {
        var lights = Make(name, parent);
        for (int i = 0; i < 3; i++)
        {
            // Three renderers named after the group, e.g. UpperIndi0 to UpperIndi2, all starting
            // with the given material.
            Make(name + i, lights, typeof(MeshRenderer)).GetComponent<MeshRenderer>().material = material;
        }
        return lights;
    }

    static Text Label(string name, GameObject parent)
    {
        return Make(name, parent, typeof(Text)).GetComponent<Text>();
    }

    static GameObject Button(string name, GameObject parent, Action press)
    {
        // A later Button with the same name replaces the earlier action.
        buttons[name] = press;
        return Make(name, parent, typeof(Image));
    }

    static void BuildGame()
    {
        buttons.Clear();
        var red = new Material(Shader.Find("Standard")) { name = "Red" };
        var blue = new Material(Shader.Find("Standard")) { name = "Blue" };
        // The red row is staggered: at one x, FrontLine would clear it whether the gate holds it or not.
        var blueRow = Row("BlueRow", Cube("BlueCube", "Blue Cube", blue), 0f);
        var redRow = Row("RedRow", Cube("RedCube", "Red Cube", red), .2f);
        // Templates handed to both detectors; MarkAsset keeps them out of the scene.
        var plusTen = Make("PlusTen", null, typeof(MeshRenderer));
        var plusTwinty = Make("PlusTwinty", null, typeof(MeshRenderer));
        Host.MarkAsset(plusTen);
        Host.MarkAsset(plusTwinty);
        var plainCube = Make("Cube", null, typeof(MeshFilter), typeof(MeshRenderer));
        Host.MarkAsset(plainCube);

        var levelManager = Make("LevelManager", null, typeof(LevelsManager));
        var levels = levelManager.GetComponent<LevelsManager>();
        var iap = Make("IAP", null, typeof(IAPManager)).GetComponent<IAPManager>();
        // ScoreManager and Spawner share one object, which each detector also gets as
        // Scoremanager.
        var sceneManager = Make("SceneManager", null, typeof(ScoreManager), typeof(Spawner));
        var score = sceneManager.GetComponent<ScoreManager>();
        var spawner = sceneManager.GetComponent<Spawner>();
        var pusher = Make("Pusher", null, typeof(MovingForward));
        pusher.GetComponent<MovingForward>().Factor = .2f;
        Make("SpawnPoint", null).transform.position = new Vector3(9f, 0f, 0f);
        spawner.LevelMang = levelManager;
        spawner.MovingFor = pusher.GetComponent<MovingForward>();
        spawner.FirstPrefabs = new[] { blueRow, redRow, blueRow, redRow };
        spawner.Prefabs = new[] { blueRow, redRow };
        score.spawner = spawner;

        var gateObject = Make("Gate", null, typeof(Collider), typeof(GatePositionChanging));
        gateObject.tag = "Gate";
        gateObject.transform.position = new Vector3(0f, .1f, 0f);
        // The gate box spans x -0.1 to 0.1, y 0 to 0.2 and z -0.5 to 0.5, covering all three lanes
        // at z -0.3, 0 and 0.3 at the cubes' height of .1.
        gateObject.transform.localScale = new Vector3(.2f, .2f, 1f);
        var gate = gateObject.GetComponent<GatePositionChanging>();
        gate.Red = red;
        gate.Blue = blue;
        gate.UpperIndi = Lights("UpperIndi", gateObject, blue);
        gate.MidIndi = Lights("MidIndi", gateObject, blue);
        gate.LowreIndi = Lights("LowreIndi", gateObject, blue);

        var menus = Make("Menus", null);
        var gameStart = Button("GameStart", menus, () => levels.StartTheGame());
        // Hidden from the start, and its Opening label with it, so a click on GameStart is refused
        // until something shows it.
        gameStart.SetActive(false);
        levels.GameStartUI = gameStart;
        score.CurrentLevelOpening = Label("Opening", gameStart);
        var hud = Make("HUD", menus);
        score.ScoreObject = Label("Score", hud).gameObject;
        score.CurrentLevel = Label("Level", hud);
        score.ProgressBar = Make("Progress", hud, typeof(RectTransform), typeof(Image));
        // The progress bar starts with zero width.
        score.ProgressBar.transform.localScale = new Vector3(0f, 1f, 1f);
        score.NoadsUI = Button("NoAds", hud, () => iap.BuyNoAds());
        Button("GateUp", hud, () => gate.GateUP());
        Button("GateDown", hud, () => gate.GateDOWN());
        // The lambda reads mute when clicked, by which time the next line has set it.
        Mute mute = null;
        var muteButton = Button("Mute", hud, () => mute.Muting());
        mute = muteButton.AddComponent<Mute>();
        // This AudioSource is also each detector's audioData, so its volume governs their sounds
        // too; PlayOneShot prints nothing at volume 0.
        mute.source = muteButton.AddComponent<AudioSource>();
        mute.img = muteButton.GetComponent<Image>();
        var cameras = Make("Cameras", null, typeof(Orinter)).GetComponent<Orinter>();
        cameras.GateCamera = Make("GateCamera", cameras.gameObject, typeof(Camera)).GetComponent<Camera>();
        // Only CubesCamear starts enabled.
        cameras.GateCamera.enabled = false;
        cameras.CubesCamear = Make("CubesCamear", cameras.gameObject, typeof(Camera)).GetComponent<Camera>();
        Button("Camera", hud, () => cameras.onPress());
        Button("Twitter", hud, () => score.OpenTwitter());
        score.LevelPassedUI = Make("LevelPassed", menus);
        score.LevelPassedUI.SetActive(false);
        score.PassedLevel = Label("Passed", score.LevelPassedUI);
        score.NextLevel = Label("Next", score.LevelPassedUI);
        score.GameOverobj = Make("GameOver", menus);
        score.GameOverobj.tag = "GameOver";
        var reset = Button("Reset", score.GameOverobj, () => score.GameReset());
        reset.tag = "Reset";
        var continueButton = Button("Continue", score.GameOverobj, () => score.Continue());
        continueButton.tag = "Continue";
        // LoadingBar sits under Continue, so it is hidden whenever Continue is.
        score.LoadingBar = Make("LoadingBar", continueButton, typeof(RadialProgress), typeof(Image));
        score.LoadingBar.GetComponent<RadialProgress>().LoadingBar = score.LoadingBar.GetComponent<Image>();
        score.GameOverText = Label("FinalScore", score.GameOverobj);
        // Hides Reset, Continue and FinalScore while GameOver itself stays active; the Transform
        // enumerates direct children only.
        foreach (Transform child in score.GameOverobj.transform)
        {
            child.gameObject.SetActive(false);
        }

        DestroyDetector detector = null;
        foreach (var (name, x) in new[] { ("Destroyer", -.2f), ("FrontLine", .2f) })
        {
            var detectorObject = Make(name, null, typeof(DestroyDetector));
            detectorObject.tag = name;
            // Both detectors sit at y -0.3, Destroyer at x -0.2 and FrontLine at x 0.2, each
            // tagged with its own name.
            detectorObject.transform.position = new Vector3(x, -.3f, 0f);
            detector = detectorObject.GetComponent<DestroyDetector>();
            detector.Cubes = 1 << CubesLayer;
            detector.Scoremanager = sceneManager;
            detector.audioData = mute.source;
            // Each detector gets its own clip objects, whose names appear in the printed "sound:"
            // lines.
            detector.BlueNote = new AudioClip { name = "BlueNote" };
            detector.ThirdNote = new AudioClip { name = "ThirdNote" };
            detector.Loose = new AudioClip { name = "Loose" };
            detector.PlusTen = plusTen;
            detector.PlusTwinty = plusTwinty;
        }
        // After the loop detector is the FrontLine one, so only FrontLine gets a Highlighter.
        detector.Highlighter = Lights("Highlighter", detector.gameObject, red);

        var placeHere = Make("PlaceHere", null, typeof(PlaceHere));
        placeHere.transform.position = new Vector3(3f, .5f, 1f);
        placeHere.GetComponent<PlaceHere>().CubeType = plainCube;
    }

    static void BuildWheel()
    {
        var wheel = Make("Wheel", null, typeof(Rigidbody), typeof(MeshRenderer), typeof(ExampleWheelController));
        var renderer = wheel.GetComponent<MeshRenderer>();
        renderer.material = Materials.Get(WheelShader);
        var controller = wheel.GetComponent<ExampleWheelController>();
        controller.acceleration = 100f;
        controller.motionVectorRenderer = renderer;
    }
}
