using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MainMenuTests
{
    [Fact]
    public void MainMenu_StartLoadsTheIntroScene()
    {
        EngineHost.Reset();
        Commands.Start();
        Commands.Run("button Start");
        Assert.Equal("Intro", EngineHost.ActiveScene);
    }
}
