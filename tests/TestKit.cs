/*
 * Shared helpers for all tests: resetting static game state, loading scenes with an optional setup
 * step, scripted input, screen queries, and compound actions such as buying, planting, depositing
 * and sending crops. Every test relies on static singletons and counters, so test parallelization
 * is disabled for the whole assembly.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class G
{
    /// <summary>
    /// Ends any running session stats and clears static flags. Random is seeded with 7 so
    /// chance-based events repeat the same way on every run. The host is then reset and the scenes
    /// are registered.
    /// </summary>
    static void Clean()
    {
        GameSessionStats.Finish();
        AnalogSceneTransition.Armed = false;
        RecordingOverlay.ThreatIntensity = 0f;
        Random.InitState(7);
        EngineHost.Reset();
        Scenes.Register();
    }

    public static void Menu() { Clean(); Commands.Start(); }

    // Setup runs before the first frame.
    public static void Load(string scene, System.Action setup = null)
    {
        Clean();
        EngineHost.LoadScene(scene);
        setup?.Invoke();
        EngineHost.Frame();
    }

    // Game scene with the tutorial clicked through (t ≈ 10 s).
    public static void Game(System.Action setup = null)
    {
        Load("Game", setup);
        // The tutorial opens at 10 s, so 10.1 s guarantees it is showing before the four Next
        // clicks and the final close.
        EngineHost.Run(10.1f);
        for (int i = 0; i < 4; i++) Assert.True(EngineHost.ClickText("Далее"));
        Assert.True(EngineHost.ClickText("Понятно"));
    }

    public static void Do(params string[] lines) { foreach (string l in lines) Commands.Run(l); }
    public static bool On(string text) => EngineHost.Screen.Any(i => i.Text.Contains(text));
    public static bool Heard(string clip) => EngineHost.Events.Any(e => e.StartsWith("sound: " + clip));
    public static T Get<T>(string name) => EngineHost.Find(name).GetComponent<T>();
    public static ComputerMenu Pc => Get<ComputerMenu>("Computer");
    public static NightHorrorManager Night => NightHorrorManager.Instance;
    public static bool Active(string name) => EngineHost.Find(name).activeSelf;
    /// <summary>
    /// Local yaw lies in 0..360. Values above 180 become negative, so a closed door reading near
    /// 360 compares as about 0.
    /// </summary>
    public static float Yaw(string name) { float y = EngineHost.Find(name).transform.localEulerAngles.y; return y > 180 ? y - 360 : y; }
    public static Vector3 Pos(string name) => EngineHost.Find(name).transform.position;

    // Opens the computer on a tab.
    public static void Tab(string tab) => Do("goto Computer", "press e", "click " + tab);
    public static void Buy(int n) => Do("click Купить " + n);

    // Buys a tomato pack and plants it in PlantBed1.
    public static void Plant()
    {
        Tab("Семена");
        Buy(1);
        Do("press escape", "goto SeedPack", "press e", "goto PlantBed1", "press e");
    }

    // A harvest pack lying in the module, picked up.
    public static void Crop(string name)
    {
        // The cube is placed at (0, 0.5, 2) and marked as a harvest through its private fields,
        // then picked up.
        var go = GameObject.CreatePrimitive(PrimitiveType.Cube);
        go.name = "Crop";
        go.transform.position = new Vector3(0, 0.5f, 2);
        var pack = go.AddComponent<SeedPackage>();
        Scenes.Set(pack, "itemName", name);
        Scenes.Set(pack, "isHarvest", true);
        Do("goto Crop", "press e");
    }

    public static void Deposit(params string[] crops)
    {
        // Each crop is created, picked up and put into the box one at a time.
        foreach (string c in crops) { Crop(c); Do("goto HarvestBox", "press e"); }
    }

    public static void PriceSeeds(params ComputerMenu.Seed[] seeds) => Scenes.Set(Pc, "seeds", seeds);

    // Each of the six tasks needs one sale.
    public static void OneSaleTasks() => PriceSeeds(Scenes.Crops.Select(c => new ComputerMenu.Seed(c, 10) { taskRequired = 1 }).ToArray());
    /// <summary>
    /// Sending always goes through the tasks tab.
    /// </summary>
    public static void Send() { Tab("Задачи"); Do("click Связаться с кораблём"); }
}
