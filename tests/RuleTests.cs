/*
 * Checks the edge cases and refusals of each system: invalid settings, missing scene references,
 * limits on money, inventory and doors, timing boundaries, and the blackout and chase rules. Like
 * JobTests, it drives the game through G's helpers and reads results from screen text, events and
 * static counters. Serialized fields are often replaced with Scenes.Set to reach a failing branch.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static G;

public class RuleTests
{
    [Fact]
    public void MainMenu_RefusesNonHttpLinkAndBadSceneNames()
    {
        Menu();
        var menu = Get<MainMenu>("Canvas");
        // A non-http scheme and an empty URL must both be refused without opening a link. Each
        // refusal logs an error, which gives the count of 2 checked below.
        foreach (string url in new[] { "ftp://example.com", "" }) { menu.supportUrl = url; Do("button Support"); }
        Assert.DoesNotContain(EngineHost.Events, e => e.StartsWith("link:"));
        // Surrounding spaces are trimmed before the link opens.
        menu.supportUrl = " http://example.com/x ";
        Do("button Support");
        Assert.Contains("link: http://example.com/x", EngineHost.Events);
        // A blank scene name and a name that cannot be loaded both keep the menu active, and each
        // logs its own error.
        foreach (string scene in new[] { " ", "Nowhere" }) { menu.gameSceneName = scene; Do("button Start"); }
        Assert.Equal("MainMenu", EngineHost.ActiveScene);
        Assert.Equal(2, EngineHost.Events.Count(e => e.StartsWith("error: MainMenu: в поле Support Url")));
        Assert.Contains(EngineHost.Events, e => e.StartsWith("error: MainMenu: поле Game Scene Name пустое"));
        Assert.Contains(EngineHost.Events, e => e.StartsWith("error: MainMenu: сцену 'Nowhere' нельзя загрузить"));
    }

    [Fact]
    public void MenuButtonSounds_ReenablingDoesNotDoubleTheClick()
    {
        Menu();
        var sounds = Get<MenuButtonSounds>("Canvas");
        // Toggling the component runs its disable and enable path. A single click sound afterwards
        // shows the button handlers were not registered twice.
        sounds.enabled = false;
        sounds.enabled = true;
        Do("button Support");
        Assert.Single(EngineHost.Events, e => e.StartsWith("sound: menu_click"));
    }

    [Fact]
    public void Intro_FirstCloseWaitsTwentySecondsReopenClosesAtOnceMissingSceneShown()
    {
        Load("Intro");
        // At 19.5 s the letter still has 0.5 s left of its 20 s minimum. The countdown shows this
        // rounded up to 1 s, and the close button is disabled.
        Do("wait 19.5", "click ×");
        Assert.True(On("Закрыть можно через 1 сек.") && On("Блокнот"));
        Assert.False(EngineHost.Screen.First(i => i.Text == "×").Enabled);
        Do("wait 0.6");
        Assert.True(On("Можно закрыть письмо"));
        // Reopening the letter replays the voice, which makes two voice events. The second close
        // takes effect at once.
        Do("click ×", "click Прочитать");
        Assert.Equal(2, EngineHost.Events.Count(e => e.StartsWith("sound: letter_voice")));
        Do("click ×");
        Assert.False(On("Блокнот"));
        // With an unknown game scene name, the intro stays loaded after the recording ends and
        // shows the missing-scene message.
        Scenes.Set(Get<RetroIntroComputer>("IntroComputer"), "gameSceneName", "Nowhere");
        Do("click Запись камеры", "wait 2.1");
        Assert.Equal("Intro", EngineHost.ActiveScene);
        Assert.True(On("Не найдена сцена «Nowhere»"));
    }

    [Fact]
    public void Walking_JumpHeadBobAndPauseInMenus()
    {
        Game();
        var player = EngineHost.Find("Player").transform;
        // Half a second after the jump the player is 0.5 to 1.2 above the ground. By 3.5 s it has
        // landed back at 0.
        Do("press space", "wait 0.5");
        Assert.InRange(player.position.y, 0.5f, 1.2f);
        Do("wait 3");
        Assert.Equal(0f, player.position.y, 2);
        // A footstep call briefly lowers the camera as head bob.
        Get<MoonPlayerController>("Player").OnFootstep();
        Do("wait 0.15");
        Assert.True(Camera.main.transform.localPosition.y < 1.595f);
        // With settings open, neither W nor mouse look changes position or yaw.
        Do("press escape", "hold w 1", "look 100 0");
        Assert.Equal(-12f, player.position.z, 2);
        Assert.Equal(0f, player.eulerAngles.y, 2);
    }

    [Fact]
    public void Airlock_OpensOnlyWhileOtherShutClosingAlwaysAllowed()
    {
        Game();
        // While the outer door is open, the inner one refuses to open and stays at 0.
        Do("goto OuterDoor", "press e", "goto InnerDoor");
        Assert.True(On("Сначала закройте вторую дверь"));
        Do("press e", "wait 1");
        Assert.Equal(0f, Yaw("InnerDoor"), 1);
        // Only half a second passes after closing the outer door, so the inner door is still
        // refused while the outer one finishes swinging. Both then read 0.
        Do("goto OuterDoor", "press e", "wait 0.5", "goto InnerDoor", "press e", "wait 1");
        Assert.Equal(0f, Yaw("OuterDoor"), 1);
        Assert.Equal(0f, Yaw("InnerDoor"), 1);
        // Once both doors are shut, the inner door opens to 90 degrees. The earlier close also
        // produced the close sound.
        Do("press e", "wait 1.1");
        Assert.Equal(90f, Yaw("InnerDoor"), 1);
        Assert.True(Heard("doorClose"));
    }

    [Fact]
    public void Upgrades_MaximumAfterFourLevelsThenNoMoneyRefusals()
    {
        Game();
        Tab("Улучшения");
        // Four levels use up the whole starting 1000, and at level 4 the lamps reach 2.
        for (int i = 0; i < 4; i++) Do("click Купить");
        Assert.Equal(0, ComputerMenu.Money);
        Assert.True(On("МАКСИМУМ"));
        Assert.Equal(2f, Get<Light>("Lamp3").intensity, 3);
        // After the maximum, a further purchase is refused for lack of money, and the level total
        // stays 4.
        Do("click МАКСИМУМ", "click Купить 100 ₽");
        Assert.True(On("Недостаточно денег"));
        Assert.Equal(4, ComputerMenu.TotalUpgradeLevels);
        Do("click Семена");
        // With 0 money a seed pack is refused and no pack is spawned.
        Buy(1);
        Assert.True(On("Недостаточно денег"));
        Assert.Equal(0, ComputerMenu.Money);
        Assert.Null(EngineHost.Find("SeedPack(Clone)"));
    }

    [Fact]
    public void Seeds_MissingDeliveryPointOrPrefabRefused()
    {
        Game();
        Transform delivery = EngineHost.Find("DeliveryPoint").transform;
        Tab("Семена");
        // Removing either the delivery point or the pack prefab must refuse the order before any
        // money is taken.
        Scenes.Set(Pc, "deliveryPoint", null);
        Buy(1);
        Assert.True(On("Назначьте точку доставки и префаб пачки"));
        Scenes.Set(Pc, "deliveryPoint", delivery);
        Scenes.Set(Pc, "seedPackagePrefab", null);
        // Switching tabs away and back clears the first refusal message, so the second check sees
        // a fresh one.
        Do("click Задачи", "click Семена");
        Buy(1);
        Assert.True(On("Назначьте точку доставки и префаб пачки"));
        Assert.Equal(1000, ComputerMenu.Money);
        Assert.Null(EngineHost.Find("SeedPack(Clone)"));
    }

    [Fact]
    public void PlantBed_StagesSwitchAtThirdsOfUpgradeShortenedGrowth()
    {
        Game();
        Tab("Улучшения");
        // Three levels cut growth to 21 s, so the stages switch at 7 s and 14 s. 6.9 s and 7.1 s
        // straddle the first switch, and 14.1 s is past the second. At 20.8 s progress is 20.8 /
        // 21 ≈ 99.05 %, shown as 99 %, and at 21.0 s the plant is ready.
        Do("click Купить 100 ₽", "click Купить 100 ₽", "click Купить 100 ₽");
        Assert.Equal(3, ComputerMenu.TotalUpgradeLevels);
        Plant();
        Do("wait 6.9");
        Assert.True(Active("Томат1") && !Active("Томат2"));
        Do("wait 0.2");
        Assert.True(Active("Томат2") && !Active("Томат1"));
        Do("wait 7");
        Assert.True(Active("Томат3") && !Active("Томат2"));
        Do("wait 6.8");
        Assert.True(On("Растёт: 99%"));
        Do("wait 0.2");
        Assert.True(On("E — собрать урожай"));
    }

    [Fact]
    public void PlantBed_DiesWhenBlackoutRunsOutAndIsCleared()
    {
        Game();
        // The blackout limit is shortened to 5 s, and growth stays paused at 0 % during the
        // blackout.
        Scenes.Set(Night, "blackoutLimitSeconds", 5f);
        Plant();
        Night.StartBlackout();
        Do("wait 4.8");
        Assert.True(On("Растёт: 0%") && Active("Томат1"));
        // At 5.1 s the plant dies: its model hides, a log line names the crop, and pressing E
        // clears the bed.
        Do("wait 0.3");
        Assert.True(On("E — убрать погибшее растение"));
        Assert.False(Active("Томат1"));
        Assert.Contains("log: Погибло посаженное растение: Томат", EngineHost.Events);
        Do("press e");
        Assert.False(Get<PlantBed>("PlantBed1").HasPlant);
        Assert.False(On("растение"));
    }

    [Fact]
    public void Inventory_FullThirdPickupDropOnGroundHarvestKept()
    {
        Game();
        Tab("Семена");
        // Three packs are bought but only two slots exist. The third pickup is refused, so one
        // pack stays in the world.
        Buy(1); Buy(1); Buy(1);
        Do("press escape", "goto SeedPack", "press e", "goto SeedPack", "press e", "goto SeedPack", "press e");
        Assert.True(On("Инвентарь заполнен"));
        Assert.Single(Object.FindObjectsByType<SeedPackage>(FindObjectsInactive.Exclude, FindObjectsSortMode.None));
        // Q drops the selected pack onto the floor at height 0.15, about 1.51 units from the
        // player.
        Do("goto Lamp1", "press q");
        Vector3 player = Pos("Player");
        Assert.Contains(Object.FindObjectsByType<SeedPackage>(FindObjectsInactive.Exclude, FindObjectsSortMode.None), p =>
            Mathf.Abs(p.transform.position.y - 0.15f) < 0.01f && Mathf.Abs(Vector3.Distance(p.transform.position, player) - 1.51f) < 0.02f);
        // After slot 1 is planted and harvested, Q with the harvest selected is refused with a
        // hint to use the box.
        Do("press 1", "goto PlantBed1", "press e", "wait 30.1", "press e", "press q");
        Assert.True(On("Урожай можно положить в коробку"));
        Assert.True(PlayerInventory.Instance.HasHarvest);
    }

    [Fact]
    public void Sending_RefusedForNoBoxEmptyBoxOverflowAndUnpricedCrop()
    {
        Game();
        var box = Get<HarvestBox>("HarvestBox");
        // Sending with an empty box is refused first.
        Send();
        Assert.True(On("Ящик пуст"));
        Scenes.Set(Pc, "harvestBox", null);
        Do("click Связаться с кораблём");
        Assert.True(On("Назначьте ящик урожая в настройках компьютера"));
        Scenes.Set(Pc, "harvestBox", box);
        // A payout of int.MaxValue added to the 1000 balance would overflow, so the sale is
        // refused.
        PriceSeeds(new ComputerMenu.Seed("Томат", 10) { harvestPayout = int.MaxValue });
        Do("press escape");
        Deposit("Томат");
        Send();
        Assert.True(On("Сумма превышает допустимый баланс"));
        Do("press escape");
        // A crop with no price entry is refused by name. Neither refusal pays anything or empties
        // the box, so money stays 1000 and both items remain.
        Deposit("Кактус");
        Send();
        Assert.True(On("Нет цены для: Кактус"));
        Assert.Equal(1000, ComputerMenu.Money);
        Assert.Equal(2, box.ItemCount);
        Assert.False(Heard("payment"));
    }

    /// <summary>
    /// Requests funds from the tasks tab, checks the reply text, then closes the computer.
    /// </summary>
    static void Ask(string answer)
    {
        Tab("Задачи");
        Do("click Попросить средства");
        Assert.True(On(answer), answer);
        Do("press escape");
    }

    [Fact]
    public void Funds_GivenOnlyWhenNothingElseCanEarn()
    {
        Game();
        Tab("Улучшения");
        // Spending everything on upgrades leaves 0, and this is the state in which the 30 of
        // assistance is granted.
        for (int i = 0; i < 4; i++) Do("click Купить");
        Ask("Получено 30 ₽");
        Assert.Equal((30, 30L), (ComputerMenu.Money, GameSessionStats.Assistance));
        // Funds are refused while the balance is 30, because the rule needs less than 30.
        Ask("Средства доступны, когда на счету меньше 30 ₽");
        Tab("Семена");
        // The pack costs 10, leaving 20. From here each step holds something that could still earn
        // money, and each reply names it: a pack on the ground or in hand, a planted bed, a
        // carried harvest, or a filled box.
        Buy(1);
        Do("press escape");
        Ask("У вас есть семена — вы можете их посадить");
        Do("goto SeedPack", "press e");
        Ask("У вас есть семена — вы можете их посадить");
        Do("goto PlantBed1", "press e");
        Ask("На грядке есть посаженные растения");
        Crop("Томат");
        Ask("У вас есть урожай, который можно продать");
        Do("goto HarvestBox", "press e");
        Ask("Сначала отправьте урожай из ящика");
        // Without an assigned box the request is refused as well. Money stays 20 and assistance
        // stays 30.
        Scenes.Set(Pc, "harvestBox", null);
        Ask("Не назначен ящик урожая на компьютере");
        Assert.Equal((20, 30L), (ComputerMenu.Money, GameSessionStats.Assistance));
    }

    [Fact]
    public void Tasks_OutroOnlyAfterAllSixAndRetriedWhenSceneMissing()
    {
        Game();
        OneSaleTasks();
        // Selling five of the six crops does not complete the tasks, even after 4 s.
        Deposit(Scenes.Crops.Take(5).ToArray());
        Send();
        Do("wait 4");
        Assert.False(Pc.AllTasksCompleted || On("Все задачи выполнены!"));
        // With a missing outro scene, the completion message appears alongside an error. The
        // session keeps running and Game stays active.
        Scenes.Set(Pc, "outroSceneName", "Nowhere");
        Do("press escape");
        Deposit("Чай");
        Send();
        Do("wait 4");
        Assert.True(On("Все задачи выполнены! Концовка пока не настроена."));
        Assert.Contains(EngineHost.Events, e => e.StartsWith("error: Добавьте сцену «Nowhere»"));
        Assert.True(GameSessionStats.IsRunning);
        Assert.Equal("Game", EngineHost.ActiveScene);
        // Two more sales after the name is restored still lead to exactly one Outro load.
        Scenes.Set(Pc, "outroSceneName", "Outro");
        Do("press escape");
        Deposit("Чай");
        Send();
        Do("press escape");
        Deposit("Чай");
        Send();
        Do("wait 5");
        Assert.Equal("Outro", EngineHost.ActiveScene);
        Assert.Single(EngineHost.Events, e => e == "scene: Outro");
    }

    [Fact]
    public void Chase_StartsOutsideAtNightEndsInsideOrWhenCaught()
    {
        Game();
        // The chase is forced with a 1 s delay. At 45 s none is scheduled yet. By 53 s a creature
        // stands at ground level, and the recording overlay shows a threat and draws many
        // textures.
        Scenes.Set(Night, "chaseChance", 1f);
        Scenes.Set(Night, "chaseDelaySeconds", new Vector2(1, 1));
        Do("wait 45");
        Assert.True(On("погоня не назначена"));
        Do("wait 8");
        var creature = EngineHost.Find("Существо в погоне");
        Assert.NotNull(creature);
        Assert.True(Night.ChaseActive && On("погоня активна"));
        Assert.Equal(0f, creature.transform.position.y, 2);
        Assert.InRange(RecordingOverlay.ThreatIntensity, 0.05f, 0.95f);
        Assert.True(GUIHost.Textures > 50);
        // Reaching the computer ends the chase, removing the creature and resetting the threat to
        // 0.
        Do("goto Computer");
        Assert.False(Night.ChaseActive);
        Assert.Null(EngineHost.Find("Существо в погоне"));
        Assert.Equal(0f, RecordingOverlay.ThreatIntensity);
        // The player is moved back to the start position. 8 s later a scream is heard and no chase
        // remains.
        EngineHost.Find("Player").transform.position = new Vector3(0, 0, -12);
        Do("wait 8");
        Assert.True(Heard("scream"));
        Assert.False(Night.ChaseActive);
    }

    [Fact]
    public void Chase_PlacedModelRunsThenIsHiddenAndPutBack()
    {
        GameObject model = null;
        // The model is created during setup, so it is already in chaseModels before the first
        // frame. It is hidden by the time setup is done.
        Game(() =>
        {
            model = GameObject.CreatePrimitive(PrimitiveType.Capsule);
            model.name = "Stalker";
            model.transform.position = new Vector3(0, 0, -30);
            Scenes.Set(Night, "chaseModels", new[] { model });
            Scenes.Set(Night, "chaseChance", 1f);
            Scenes.Set(Night, "chaseDelaySeconds", new Vector2(1, 1));
        });
        Assert.False(model.activeSelf);
        Do("wait 53");
        Assert.True(model.activeSelf && Night.ChaseActive);
        // During the chase the model moves from z = -30 toward the player, and no separate
        // creature is spawned.
        Assert.True(model.transform.position.z > -29f);
        Assert.Null(EngineHost.Find("Существо в погоне"));
        Do("goto Computer");
        Assert.False(model.activeSelf);
        // Ending the chase hides the model and returns it to its placed position.
        Assert.Equal(new Vector3(0, 0, -30), model.transform.position);
    }

    [Fact]
    public void Repair_ReleasingEResetsProgress()
    {
        Game();
        Night.StartBlackout();
        // Holds of 3 s and 3 s, each followed by a release, do not finish the repair, and neither
        // does the final 4.9 s hold on its own, so releasing E resets progress. Adding 0.2 s right
        // after the 4.9 s hold reaches the 5.1 s needed and restores power.
        Do("goto RepairStation", "hold e 3", "wait 0.1", "hold e 3", "wait 0.1", "hold e 4.9");
        Assert.True(Night.PowerOff);
        Do("hold e 0.2");
        Assert.False(Night.PowerOff);
    }

    [Fact]
    public void Settings_NotOpenedByEscapeClosingComputerSensitivityAndSavedVolume()
    {
        Game();
        Tab("Семена");
        // The Escape that closes the computer is consumed and does not also open settings.
        Do("press escape");
        Assert.False(ComputerMenu.IsOpen || SettingsMenu.IsOpen);
        Do("press escape");
        // The last slider controls sensitivity, and its midpoint gives 0.75.
        Rect slider = EngineHost.Screen.Last(i => i.Kind == "slider").Rect;
        EngineHost.ClickAt(slider.center.x, slider.center.y);
        Assert.Equal(0.75f, Get<MoonPlayerController>("Player").MouseSensitivity, 2);
        Do("click Закрыть");
        Assert.False(SettingsMenu.IsOpen);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        // A saved volume of 0.3 is applied after the scene reloads and one frame runs.
        PlayerPrefs.SetFloat("settings_volume", 0.3f);
        EngineHost.LoadScene("Game");
        EngineHost.Frame();
        Assert.Equal(0.3f, AudioListener.volume, 3);
    }
}
