using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the game through the start program, as a player typing its commands would, and keeps what it printed.
public class Play
{
    readonly StringWriter output = new StringWriter();

    /// <summary>
    /// Boot resets the engine, so each Play starts at a fresh main menu. Tests share this static
    /// state, so they must not run in parallel.
    /// </summary>
    public Play(params string[] commands)
    {
        Capture(Launcher.Boot);
        Do(commands);
    }

    // Started, then Day1 loaded from the main menu and settled.
    public static Play Day1(params string[] commands)
    {
        return new Play("click StartButton", "wait 1").Do(commands);
    }

    public string Log => output.ToString();

    public Play Do(params string[] commands)
    {
        Capture(() =>
        {
            foreach (string command in commands) Launcher.Execute(command);
        });
        return this;
    }

    // Talks a rabbit through its lines (Space finishes a line, Space again goes on), up to its papers.
    public Play Talk(string rabbit)
    {
        Do("enter " + rabbit, "press E");
        // Each line takes two presses, so six cover the longest dialog of three lines. The loop
        // stops early once the dialog closes.
        for (int i = 0; i < 6 && DialogManager.Instance.IsDialogActive(); i++) Do("press Space");
        return Do("leave " + rabbit);
    }

    // What the screen shows now.
    public string Screen()
    {
        // The current end of the log is marked so that only this command's text is returned.
        int start = output.GetStringBuilder().Length;
        Do("screen");
        return Log.Substring(start);
    }

    // What is printed from now on by the given commands.
    public string Says(params string[] commands)
    {
        int start = output.GetStringBuilder().Length;
        Do(commands);
        return Log.Substring(start);
    }

    public static T Get<T>(string name)
    {
        // Find sees only active objects, so a missing or hidden name throws here.
        return GameObject.Find(name).GetComponent<T>();
    }

    void Capture(Action action)
    {
        TextWriter console = Console.Out;
        // Output goes to the log only while the action runs, and is put back even if the action
        // throws.
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
    }
}
