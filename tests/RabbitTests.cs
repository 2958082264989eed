/*
 * Drives the Day1 scene through the Play harness and checks the rabbit checkpoint flow: typed
 * dialogue, the papers view with a photo and a document, fine or release decisions that pay money
 * or raise anger, the anger meter and icon, and the game-over panel with its restart. Each test
 * starts from Play.Day1 and acts through text commands such as "press E" or "click Fine_Button".
 * It reads results from the text dump that Screen or Says returns, or from the GameManager and
 * AngerManager singletons. Lose builds the losing state, and Slider builds the expected slider
 * line from the current anger.
 */
using System.Globalization;
using TMPro;
using UnityEngine;
using Xunit;

public class RabbitTests
{
    /// <summary>
    /// The double space belongs to the screen dump format, so these must match the Anger_Icon line
    /// exactly; IconTurnsAngryAt70AndCalmBelow pins the switch point between them.
    /// </summary>
    const string Calm = "Anger_Icon  image Wolf_Calm";
    const string Angry = "Anger_Icon  image Wolf_Angry";

    [Fact]
    public void TalkingTypesTheLinesThenOpensThatRabbitsPapersOnce()
    {
        Play play = Play.Day1("enter Rabbit1");
        Assert.Contains("  PressE_Prompt  \"Нажмите E, чтобы поговорить\"", play.Screen());

        // The 0.2 s wait lets typing start but not finish, so only the opening letters show while
        // time is frozen at timeScale 0.
        play.Do("press E", "wait 0.2");
        string typing = play.Screen();
        Assert.Contains("== Day1 | timeScale 0", typing);
        Assert.Contains("SpeakerName_Text  \"Кролик Пушок\"", typing);
        Assert.Contains("Subtitle_Text  \"Зд", typing);
        Assert.DoesNotContain("Здравствуйте, я еду к бабушке.", typing);
        Assert.Equal(new Color(0.2f, 0.8f, 0.2f), Play.Get<TMP_Text>("SpeakerName_Text").color);

        // The first Space completes the current line at once; the second moves on to the
        // inspector's line, whose text starts empty again.
        play.Do("press Space");
        Assert.Contains("Subtitle_Text  \"Здравствуйте, я еду к бабушке.\"", play.Screen());
        play.Do("press Space");
        string next = play.Screen();
        Assert.Contains("SpeakerName_Text  \"Инспектор\"", next);
        Assert.DoesNotContain("Покажите документы.", next);
        Assert.Equal(new Color(0.2f, 0.6f, 1f), Play.Get<TMP_Text>("SpeakerName_Text").color);

        // Two more Spaces finish the inspector's line and end the talk, which opens the papers
        // view with the cursor freed (None) and time still stopped.
        play.Do("press Space", "press Space");
        string papers = play.Screen();
        Assert.DoesNotContain("Dialog_Panel", papers);
        Assert.Contains("== Day1 | timeScale 0 | cursor None", papers);
        Assert.Contains("NPC_LiveImage  image Rabbit1_Photo alpha 1", papers);
        Assert.Contains("Document_Image  image Rabbit1_Document alpha 1", papers);

        // After a decision, pressing E and waiting must not reopen the dialogue, so each rabbit
        // can be talked to only once.
        play.Do("click Release_Button", "press E", "wait 0.5");
        Assert.DoesNotContain("Dialog_Panel", play.Screen());
        play.Do("leave Rabbit1");
        Assert.DoesNotContain("PressE_Prompt", play.Screen());
    }

    [Fact]
    public void DecisionsCloseThePapersRestartTimeAndAddUp()
    {
        Play play = Play.Day1().Talk("Rabbit2");
        string papers = play.Screen();
        Assert.Contains("NPC_LiveImage  image Rabbit2_Photo alpha 1", papers);
        Assert.Contains("Document_Image  image Rabbit2_FakeDocument alpha 1", papers);

        // Rabbit2 carries a fake document, so fining it is the correct call; the decision restores
        // timeScale 1 and locks the cursor again.
        play.Do("click Fine_Button");
        string after = play.Screen();
        Assert.Contains("== Day1 | timeScale 1 | cursor Locked", after);
        Assert.DoesNotContain("DocumentCheck_Panel", after);
        Assert.Equal(1, GameManager.Instance.interactionsToday);

        play.Talk("Rabbit3");
        Assert.Contains("Document_Image  image Rabbit3_Document alpha 1", play.Screen());
        play.Do("click Release_Button");
        Assert.Contains("== Day1 | timeScale 1 | cursor Locked", play.Screen());
        // Worked total: 100 for fining the faker plus 50 for releasing Rabbit3 with a real
        // document gives 150, with one correct fine and no wrong ones.
        Assert.Equal(150, GameManager.Instance.totalMoney);
        Assert.Equal(1, GameManager.Instance.correctFines);
        Assert.Equal(0, GameManager.Instance.wrongFines);
        Assert.Equal(2, GameManager.Instance.interactionsToday);
    }

    /// <summary>
    /// Each row gives the rabbit, the button, the expected message, money, correct fines, wrong
    /// fines and anger gained: right calls pay 100 or 50 and add no anger, while wrong calls pay
    /// nothing and add 25.
    /// </summary>
    [Theory]
    [InlineData("Rabbit2", "Fine_Button", "Правильно оштрафован!", 100, 1, 0, 0)]
    [InlineData("Rabbit1", "Release_Button", "Правильно отпущен!", 50, 0, 0, 0)]
    [InlineData("Rabbit2", "Release_Button", "Неправильное решение!", 0, 0, 1, 25)]
    [InlineData("Rabbit1", "Fine_Button", "Неправильное решение!", 0, 0, 1, 25)]
    public void EachDecisionPaysOrAngers(string rabbit, string button, string said, int money, int correct, int wrong, int anger)
    {
        Play play = Play.Day1().Talk(rabbit);
        // Anger is compared as a difference, to 3 decimals, because it may already be above zero
        // once the papers are open.
        float before = AngerManager.Instance.GetCurrentAnger();
        Assert.Contains(said, play.Says("click " + button));
        Assert.Equal(money, GameManager.Instance.totalMoney);
        Assert.Equal(correct, GameManager.Instance.correctFines);
        Assert.Equal(wrong, GameManager.Instance.wrongFines);
        Assert.Equal(anger, AngerManager.Instance.GetCurrentAnger() - before, 3);
        Assert.Contains(Slider(), play.Screen());
    }

    [Fact]
    public void AngerGrowsInRealTimeOnlyWhileThePapersAreOpen()
    {
        Play play = Play.Day1().Talk("Rabbit1");
        float start = AngerManager.Instance.GetCurrentAnger();
        // Five seconds with the papers open add 10 anger even though timeScale is 0, which is 2
        // per second of real time.
        play.Do("wait 5");
        string screen = play.Screen();
        Assert.Contains("== Day1 | timeScale 0", screen);
        Assert.Equal(start + 10f, AngerManager.Instance.GetCurrentAnger(), 2);
        Assert.Contains(Slider(), screen);
        Assert.Contains(Calm, screen);

        // Thirty more seconds add 60, so anger reaches at least 70 and the icon turns angry.
        play.Do("wait 30");
        Assert.True(AngerManager.Instance.GetCurrentAnger() >= 70f);
        Assert.Contains(Angry, play.Screen());

        // Closing the papers stops the growth, so five more seconds leave anger unchanged.
        play.Do("click Release_Button");
        float closed = AngerManager.Instance.GetCurrentAnger();
        play.Do("wait 5");
        Assert.Equal(closed, AngerManager.Instance.GetCurrentAnger());
        Assert.Contains(Slider(), play.Screen());
    }

    [Fact]
    public void FullAngerEndsTheGameAndTakesThePlayersControls()
    {
        Play play = Lose();
        string over = play.Screen();
        Assert.Contains("Anger_Slider  slider 100/100", over);
        Assert.Contains("GameOver_Text  \"ВЫ ПРОИГРАЛИ! /  / Уровень гнева достиг максимума.\"", over);
        Assert.Contains("Restart_Button  button", over);
        Assert.Contains("== Day1 | timeScale 0 | cursor None", over);
        // Both player control components are disabled, and holding W for a second must leave the
        // position exactly the same.
        Assert.False(Play.Get<FirstPersonLook>("Player").enabled);
        Assert.False(Play.Get<FirstPersonMovement>("Player").enabled);

        Vector3 at = GameObject.Find("Player").transform.position;
        play.Do("hold W 1");
        Assert.Equal(at, GameObject.Find("Player").transform.position);
    }

    [Fact]
    public void FullAngerEndsTheGameInASceneWithoutAnIcon()
    {
        Play play = Play.Day1();
        // Object.Destroy takes effect at the end of the frame, so the short wait makes sure the
        // icon is gone before anger is pushed to 100.
        Object.Destroy(GameObject.Find("Anger_Icon"));
        play.Do("wait 0.1");
        AngerManager.Instance.IncreaseAnger(100f);
        string over = play.Screen();
        Assert.Contains("  GameOver_Panel", over);
        Assert.Contains("== Day1 | timeScale 0 | cursor None", over);
    }

    [Fact]
    public void RestartLoadsAFreshDay1()
    {
        // Restart should reload Day1 with anger at 0 and GameOverDetector.IsGameOver cleared,
        // while the player controls work again.
        Play play = Lose().Do("click Restart_Button", "wait 1");
        string day = play.Screen();
        Assert.Contains("== Day1 | timeScale 1 | cursor Locked", day);
        Assert.Contains("Anger_Slider  slider 0/100", day);
        Assert.Contains(Calm, day);
        Assert.DoesNotContain("GameOver_Panel", day);
        Assert.False(GameOverDetector.IsGameOver);
        // These Single checks catch managers that survive the reload next to the fresh ones.
        Assert.Single(Object.FindObjectsOfType<GameManager>());
        Assert.Single(Object.FindObjectsOfType<AngerManager>());
        Assert.Single(Object.FindObjectsOfType<DialogManager>());
        Assert.Single(Object.FindObjectsOfType<DocumentCheckManager>());
        Assert.True(Play.Get<FirstPersonLook>("Player").enabled);
        Assert.True(Play.Get<FirstPersonMovement>("Player").enabled);

        Vector3 at = GameObject.Find("Player").transform.position;
        play.Do("hold W 1");
        Assert.NotEqual(at, GameObject.Find("Player").transform.position);

        play.Do("enter Rabbit1", "press E");
        Assert.Contains("SpeakerName_Text  \"Кролик Пушок\"", play.Screen());
    }

    [Fact]
    public void IconTurnsAngryAt70AndCalmBelow()
    {
        Play play = Play.Day1();
        // 69 stays calm, 70 turns angry, and dropping back to 69.5 returns to calm, so the
        // threshold is inclusive at 70.
        AngerManager.Instance.IncreaseAnger(69f);
        Assert.Contains(Calm, play.Screen());
        AngerManager.Instance.IncreaseAnger(1f);
        Assert.Contains(Angry, play.Screen());
        AngerManager.Instance.DecreaseAnger(0.5f);
        Assert.Contains(Calm, play.Screen());
    }

    [Fact]
    public void AngerStaysBetween0And100()
    {
        Play play = Play.Day1();
        AngerManager anger = AngerManager.Instance;
        anger.IncreaseAnger(10f);
        // 10 minus 500 clamps to 0 and adding 150 clamps to 100; SetAnger is clamped the same way.
        anger.DecreaseAnger(500f);
        Assert.Equal(0f, anger.GetCurrentAnger());
        anger.IncreaseAnger(150f);
        Assert.Equal(100f, anger.GetCurrentAnger());
        Assert.Contains("Anger_Slider  slider 100/100", play.Screen());
        anger.SetAnger(-5f);
        Assert.Equal(0f, anger.GetCurrentAnger());
        anger.SetAnger(250f);
        Assert.Equal(100f, anger.GetCurrentAnger());
    }

    // Three wrong calls, the last after 13 seconds on the papers (50 + 26 + 25 > 100).
    static Play Lose()
    {
        Play play = Play.Day1();
        // Fining Rabbit1, whose document is real, and releasing Rabbit2, whose document is fake,
        // are both wrong and add 25 each.
        play.Talk("Rabbit1").Do("click Fine_Button");
        play.Talk("Rabbit2").Do("click Release_Button");
        // The 13 s wait adds 26 before the third wrong fine pushes anger past 100; the last 0.2 s
        // gives the game-over screen time to appear.
        return play.Talk("Rabbit3").Do("wait 13", "click Fine_Button", "wait 0.2");
    }

    static string Slider()
    {
        float anger = AngerManager.Instance.GetCurrentAnger();
        // "0.##" with the invariant culture prints at most two decimals with a dot, so 37.5
        // becomes "37.5" and 10 becomes "10", matching the slider line in the dump.
        return "Anger_Slider  slider " + anger.ToString("0.##", CultureInfo.InvariantCulture) + "/100";
    }
}
