// The start: does the engine's part on the stand-in (loads the scenes built in code, runs the
// frames, takes typed input) and prints what happened after each command.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Commands
{
    static int printed;

    public static void Start()
    {
        Scenes.Register();
        EngineHost.LoadScene(Scenes.BuildList[0]);
        EngineHost.Frame();
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    static bool IsNumber(string s) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _);

    // Runs one command line; returns false when the program should end.
    public static bool Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        string rest = string.Join(" ", words.Skip(1));
        switch (words[0])
        {
            case "wait": Hold(null, Number(words[1])); break;
            case "press": EngineHost.Press(words[1]); break;
            case "hold": Hold(words[1], Number(words[2])); break;
            case "look":
                EngineHost.MouseDelta = new Vector2(Number(words[1]), Number(words[2]));
                EngineHost.Frame();
                break;
            case "click":
                if (words.Length == 3 && IsNumber(words[1]) && IsNumber(words[2])) EngineHost.ClickAt(Number(words[1]), Number(words[2]));
                else
                {
                    int n = 1;
                    if (words.Length > 2 && int.TryParse(words[^1], out n)) rest = string.Join(" ", words.Skip(1).Take(words.Length - 2));
                    else n = 1;
                    if (!EngineHost.ClickText(rest, n)) Console.WriteLine("нет такой кнопки на экране: " + rest);
                }
                break;
            case "button":
                var button = EngineHost.Find(rest)?.GetComponent<UnityEngine.UI.Button>();
                if (button == null) Console.WriteLine("нет такой кнопки: " + rest);
                else
                {
                    button.onClick.Invoke();
                    EngineHost.Frame();
                }
                break;
            case "scroll": EngineHost.Scroll(Number(words[1]), Number(words[2]), Number(words[3])); break;
            case "goto": GoTo(rest); break;
            case "show": Console.WriteLine(Show(rest)); break;
            case "quit": return false;
            default: Console.WriteLine("неизвестная команда: " + words[0]); break;
        }
        return !EngineHost.QuitRequested;
    }

    // Holds a key (or none) for the given seconds; while a move key is held a footstep reaches the
    // player every half second, as the walk animation's events would.
    static void Hold(string key, float seconds)
    {
        if (key != null) EngineHost.Held.Add(key);
        int frames = Mathf.Max(1, Mathf.RoundToInt(seconds * 60f));
        for (int i = 1; i <= frames && !EngineHost.QuitRequested; i++)
        {
            EngineHost.Frame();
            if ("wasd".Contains(key ?? "-") && key.Length == 1 && i % 30 == 0)
                UnityEngine.Object.FindFirstObjectByType<MoonPlayerController>()?.OnFootstep();
        }
        if (key != null) EngineHost.Held.Remove(key);
    }

    static GameObject Named(string name)
        => EngineHost.Find(name) ?? UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsInactive.Exclude, FindObjectsSortMode.None)
            .Select(t => t.gameObject).FirstOrDefault(g => g.name.StartsWith(name, StringComparison.Ordinal));

    // Puts the player within reach of the object, looking at its middle.
    static void GoTo(string name)
    {
        GameObject target = Named(name);
        var player = UnityEngine.Object.FindFirstObjectByType<MoonPlayerController>();
        if (target == null || player == null) { Console.WriteLine("нет такого объекта: " + name); return; }
        Collider collider = target.GetComponentInChildren<Collider>();
        Vector3 center = collider != null ? collider.bounds.center : target.transform.position;
        Vector3 away = player.transform.position - center;
        away.y = 0;
        if (away.sqrMagnitude < 0.01f) away = Vector3.back;
        Vector3 stand = center + away.normalized * 1.6f;
        player.transform.position = new Vector3(stand.x, 0, stand.z);
        Vector3 look = center - (player.transform.position + Vector3.up * 1.6f);
        player.transform.rotation = Quaternion.LookRotation(new Vector3(look.x, 0, look.z));
        float pitch = -Mathf.Atan2(look.y, new Vector2(look.x, look.z).magnitude) * Mathf.Rad2Deg;
        FieldInfo field = typeof(MoonPlayerController).GetField("pitch", BindingFlags.Instance | BindingFlags.NonPublic);
        field.SetValue(player, pitch);
        Camera.main.transform.localRotation = Quaternion.Euler(pitch, 0, 0);
        EngineHost.Frame();
    }

    public static string Show(string name)
    {
        if (name == "render")
            return $"ambient {RenderSettings.ambientLight}, skybox exposure {(RenderSettings.skybox != null ? RenderSettings.skybox.GetFloat("_Exposure").ToString("0.00", CultureInfo.InvariantCulture) : "-")}";
        GameObject go = Named(name);
        if (go == null) return "нет такого объекта: " + name;
        var text = new StringBuilder($"{go.name}: active {go.activeInHierarchy}, position {go.transform.position}, forward {go.transform.forward}");
        Light light = go.GetComponent<Light>();
        if (light != null) text.Append($", light {light.intensity.ToString("0.00", CultureInfo.InvariantCulture)} {(light.enabled ? "on" : "off")}");
        Renderer renderer = go.GetComponent<Renderer>();
        if (renderer != null) text.Append($", renderer {(renderer.enabled ? "on" : "off")}");
        return text.ToString();
    }

    // What happened since the last call, then the texts now on screen.
    public static string Report()
    {
        var text = new StringBuilder();
        foreach (string e in EngineHost.Events.Skip(printed)) text.AppendLine("  " + e);
        printed = EngineHost.Events.Count;
        text.AppendLine($"[{EngineHost.ActiveScene}] экран:");
        foreach (ScreenItem item in EngineHost.Screen)
            text.AppendLine($"  {item.Kind}{(item.Enabled ? "" : " (неактивна)")} ({item.Rect.x:0},{item.Rect.y:0} {item.Rect.width:0}x{item.Rect.height:0}): {item.Text.Replace("\n", " / ")}");
        if (GUIHost.Textures > 0) text.AppendLine($"  рисунков: {GUIHost.Textures}");
        var buttons = UnityEngine.Object.FindObjectsByType<UnityEngine.UI.Button>(FindObjectsInactive.Exclude, FindObjectsSortMode.None);
        if (buttons.Length > 0) text.AppendLine("  кнопки UI: " + string.Join(", ", buttons.Select(b => b.name)));
        return text.ToString();
    }

    public static int Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        int seedAt = Array.IndexOf(args, "--seed");
        if (seedAt >= 0 && seedAt + 1 < args.Length) UnityEngine.Random.InitState(int.Parse(args[seedAt + 1]));
        EngineHost.PrefsFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program", "prefs");
        Start();
        Console.Write(Report());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            bool more = Run(line.Trim());
            Console.Write(Report());
            if (!more) break;
        }
        return 0;
    }
}
