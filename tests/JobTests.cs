/*
 * Drives each gameplay feature end to end through the scripted commands and screen queries of G,
 * with one test per job. Each test checks engine-host events, on-screen text and object state.
 * Every test starts from G.Menu, G.Load or G.Game, which reset shared static state, so the tests
 * do not depend on each other but cannot run in parallel. Commands such as "wait", "hold" and
 * "look" advance simulated time inside the host, so each assertion reads state at exactly the
 * scripted moment.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static G;

public class JobTests
{
    [Fact]
    public void Job01_MainMenu_SupportQuitStartAndFreeCursor()
    {
        Menu();
        // The cursor is locked first so the assertion below proves that a menu button released it,
        // rather than that it was never locked.
        Cursor.lockState = CursorLockMode.Locked;
        Do("button Support", "button Quit");
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.Contains("link: https://example.com/support", EngineHost.Events);
        Assert.True(EngineHost.QuitRequested);
        Do("button Start");
        Assert.Equal("Intro", EngineHost.ActiveScene);
    }

    [Fact]
    public void Job02_MenuButtonSounds_EveryButtonClicks()
    {
        Menu();
        Do("button Support", "button Quit", "button Start");
        // Each of the three buttons must add exactly one click sound event, so the count is
        // exactly 3.
        Assert.Equal(3, EngineHost.Events.Count(e => e.StartsWith("sound: menu_click")));
    }

    [Fact]
    public void Job03_IntroComputer_LetterThenRecordingLoadsGame()
    {
        Menu();
        PlayerPrefs.SetFloat("settings_volume", 0.5f);
        // The saved volume is written before Start, so the intro must read it from PlayerPrefs
        // when it loads. By 0.1 s the letter voice is already playing at that volume.
        Do("button Start", "wait 0.1");
        Assert.Equal(0.5f, AudioListener.volume);
        Assert.Contains("sound: letter_voice (0.50)", EngineHost.Events);
        // The 20 s wait covers the minimum reading time before the letter can be closed. The
        // camera recording then leads to the Game scene after about 2 s, which is checked at 2.1
        // s.
        Do("wait 20", "click ×", "click Запись камеры");
        Assert.True(Heard("camera_static"));
        Do("wait 2.1");
        Assert.Equal("Game", EngineHost.ActiveScene);
    }

    [Fact]
    public void Job04_Walking_MoveAndLookWithClampedPitch()
    {
        Game();
        var player = EngineHost.Find("Player").transform;
        // The player starts at z = -12, so ending one second of W near -9 means about 3 units per
        // second. A horizontal look of 100 gives 12 degrees of yaw. A huge downward look must stop
        // at 85 degrees of camera pitch.
        Do("hold w 1", "look 100 0", "look 0 -10000");
        Assert.InRange(player.position.z, -9.1f, -8.9f);
        Assert.Equal(12f, player.eulerAngles.y, 1);
        Assert.Equal(85f, Camera.main.transform.localEulerAngles.x, 1);
    }

    [Fact]
    public void Job05_AimAndInteract_PromptAndEOpensComputer()
    {
        Game();
        Do("goto Computer");
        Assert.True(On("E — компьютер"));
        Do("press e");
        Assert.True(ComputerMenu.IsOpen);
        Assert.True(On("КОМПЬЮТЕР"));
    }

    [Fact]
    public void Job06_Inventory_TwoPacksSelectedWithKeys()
    {
        Game();
        Tab("Семена");
        // Pack 1 costs 10 and pack 2 costs 20, so once both are picked up the HUD shows 1000 - 30
        // = 970.
        Buy(1); Buy(2);
        Do("press escape", "goto SeedPack", "press e", "goto SeedPack", "press e");
        Assert.True(On("Томат") && On("Нут") && On("970 ₽") && On("Q — выкинуть"));
        // Number keys select inventory slots, and the planting prompt names the crop in the
        // selected slot.
        Do("goto PlantBed1", "press 1");
        Assert.True(On("E — посадить: Томат"));
        Do("press 2");
        Assert.True(On("E — посадить: Нут"));
    }

    [Fact]
    public void Job07_Airlock_DoorSwingsOpen()
    {
        Game();
        // The door takes about a second to swing. At 1.1 s it must be fully open at 90 degrees,
        // and the prompt has switched to closing.
        Do("goto OuterDoor", "press e", "wait 1.1");
        Assert.Equal(90f, EngineHost.Find("OuterDoor").transform.localEulerAngles.y, 1);
        Assert.True(On("E — закрыть дверь"));
        Assert.True(Heard("doorOpen"));
    }

    [Fact]
    public void Job08_Seeds_BuyDeliversFloatingPack()
    {
        Game();
        Tab("Семена");
        Buy(1);
        // Starting money is 1000 and pack 1 costs 10.
        Assert.Equal(990, ComputerMenu.Money);
        Assert.True(On("Пачка доставлена!") && Heard("payment"));
        var pack = EngineHost.Find("SeedPack(Clone)").transform;
        Vector3 first = pack.position;
        // The delivered pack floats, so its position changes over one second while staying 0.4 to
        // 1.5 units from the delivery point.
        Do("wait 1");
        Assert.NotEqual(first, pack.position);
        Assert.InRange(Vector3.Distance(pack.position, Pos("DeliveryPoint")), 0.4f, 1.5f);
        Assert.False(On("Чай"));
        // Scrolling the seed list three steps at the list's screen position reveals the fifth pack
        // and hides the first.
        Do("scroll 900 700 3");
        Assert.True(On("Чай") && !On("Томат"));
        Buy(5);
        // 990 - 50 = 940, so pack 5 costs 50.
        Assert.Equal(940, ComputerMenu.Money);
    }

    [Fact]
    public void Job09_Upgrades_LampLevelBrightensLamps()
    {
        Game();
        Tab("Улучшения");
        // The first upgrade level costs 100, leaving 900. The button then offers the next level
        // for 200.
        Do("click Купить 100 ₽");
        Assert.Equal(900, ComputerMenu.Money);
        Assert.Equal(1, ComputerMenu.TotalUpgradeLevels);
        Assert.True(On("Купить 200 ₽") && On("Улучшение куплено"));
        // All five lamps must brighten together to 1.25.
        Assert.All(Enumerable.Range(1, 5), i => Assert.Equal(1.25f, Get<Light>("Lamp" + i).intensity, 3));
    }

    [Fact]
    public void Job10_Indicators_VentingAndBlackoutReadings()
    {
        Game();
        Tab("Показатели");
        // Ten seconds let oxygen drift away from 20.0 %, and venting brings the reading back to
        // exactly that value.
        Do("wait 10");
        Assert.True(On("Кислород") && !On("20.0 %"));
        Do("click Проветрить");
        Assert.True(On("Газы сбалансированы") && On("20.0 %"));
        // StartBlackout is called directly instead of waiting for a night event. After 45 s of
        // blackout the panel reads 16.0 % and 50 %.
        Night.StartBlackout();
        Do("wait 45");
        Assert.True(On("16.0 %") && On("50 %"));
    }

    [Fact]
    public void Job11_Tasks_SendingPaysAndCountsSold()
    {
        Game();
        Deposit("Томат");
        Send();
        // One tomato pays 50, so 1000 becomes 1050. The task counter moves to 1 of 5 and the box
        // is emptied.
        Assert.Equal(1050, ComputerMenu.Money);
        Assert.True(On("Урожай отправлен! Получено 50 ₽") && On("1/5"));
        Assert.Equal(0, Get<HarvestBox>("HarvestBox").ItemCount);
    }

    [Fact]
    public void Job12_PlantBed_PlantGrowHarvest()
    {
        Game();
        Plant();
        Assert.True(Active("Томат1") && Heard("plant"));
        // Without upgrades a tomato grows in 30 s, so 30.1 s lands just past completion, at the
        // third model stage.
        Do("wait 30.1");
        Assert.True(Active("Томат3"));
        Assert.True(On("E — собрать урожай"));
        Do("press e");
        Assert.False(Active("Томат3"));
        Assert.True(Heard("harvest") && PlayerInventory.Instance.HasHarvest && On("Томат"));
    }

    [Fact]
    public void Job13_HarvestBox_CountsPerCrop()
    {
        Game();
        Crop("Томат");
        Do("goto HarvestBox");
        Assert.True(On("E — положить урожай"));
        Do("press e");
        Deposit("Томат", "Нут");
        var box = Get<HarvestBox>("HarvestBox");
        // The box keeps a separate count per crop name: one tomato from Crop plus one from Deposit
        // gives 2, and the second crop gives 1.
        Assert.Equal(2, box.Contents["Томат"]);
        Assert.Equal(1, box.Contents["Нут"]);
        Assert.True(Heard("putInBox") && !PlayerInventory.Instance.HasHarvest);
    }

    [Fact]
    public void Job14_Sky_DayAndNightFollowTheSun()
    {
        Game();
        var sun = Get<Light>("Sunlight");
        Assert.True(sun.enabled && sun.intensity > 0.9f && RenderSettings.skybox.GetFloat("_Exposure") > 0.9f);
        Vector3 earth = Pos("Earth");
        // 110 s after the tutorial it is night. The sun light is off, the sun sits below the
        // horizon at a fixed 300-unit radius, and skybox exposure has dropped to 0.02.
        Do("wait 110");
        Assert.True(Get<LunarSkyCycle>("Sky").IsNight);
        Assert.False(sun.enabled);
        Assert.Equal(0.02f, RenderSettings.skybox.GetFloat("_Exposure"), 3);
        Assert.True(RenderSettings.ambientLight.r < 0.05f && Pos("Sun").y < 0);
        Assert.False(Get<Renderer>("Sun").enabled);
        Assert.Equal(300f, Pos("Sun").magnitude, 1);
        Assert.NotEqual(earth, Pos("Earth"));
    }

    [Fact]
    public void Job15_PlanetRotation_EarthSpins()
    {
        Game();
        var earth = EngineHost.Find("Earth").transform;
        float y = earth.eulerAngles.y;
        Do("wait 1");
        // Mathf.Repeat wraps the angle difference into 0..360, so a turn that crosses 360 still
        // reads as the 10 degrees the Earth spins in one second.
        Assert.Equal(10f, Mathf.Repeat(earth.eulerAngles.y - y, 360f), 1);
    }

    [Fact]
    public void Job16_NightEvents_SoundBlackoutAndWindowCreature()
    {
        Game();
        // Setting every chance to 1 and the delay to exactly 1 s makes each night event fire
        // deterministically.
        foreach (string f in new[] { "soundChance", "outageChance", "windowChance" }) Scenes.Set(Night, f, 1f);
        Scenes.Set(Night, "eventDelaySeconds", new Vector2(1, 1));
        // A look of 1500 turns the view by 180 degrees (1500 × 0.12). The creature is only noticed
        // after the second half turn.
        Do("look 1500 0", "wait 52");
        Assert.True(Night.IsNight && On("Ночь"));
        Assert.True(Heard("night_"));
        Assert.True(Night.PowerOff);
        Assert.All(Enumerable.Range(1, 5), i => Assert.False(Get<Light>("Lamp" + i).enabled));
        // Exactly one of the four window creatures is active.
        Assert.Single(Enumerable.Range(1, 4), i => Active("WindowCreature" + i));
        Assert.False(Heard("noticeCreature"));
        Do("look 1500 0", "wait 0.1");
        Assert.True(Heard("noticeCreature"));
        Assert.All(Enumerable.Range(1, 4), i => Assert.False(Active("WindowCreature" + i)));
    }

    [Fact]
    public void Job17_PowerRepair_HoldingERestoresLights()
    {
        Game();
        Night.StartBlackout();
        Do("goto RepairStation");
        Assert.True(On("Зажмите E — восстановить питание"));
        // After one second of holding E, the progress ring is drawn as one extra GUI texture. One
        // frame after E is released, that texture is gone.
        Do("hold e 1");
        int ring = GUIHost.Textures;
        Do("wait 0.1");
        Assert.Equal(ring - 1, GUIHost.Textures);
        // A continuous 5.1 s hold passes the repair time and restores power.
        Do("hold e 5.1");
        Assert.False(Night.PowerOff);
        Assert.True(Get<Light>("Lamp1").enabled && On("Питание работает"));
    }

    [Fact]
    public void Job18_Tutorial_PagesAfterTenSeconds()
    {
        Load("Game");
        // The tutorial opens at 10 s: it is still closed at 9.8 s and open at 10.1 s.
        Do("wait 9.8");
        Assert.False(LunarTutorial.IsOpen);
        Do("wait 0.3");
        Assert.True(LunarTutorial.IsOpen && On("Шаг 1 из 5"));
        // While the tutorial is open, Escape does not open settings and W does not move the player
        // off z = -12.
        Do("press escape", "hold w 1");
        Assert.False(SettingsMenu.IsOpen);
        Assert.Equal(-12f, Pos("Player").z, 2);
        // Four Next clicks move from step 1 to step 5 of 5.
        for (int i = 0; i < 4; i++) Do("click Далее");
        Assert.True(On("Шаг 5 из 5"));
        Do("click Понятно");
        Assert.False(LunarTutorial.IsOpen || On("ИНСТРУКЦИЯ"));
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void Job19_Settings_EscapeAndSavedVolume()
    {
        Game();
        Do("press escape");
        Assert.True(SettingsMenu.IsOpen && On("НАСТРОЙКИ"));
        Rect slider = EngineHost.Screen.First(i => i.Kind == "slider").Rect;
        // Clicking the centre of the volume slider sets its midpoint, 0.5, both in PlayerPrefs and
        // on the listener.
        EngineHost.ClickAt(slider.center.x, slider.center.y);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("settings_volume"), 2);
        Assert.Equal(0.5f, AudioListener.volume, 2);
        Assert.True(On("Громкость: 50 %"));
        Do("press escape");
        Assert.False(SettingsMenu.IsOpen || On("НАСТРОЙКИ"));
    }

    [Fact]
    public void Job20_Outro_LastTaskFadesIntoOutro()
    {
        Game();
        // Each task needs only one sale, so sending one of every crop completes all tasks in a
        // single shipment.
        OneSaleTasks();
        Deposit(Scenes.Crops);
        Send();
        Assert.True(On("Все задачи выполнены!"));
        Assert.False(GameSessionStats.IsRunning);
        // After 2.5 s a fade overlay object exists. 0.7 s later Outro is loaded and the overlay
        // has survived into it. The overlay disappears after a further 1.7 s while GUI textures
        // are still drawn, and 0.5 s after that no textures remain.
        Do("wait 2.5");
        Assert.NotNull(EngineHost.Find("Затемнение сцены"));
        Do("wait 0.7");
        Assert.Equal("Outro", EngineHost.ActiveScene);
        Assert.False(AnalogSceneTransition.Armed);
        Do("wait 1.7");
        Assert.Null(EngineHost.Find("Затемнение сцены"));
        Assert.True(GUIHost.Textures > 0);
        Do("wait 0.5");
        Assert.Equal(0, GUIHost.Textures);
    }

    [Fact]
    public void Job21_Stats_TotalsOfOnePlaythrough()
    {
        Game();
        Plant();
        Do("wait 30.1", "press e", "goto HarvestBox", "press e");
        Send();
        // One tomato is planted, harvested and sold once, earning 50. The pack cost 10, and no
        // assistance was taken.
        Assert.Equal((1, 1, 1, 50L, 10L, 0L), (GameSessionStats.Planted, GameSessionStats.Harvested, GameSessionStats.Sold,
            GameSessionStats.Earned, GameSessionStats.Spent, GameSessionStats.Assistance));
        // Reloading Game keeps the running session and its counts.
        EngineHost.LoadScene("Game");
        Assert.True(GameSessionStats.IsRunning && GameSessionStats.Planted == 1);
    }

    [Fact]
    public void Job22_GameAudio_EffectsAreHeard()
    {
        Game();
        // The second E press closes the door again, which produces the close sound.
        Do("goto OuterDoor", "press e", "press e");
        Plant();
        Assert.All(new[] { "doorOpen", "doorClose", "button", "payment", "pickUpSeeds", "plant" }, s => Assert.True(Heard(s), s));
    }
}
