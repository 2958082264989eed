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
        Assert.Contains("Error: StartButton", play.Says("click StartButton"));

        play.Do("press Escape");
        Assert.DoesNotContain("Instructions_Panel", play.Screen());
        play.Do("click InstructionsButton", "click BackButton");
        Assert.Contains("MainMenu_Panel", play.Screen());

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
        TextWriter console = Console.Out;
        TextReader input = Console.In;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        Console.SetIn(new StringReader("click QuitButton\nscreen\n"));
        try
        {
            Launcher.Main();
        }
        finally
        {
            Console.SetOut(console);
            Console.SetIn(input);
        }
        Assert.Contains("Выход из игры...", output.ToString());
        Assert.DoesNotContain("== MainMenu", output.ToString());
    }
}
