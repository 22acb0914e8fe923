using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class ProbeTests
{
    readonly ITestOutputHelper o;
    public ProbeTests(ITestOutputHelper o) { this.o = o; }
    [Fact]
    public void Probe()
    {
        EngineHost.Reset(); Scenes.Register(); EngineHost.LoadScene("Game"); EngineHost.Frame();
        var sw = System.Diagnostics.Stopwatch.StartNew();
        EngineHost.Run(10);
        o.WriteLine("10s: " + sw.ElapsedMilliseconds);
        o.WriteLine(string.Join("\n", EngineHost.Screen.Select(s => s.ToString())));
        o.WriteLine(System.Globalization.CultureInfo.CurrentCulture.Name);
        sw.Restart();
        for (int i = 0; i < 4; i++) EngineHost.ClickText("Далее");
        EngineHost.ClickText("Понятно");
        EngineHost.Run(60);
        o.WriteLine("60s: " + sw.ElapsedMilliseconds);
        o.WriteLine(string.Join("\n", EngineHost.Events));
    }
}
