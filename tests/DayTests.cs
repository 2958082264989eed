/*
 * End-to-end tests of the day scenes, each starting from a freshly booted game through Play.Day1
 * and then typing the same commands a player would. They drive rabbits with Talk, click panel
 * buttons, enter the door trigger and press keys, then check the text listing from Screen, the log
 * from Says, and the state kept in GameManager.Instance and AngerManager.Instance. Because every
 * Play boots again through Launcher.Boot, no test depends on another, but they share static game
 * state while running, so they are not run in parallel.
 */
using UnityEngine.UI;
using Xunit;

public class DayTests
{
    [Fact]
    public void DoorAsksThenEndsTheDayWithItsStats()
    {
        // Rabbit2 has invalid papers, so fining it counts as a correct fine; Rabbit1's papers are
        // valid, so fining it counts as an error. That gives the stats line checked below.
        Play play = Play.Day1().Talk("Rabbit2").Do("click Fine_Button").Talk("Rabbit1").Do("click Fine_Button");
        // There are three ways to back out of the door question: the Escape key, the cancel button
        // and walking out of the trigger. Each must hide the panel, lock the cursor again and turn
        // the player's look and movement back on.
        foreach (string close in new[] { "press Escape", "click Cancel_Button", "leave Door" })
        {
            play.Do("enter Door");
            string asked = play.Screen();
            Assert.Contains("cursor None", asked);
            Assert.Contains("  DoorChoice_Panel\n    Title_Text  \"Завершить рабочий день?\"", asked);
            Assert.Contains("CompleteDay_Button  button\n      Text  \"Завершить день\"", asked);
            Assert.Contains("Cancel_Button  button\n      Text  \"Отменить\"", asked);
            // While the question is open, the look and movement components on Player are both
            // disabled.
            Assert.Equal(new[] { false, false }, Controls());

            play.Do(close);
            string closed = play.Screen();
            Assert.DoesNotContain("DoorChoice_Panel", closed);
            Assert.Contains("== Day1 | timeScale 1 | cursor Locked", closed);
            Assert.Equal(new[] { true, true }, Controls());
        }

        // Return confirms the question. This pauses the game (timeScale 0), frees the cursor and
        // shows the end-of-day panel together with the shop.
        play.Do("enter Door", "press Return");
        string end = play.Screen();
        Assert.Contains("== Day1 | timeScale 0 | cursor None", end);
        Assert.DoesNotContain("DoorChoice_Panel", end);
        // Flat turns the stats text's newlines into " / ", so the empty line after the title shows
        // up as " /  / ".
        Assert.Contains("  EndDay_Panel\n    StatsText  \"День 1 завершен! /  / Правильных штрафов: 1 / Ошибок: 1 / Заработано: 100 монет\"", end);
        Assert.Contains("  Shop_Panel", end);
    }

    [Fact]
    public void ShopItemsGoToTheNextDayAndCalmTheWolf()
    {
        Play play = Play.Day1().Talk("Rabbit1").Do("click Release_Button").Talk("Rabbit2").Do("click Fine_Button");
        play.Do("enter Door", "click CompleteDay_Button");
        string shop = play.Screen();
        // Owned items show their icon at alpha 1 and unowned ones at 0.3.
        Assert.Contains("Item1_Icon  image Item1 alpha 0.3", shop);
        Assert.Contains("Item2_Icon  image Item2 alpha 0.3", shop);

        play.Do("click Item1_Button", "click Item2_Button");
        // After buying, Item1_Button is disabled, so the click command refuses it and logs an
        // error rather than buying it a second time.
        Assert.Contains("Error: Item1_Button", play.Says("click Item1_Button"));
        string bought = play.Screen();
        Assert.Contains("Item1_Icon  image Item1 alpha 1", bought);
        Assert.Contains("Item2_Icon  image Item2 alpha 1", bought);
        Assert.Contains("Item3_Icon  image Item3 alpha 0.3", bought);
        Assert.Contains("Item1_Button  button (disabled)", bought);
        Assert.Contains("Item3_Button  button (disabled)", bought);
        // The two purchases spend all of the day's money.
        Assert.Equal(0, GameManager.Instance.totalMoney);

        // Loading Day2 through the loader button resets anger, while the owned items carry over
        // into the new day.
        Assert.Contains("SceneLoader: Гнев сброшен", play.Says("click LoadScene_Button", "wait 1"));
        string day2 = play.Screen();
        Assert.Contains("== Day2 | timeScale 1 | cursor Locked", day2);
        Assert.Contains("Item1_Icon  image Item1 alpha 1", day2);
        Assert.Contains("Item2_Icon  image Item2 alpha 1", day2);
        Assert.Contains("Item3_Icon  image Item3 alpha 0.3", day2);

        // Three wrong choices on Day2: releasing the invalid Rabbit2 and fining the valid Rabbit1
        // and Rabbit3. Together they raise anger to between 75 and 76.
        play.Talk("Rabbit2").Do("click Release_Button").Talk("Rabbit1").Do("click Fine_Button");
        play.Talk("Rabbit3").Do("click Fine_Button");
        float anger = Anger();
        Assert.InRange(anger, 75f, 76f);
        play.Do("press Alpha1");
        // Item 1 (key Alpha1) lowers anger by 30 and is used up. Item 2 then brings anger to 0.
        Assert.Equal(anger - 30f, Anger(), 2);
        Assert.Contains("Item1_Icon  image Item1 alpha 0.3", play.Screen());
        play.Do("press Alpha2");
        Assert.Equal(0f, Anger());
        string used = play.Screen();
        Assert.Contains("Anger_Slider  slider 0/100", used);
        Assert.Contains("Item2_Icon  image Item2 alpha 0.3", used);
    }

    [Fact]
    public void NextDayButtonResetsTheDayAndGoesOnToDay5()
    {
        Play play = Play.Day1().Talk("Rabbit2").Do("click Fine_Button").Talk("Rabbit1").Do("click Fine_Button");
        play.Do("enter Door", "press Return", "click Item1_Button");
        // The next-day button's caption names the day it leads to.
        Assert.Contains("NextDay_Button  button\n      Text  \"Следующий: День 2\"", play.Screen());

        play.Do("click NextDay_Button", "wait 1");
        string day2 = play.Screen();
        Assert.Contains("== Day2 | timeScale 1 | cursor Locked", day2);
        Assert.Contains("Anger_Slider  slider 0/100", day2);
        Assert.Contains("Item1_Icon  image Item1 alpha 0.3", day2);
        GameManager game = GameManager.Instance;
        Assert.Equal(2, game.currentDay);
        // The next-day button starts a clean day. Money, fine counts, owned items and anger are
        // all back to zero, and the day counter moves on by one.
        Assert.Equal(new[] { 0, 0, 0 }, new[] { game.totalMoney, game.correctFines, game.wrongFines });
        Assert.Equal(new[] { false, false, false }, game.hasItem);
        Assert.Equal(0f, Anger());

        play.Talk("Rabbit2");
        Assert.Contains("Правильно оштрафован!", play.Says("click Fine_Button"));
        play.Do("enter Door", "press Return", "wait 0.1");
        string end2 = play.Screen();
        Assert.Contains("StatsText  \"День 2 завершен! /  / Правильных штрафов: 1 / Ошибок: 0 / Заработано: 100 монет\"", end2);
        Assert.Contains("Text  \"Следующий: День 3\"", end2);

        // Days 3 to 5 are each ended at the door straight after loading, so the stats show a
        // completed day with no rabbits handled.
        for (int day = 3; day <= 5; day++)
        {
            play.Do("click NextDay_Button", "wait 1", "enter Door", "press Return", "wait 0.1");
            string end = play.Screen();
            Assert.Contains($"== Day{day} | timeScale 0", end);
            Assert.Contains($"StatsText  \"День {day} завершен!", end);
            Assert.Equal(day, GameManager.Instance.currentDay);
        }

        // After Day5 the next-day button only reports that the game is over. No scene is loaded,
        // and Day5 has no direct loader button.
        string last = play.Says("click NextDay_Button", "wait 1");
        Assert.Contains("Все дни пройдены! Это конец игры.", last);
        Assert.DoesNotContain("Загружаем сцену", last);
        string day5 = play.Screen();
        Assert.Contains("== Day5 | timeScale 0", day5);
        Assert.DoesNotContain("LoadScene_Button", day5);
    }

    [Fact]
    public void ShopRefusesTooLittleMoneyAndItemsAlreadyOwned()
    {
        Play play = Play.Day1();
        GameManager.Instance.AddMoney(100);
        play.Do("enter Door", "press Return");
        string shop = play.Screen();
        Assert.Contains("Item2_Button  button\n", shop);
        Assert.Contains("Item3_Button  button (disabled)", shop);
        Assert.Contains("Error: Item3_Button", play.Says("click Item3_Button"));
        // Invoking onClick directly skips the command's interactable check. This shows the shop
        // itself refuses an item it cannot afford: the money stays at 100.
        Play.Get<Button>("Item3_Button").onClick.Invoke();
        Assert.Equal(100, GameManager.Instance.totalMoney);

        play.Do("click Item1_Button");
        GameManager.Instance.AddMoney(100);
        string owned = play.Screen();
        Assert.Contains("Item1_Button  button (disabled)", owned);
        Assert.Contains("Item3_Button  button\n", owned);
        Play.Get<Button>("Item1_Button").onClick.Invoke();
        // A second purchase of an owned item is refused too: 100 minus 50 for Item1 plus 100 added
        // leaves 150, unchanged by the click.
        Assert.Equal(150, GameManager.Instance.totalMoney);
    }

    [Fact]
    public void ItemsWorkOnlyWhileOwned()
    {
        Play play = Play.Day1();
        AngerManager.Instance.SetAnger(60f);
        // Item keys do nothing while the item is not owned; anger stays at the 60 set above.
        string unowned = play.Says("press Alpha1", "press Alpha2", "press Alpha3");
        Assert.Equal(60f, Anger());
        Assert.DoesNotContain("Использован фонарик", unowned);

        GameManager.Instance.AddMoney(150);
        play.Do("enter Door", "press Return", "click Item3_Button");
        Assert.Contains("Item3_Icon  image Item3 alpha 1", play.Screen());
        Assert.Contains("Использован фонарик", play.Says("press Alpha3"));
        Assert.Contains("Item3_Icon  image Item3 alpha 0.3", play.Screen());
        // Item 3 does not change anger, and once used it is gone, so a second press prints
        // nothing.
        Assert.DoesNotContain("Использован фонарик", play.Says("press Alpha3"));
        Assert.Equal(60f, Anger());
    }

    [Fact]
    public void EndDayButtonsWithNowhereToGoLeaveTheDayAsItIs()
    {
        Play play = Play.Day1();
        // Forcing the counter to 5 on Day1 makes the next-day button treat this as the last day,
        // without changing money or the day.
        GameManager.Instance.currentDay = 5;
        GameManager.Instance.AddMoney(100);
        play.Do("enter Door", "press Return", "wait 0.1");

        string last = play.Says("click NextDay_Button", "wait 1");
        Assert.Contains("Все дни пройдены! Это конец игры.", last);
        Assert.DoesNotContain("Загружаем сцену", last);
        Assert.Equal(5, GameManager.Instance.currentDay);
        Assert.Equal(100, GameManager.Instance.totalMoney);

        // The send command passes "Day9" as a string argument. The loader reports the missing
        // scene and lists the build list in the order Launcher.Boot registered it.
        string missing = play.Says("send LoadScene_Button ForceLoadScene Day9", "wait 1");
        Assert.Contains("Error: SceneLoader: Сцена 'Day9' не найдена в Build Settings!", missing);
        Assert.Contains("  0: MainMenu\n  1: Day1\n  2: Day2\n  3: Day3\n  4: Day4\n  5: Day5\n", missing);
        string screen = play.Screen();
        Assert.Contains("== Day1 |", screen);
        Assert.Contains("  EndDay_Panel", screen);
    }

    [Fact]
    public void AngerResetsForANewDaySceneButNotTheFirstDay1()
    {
        Play play = Play.Day1();
        // The first load of Day1 from the menu does not log an anger reset.
        Assert.DoesNotContain("Сбрасываем гнев для сцены", play.Log);

        play.Do("enter Door", "press Return", "wait 0.1");
        AngerManager.Instance.SetAnger(40f);
        // With the loader's own reset turned off, AngerManager still resets anger when Day2 loads.
        Play.Get<SceneLoader>("LoadScene_Button").resetAnger = false;
        string load = play.Says("click LoadScene_Button", "wait 1");
        Assert.DoesNotContain("SceneLoader: Гнев сброшен", load);
        Assert.Contains("Сбрасываем гнев для сцены: Day2", load);
        Assert.Equal(0f, Anger());
        Assert.Contains("Anger_Slider  slider 0/100", play.Screen());

        // With both resets turned off, the test expects anger of 40 to survive into Day3.
        AngerManager.Instance.resetAngerOnNewDay = false;
        play.Do("enter Door", "press Return", "wait 0.1");
        AngerManager.Instance.SetAnger(40f);
        Play.Get<SceneLoader>("LoadScene_Button").resetAnger = false;
        Assert.DoesNotContain("Сбрасываем гнев", play.Says("click LoadScene_Button", "wait 1"));
        Assert.Equal(40f, Anger());
        Assert.Contains("== Day3 | timeScale 1", play.Screen());
    }

    static float Anger()
    {
        return AngerManager.Instance.GetCurrentAnger();
    }

    static bool[] Controls()
    {
        // The look and movement components on Player, in that order.
        return new[] { Play.Get<FirstPersonLook>("Player").enabled, Play.Get<FirstPersonMovement>("Player").enabled };
    }
}
