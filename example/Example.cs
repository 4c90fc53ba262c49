// The host's part, as the Unity editor and player do it: builds the main scene in code as scene 0, runs
// its frames at 30 a second and turns typed commands into touches and button clicks.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using anysdk;

/// <summary>
/// Keeps the built scene's parts in statics so that later Run calls, and the tests through gm, can
/// reach them.
/// </summary>
public static class Example
{
    public static GameManager gm;
    static GamePanel gamePanel;
    static GameOverPanel overPanel;

    private static void Main(string[] args)
    {
        // A non-numeric seed argument throws here, outside the try, and ends the program.
        Load(args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount);
        // An exception from one command is printed, and reading goes on with the next line.
        for (string line; (line = Console.ReadLine()) != null;)
        {
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.GetType().Name + ": " + e.Message);
            }
        }
    }

    // Starts as the player does: Random seeded, car prefabs held by Resources, scene 0 loaded, a frame run.
    public static void Load(int seed)
    {
        // Time is static and outlives an earlier Load, so a game left paused at timeScale 0 would
        // otherwise freeze every frame.
        Time.timeScale = 1;
        UnityEngine.Random.InitState(seed);
        foreach (string name in new[] { "Car1", "Car2" })
        {
            GameObject car = Make(name, null, "Car", new Vector3(1, 1, 1));
            // The prefab leaves the scene before Car is added, so AddComponent skips Car's Awake,
            // which looks up a GameManager not yet built; the prefab is also neither updated nor
            // found by tag.
            PlayerLoop.scene.Remove(car);
            car.AddComponent<Car>();
            Resources.held[name] = car;
        }
        SceneManager.buildScenes = new Action[] { Build };
        SceneManager.LoadScene(0);
        // wait 0 runs no waiting frames, only Run's closing one, which gives the first Start calls
        // and prints the screen.
        Run("wait 0");
    }

    static GameObject Make(string name, GameObject parent = null, string tag = "Untagged", Vector3 size = default)
    {
        GameObject go = new GameObject(name) { tag = tag };
        go.transform.parent = parent?.transform;
        if (size.x > 0)
        {
            go.AddComponent<BoxCollider>().size = size;
        }
        return go;
    }

    static Text Label(GameObject panel) => Make("Text", panel).AddComponent<Text>();

    static void Build()
    {
        // 800 pixels over an orthographic height of 2 × 10 units gives 40 pixels per unit, the 400
        // + 40 × position mapping that Run prints.
        Screen.width = Screen.height = 800;
        GameObject camera = Make("Main Camera", null, "MainCamera");
        camera.transform.position = new Vector3(0, 20, 0);
        camera.AddComponent<Camera>().orthographicSize = 10;
        // The box's top sits at y 0 and it spans x and z from -10 to 10; a car leaving it hears
        // OnTriggerExit.
        Make("Ground", null, "Ground", new Vector3(20, 1, 20)).GetComponent<BoxCollider>().center = new Vector3(0, -0.5f, 0);
        Transform[] starts = new Transform[4];
        // Road i faces 90·i degrees, 10 units behind the centre, with its start 9 back: i = 1
        // faces +x, with the road at (-10, 0, 0) and the start at (-9, 0, 0).
        for (int i = 0; i < 4; i++)
        {
            GameObject road = Make("Road");
            road.transform.rotation = Quaternion.Euler(0, 90 * i, 0);
            road.transform.position = road.transform.forward * -10;
            starts[i] = Make("StartPos", road, "StartPos", new Vector3(1, 0.1f, 1)).transform;
            starts[i].position = road.transform.forward * -9;
        }
        GameObject game = Make("GamePanel"), over = Make("GameOverPanel"), manager = Make("GameManager");
        game.SetActive(false);
        over.SetActive(false);
        gamePanel = game.AddComponent<GamePanel>();
        gamePanel.pauseButton = Make("PauseButton", game).AddComponent<Button>();
        gamePanel.resumeButton = Make("ResumeButton", game).AddComponent<Button>();
        overPanel = over.AddComponent<GameOverPanel>();
        overPanel.scoreText = Label(over);
        overPanel.hisScoreText = Label(over);
        manager.AddComponent<AdMobShow>();
        manager.AddComponent<AudioSource>();
        gm = manager.AddComponent<GameManager>();
        // These are set after any Awake of GameManager has run inside AddComponent, but before its
        // Start on the first frame.
        gm.carStartPosArray = starts;
        gm.menuCarArray = Resources.held.Values.Cast<GameObject>().ToArray();
        gm.menuPanel = Make("MenuPanel");
        gm.gamePanel = game;
        gm.gameOverPanel = over;
        gm.scoreText = Label(game);
        gm.scoreText.text = "0";
    }

    /// <summary>
    /// Checks the object and only its direct parent; a parentless object counts as shown when
    /// active.
    /// </summary>
    static bool Shown(Component c) => c.gameObject.activeSelf && c.transform.parent?.gameObject.activeSelf != false;

    // Runs one command and a frame after it, then prints the screen.
    public static void Run(string line)
    {
        // The appended empty entry means a bare wait fails in float.Parse instead of indexing past
        // the end.
        string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Append("").ToArray();
        Vector3 Pixel(int i) => new Vector3(float.Parse(a[i]), float.Parse(a[i + 1]), 0);
        // A failed when guard falls to default, so hidden buttons refuse clicks just like unknown
        // commands.
        switch (a[0])
        {
            case "start" when gm.menuPanel.activeSelf:
                gm.StartGame();
                break;
            case "pause" when Shown(gamePanel.pauseButton):
                gamePanel.GamePause();
                break;
            case "resume" when Shown(gamePanel.resumeButton):
                gamePanel.GameResume();
                break;
            case "reward" when Shown(overPanel):
                gm.ShowRewardVideo();
                break;
            case "restart" when Shown(overPanel):
                overPanel.RestartButtonClick();
                break;
            case "tap":
            case "swipe":
                // Presses at the first point for one frame, then releases there for a tap, or at
                // the second point for a swipe.
                Input.mousePosition = Pixel(1);
                Input.down = true;
                PlayerLoop.Frame(1 / 30f);
                Input.mousePosition = a[0] == "tap" ? Input.mousePosition : Pixel(3);
                Input.down = false;
                Input.up = true;
                PlayerLoop.Frame(1 / 30f);
                Input.up = false;
                break;
            case "wait":
                // Runs N × 30 − 1 frames, as Run adds one more: wait 2 runs 59 here and 60 in all.
                for (int i = 1; i < float.Parse(a[1]) * 30; i++)
                {
                    PlayerLoop.Frame(1 / 30f);
                }
                break;
            case "sdk":
                AnySDKAds.getInstance().Send(line.Substring(4));
                break;
            default:
                Console.WriteLine("not shown, or no such command");
                break;
        }
        PlayerLoop.Frame(1 / 30f);
        Console.WriteLine($"[{gm.State}] score {gm.scoreText.text} best {overPanel.hisScoreText.text} | "
            + string.Join(" ", PlayerLoop.scene.Where(g => g.name.EndsWith("Panel") || g.name.EndsWith("Button")).Where(g => Shown(g.transform)).Select(g => g.name)));
        foreach (GameObject car in GameObject.FindGameObjectsWithTag("Car"))
        {
            Console.WriteLine($"  {car.name} ({400 + car.transform.position.x * 40:F0}, {400 + car.transform.position.z * 40:F0})");
        }
    }
}
