// The start: does the engine's part. Registers the build list, loads MainMenu, then runs one command a line
// from standard input until the input ends or the game quits (see README for the commands).
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs the game from text commands: Main reads standard input, Execute runs one line, and Screen
/// prints what is visible.
/// </summary>
public static class Launcher
{
    public const int LastDay = 5;

    public static void Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        Boot();
        string line;
        // ReadLine gives null at the end of input, which ends the loop just as a quit does.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            try
            {
                Execute(line);
            }
            catch (Exception e)
            {
                // A failing line is logged with its own text and the loop goes on, so one mistyped
                // command never stops a script.
                Debug.LogError($"{line.Trim()}: {e.Message}");
            }
        }
    }

    public static void Boot()
    {
        Engine.Reset();
        Engine.AddScene("MainMenu", Scenes.MainMenu);
        for (int day = 1; day <= LastDay; day++)
        {
            // Each pass needs its own copy. Otherwise the lambda captures the shared loop
            // variable, which ends at 6, and every day scene would be built as Day(6).
            int number = day;
            Engine.AddScene("Day" + day, () => Scenes.Day(number));
        }
        SceneManager.LoadScene("MainMenu");
        Engine.Frame();
        Engine.Frame();
    }

    public static void Execute(string line)
    {
        // Text after '#' is a comment, and runs of spaces split as one, so a blank or comment-only
        // line does nothing.
        string[] words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        // A missing second word becomes empty. A missing third word, as in "hold E", throws, and
        // Main logs it.
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "wait":
                Engine.Run(Number(arg));
                break;
            case "press":
                // Key names are case-sensitive, so "press e" fails.
                Engine.Hold(Enum.Parse<KeyCode>(arg), 0f);
                break;
            case "hold":
                Engine.Hold(Enum.Parse<KeyCode>(arg), Number(words[2]));
                break;
            case "mouse":
                Engine.MoveMouse(Number(arg), Number(words[2]));
                break;
            case "click":
                Engine.Frame(() =>
                {
                    // Find sees only active objects, so a button on a hidden panel is reported,
                    // not clicked.
                    Button button = GameObject.Find(arg)?.GetComponent<Button>();
                    if (button != null && button.interactable) button.onClick.Invoke();
                    else Debug.LogError($"{arg}: no interactable button on screen");
                });
                break;
            case "enter":
            case "leave":
                Engine.Frame(() =>
                {
                    Collider player = GameObject.FindGameObjectWithTag("Player").GetComponent<Collider>();
                    Found(arg)?.SendMessage(words[0] == "enter" ? "OnTriggerEnter" : "OnTriggerExit", player);
                });
                break;
            case "send":
                // The fourth word is tried as a bool, then as an invariant float, and otherwise
                // the rest of the line goes as one string. So "true" gives true, "5" gives 5f and
                // "Day9" stays text. With no fourth word, null is sent.
                object value = words.Length < 4 ? null : bool.TryParse(words[3], out bool flag) ? flag
                    : float.TryParse(words[3], NumberStyles.Float, CultureInfo.InvariantCulture, out float number) ? number : (object)string.Join(" ", words.Skip(3));
                Found(arg)?.SendMessage(words[2], value);
                break;
            case "screen":
                Screen();
                break;
            default:
                Debug.LogError("unknown command: " + line);
                break;
        }
    }

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    static GameObject Found(string name)
    {
        GameObject go = GameObject.Find(name);
        if (go == null) Debug.LogError($"{name}: no such active object");
        return go;
    }

    static void Screen()
    {
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "== {0} | timeScale {1} | cursor {2} | ambient {3} ==",
            SceneManager.GetActiveScene().name, Time.timeScale, Cursor.lockState, RenderSettings.ambientLight));
        // Inactive roots are left out with their whole subtrees, so a hidden panel does not appear
        // at all.
        foreach (GameObject go in Engine.Objects.Where(o => o.transform.parent == null && o.activeSelf).ToArray())
        {
            Show(go, 0, false);
        }
    }

    static void Show(GameObject go, int depth, bool ui)
    {
        // Everything under a Canvas counts as UI, so no positions are printed for that subtree.
        ui |= go.GetComponent<Canvas>() != null;
        StringBuilder line = new StringBuilder(new string(' ', depth * 2) + go.name);
        foreach (Component c in go.GetComponents<Component>())
        {
            switch (c)
            {
                case TMP_Text tmp:
                    // Only the characters revealed so far are shown. Min covers a
                    // maxVisibleCharacters value above the text length.
                    line.Append($"  \"{Flat(tmp.text.Substring(0, Math.Min(tmp.text.Length, tmp.maxVisibleCharacters)))}\"");
                    break;
                case Text text:
                    line.Append($"  \"{Flat(text.text)}\"");
                    break;
                case Slider slider:
                    line.Append(string.Format(CultureInfo.InvariantCulture, "  slider {0:0.##}/{1:0.##}", slider.value, slider.maxValue));
                    break;
                case Image image:
                    line.Append(string.Format(CultureInfo.InvariantCulture, "  image {0} alpha {1:0.##}", image.sprite != null ? image.sprite.name : "none", image.color.a));
                    break;
                case Button button:
                    line.Append(button.interactable ? "  button" : "  button (disabled)");
                    break;
                case MeshRenderer renderer:
                    line.Append("  material " + renderer.material?.name);
                    break;
                case Light light:
                    line.Append(string.Format(CultureInfo.InvariantCulture, "  light {0:0.##} {1}{2}", light.intensity, light.color, light.enabled ? "" : " off"));
                    break;
            }
        }
        if (!ui)
        {
            line.Append($"  at {go.transform.position} facing {go.transform.forward}");
        }
        Console.WriteLine(line);
        foreach (Transform child in go.transform)
        {
            if (child.gameObject.activeSelf) Show(child.gameObject, depth + 1, ui);
        }
    }

    static string Flat(string text)
    {
        // Trailing newlines are dropped and inner ones become " / ", so "A\n\nB\n" prints as "A /
        // / B".
        return text.TrimEnd('\n').Replace("\n", " / ");
    }
}
