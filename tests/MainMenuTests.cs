/*
 * Tests of the main menu and of the command loop in Launcher.Main. The first test uses Play to
 * open and close the instructions and start Day1. The others feed whole scripts to Main through a
 * redirected console and inspect everything it printed.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MainMenuTests
{
    [Fact]
    public void InstructionsOpenAndCloseAndStartLoadsDay1()
    {
        Play play = new Play();
        string menu = play.Screen();
        Assert.Contains("== MainMenu | timeScale 0 | cursor None", menu);
        Assert.Contains("    StartButton  button", menu);
        Assert.Contains("    QuitButton  button", menu);
        Assert.DoesNotContain("Instructions_Panel", menu);

        play.Do("click InstructionsButton");
        string instructions = play.Screen();
        Assert.Contains("InstructionsText  \"УПРАВЛЕНИЕ: / WASD - Движение / Мышь - Поворот камеры", instructions);
        Assert.DoesNotContain("MainMenu_Panel", instructions);
        // While the instructions cover the menu, StartButton is inactive, so it cannot be found
        // and the click is refused.
        Assert.Contains("Error: StartButton", play.Says("click StartButton"));

        play.Do("press Escape");
        Assert.DoesNotContain("Instructions_Panel", play.Screen());
        play.Do("click InstructionsButton", "click BackButton");
        Assert.Contains("MainMenu_Panel", play.Screen());

        // Starting loads Day1 with the game running, the cursor locked and every popup panel
        // hidden.
        Assert.Contains("Загружаем сцену: Day1", play.Says("click StartButton", "wait 1"));
        string day = play.Screen();
        Assert.Contains("== Day1 | timeScale 1 | cursor Locked", day);
        Assert.Contains("Anger_Slider  slider 0/100", day);
        foreach (string panel in new[] { "Dialog_Panel", "DocumentCheck_Panel", "GameOver_Panel", "EndDay_Panel" })
        {
            Assert.DoesNotContain(panel, day);
        }
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        // Quitting ends Main's loop before the screen line is read, so no listing is printed.
        string output = Run("click QuitButton\nscreen\n");
        Assert.Contains("Выход из игры...", output);
        Assert.DoesNotContain("== MainMenu", output);
    }

    [Fact]
    public void MistypedLinesAreAnsweredAndTheNextLineRuns()
    {
        // Each bad line is logged and the next one still runs. "e" is not a KeyCode name, "abc" is
        // not a number, and hold lacks its seconds. "maybe" and "5" reach the lamp as a string and
        // a float, which its methods do not take. Only "true" goes through as a bool.
        string output = Run("click StartButton\nwait 1\npress e\nwait abc\nhold E\nsend Lamp SetLightState maybe\nsend Lamp SetupLight 5\nsend Lamp SetLightState true\nscreen\n");
        Assert.Contains("Error: press e: ", output);
        Assert.Contains("Error: wait abc: ", output);
        Assert.Contains("Error: hold E: ", output);
        Assert.Contains("Error: Failed to call function SetLightState of class PointLightController", output);
        Assert.Contains("Error: Failed to call function SetupLight of class PointLightController", output);
        Assert.Contains("Bulb  material Bulb_Night", output);
    }

    static string Run(string input)
    {
        // The console's writer and reader are restored in finally, so a failing run does not leave
        // them redirected for later tests.
        TextWriter console = Console.Out;
        TextReader reader = Console.In;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        Console.SetIn(new StringReader(input));
        try
        {
            Launcher.Main();
        }
        finally
        {
            Console.SetOut(console);
            Console.SetIn(reader);
        }
        return output.ToString();
    }
}
