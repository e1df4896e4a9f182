// The host's part that Unity's player would play: it builds the scenes, plays them from typed commands and prints each screen as text.
using System;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Runs the game as a text loop. Start registers the two scene builders, clears any quit request,
/// loads the menu, runs one frame and returns the rendered screen. Main then passes each input line
/// to Do until input ends or a quit is requested. Do turns a command into an action on the live
/// scene: invoking a button's listeners, queuing a key, faking a mouse drag of a sailor, or running
/// frames. It then runs one more frame of Step seconds and renders through Screen, while bad,
/// unmatched or disabled commands return text without running a frame.
/// </summary>
public static class Host
{
    /// <summary>
    /// Seconds of game time per simulated frame; wait and drag both advance in whole frames of this
    /// size.
    /// </summary>
    public const float Step = 0.1f;
    const string Usage = "usage: click LABEL | key NAME | drag N AREA|Plank | wait SECONDS";

    public static void Main()
    {
        Console.WriteLine(Start());
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
            Console.WriteLine(Do(line));
    }

    public static string Start()
    {
        SceneManager.builders["main_menu"] = Scenes.BuildMainMenu;
        SceneManager.builders["main_scene"] = Scenes.BuildMainScene;
        Application.quitRequested = false;
        SceneManager.LoadScene("main_menu");
        Engine.Frame(Step);
        return Screen();
    }

    public static string Do(string line)
    {
        // Splits at the first space only, so "click How to play" gives the command "click" and the
        // argument "How to play".
        var words = line.Trim().Split(' ', 2);
        var arg = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "click":
                // Matches on the text of each button's first TMP_Text child, which is the label
                // Scenes.Btn adds, and takes the first match.
                var button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.GetComponentInChildren<TMP_Text>().text == arg);
                if (button == null)
                    return Usage;
                if (!button.interactable)
                    return arg + " is disabled";
                button.onClick.Invoke();
                break;
            case "key":
                Input.keysDown.Add(arg);
                break;
            case "drag":
                var gm = Object.FindObjectsOfType<GameManager>().FirstOrDefault();
                var args = arg.Split(' ');
                // N counts sailors from 1: with three sailors, "drag 2 Sails" moves sailors[1],
                // while 0 or 4 give the usage text.
                if (gm == null || args.Length != 2 || !int.TryParse(args[0], out var n) || n < 1 || n > gm.ship.sailors.Count)
                    return Usage;
                var target = Object.FindObjectsOfType<SailorDropBehaviour>().FirstOrDefault(d => d.gameObject.name == args[1]);
                if (target == null)
                    return Usage;
                var sailor = Object.FindObjectsOfType<SailorBehaviour>().First(s => s.sailor == gm.ship.sailors[n - 1]);
                Engine.Send(sailor.gameObject, "OnMouseDown");
                // Mouse coordinates are world coordinates here, matching the stub camera that maps
                // screen x,y straight to world x,y, so the target's own position falls inside its
                // collider.
                Input.mousePosition = target.transform.position;
                Engine.Frame(Step);
                Engine.Send(sailor.gameObject, "OnMouseUp");
                break;
            case "wait":
                if (!float.TryParse(arg, out var seconds))
                    return Usage;
                // Runs one frame fewer than round(seconds / Step) because the frame after the
                // switch completes the count: "wait 1" runs 9 here plus 1, ten frames of 0.1 s.
                for (int i = 1; i < Math.Round(seconds / Step); i++)
                    Engine.Frame(Step);
                break;
            default:
                return Usage;
        }
        Engine.Frame(Step);
        return Screen();
    }

    // A plain text renderer: texts, slider values, coloured images and buttons of the active objects.
    public static string Screen()
    {
        var screen = new StringBuilder();
        foreach (var g in Engine.scene.Where(g => g.activeInHierarchy))
        {
            var button = g.GetComponent<Button>();
            var text = g.GetComponent<TMP_Text>();
            var image = g.GetComponent<Image>();
            var slider = g.GetComponent<Slider>();
            // A button prints as [label]; the parent check below then skips that label's own text
            // object so it is not listed twice.
            if (button != null)
                screen.AppendLine("[" + button.GetComponentInChildren<TMP_Text>().text + (button.interactable ? "]" : "] (disabled)"));
            else if (text != null && g.transform.parent?.GetComponent<Button>() == null)
                screen.AppendLine(g.name + ": " + text.text);
            if (slider != null)
                screen.AppendLine(g.name + ": " + slider.value.ToString("0.00"));
            // Images still at the default white are left out; a red image prints as "name: colour
            // 1.00 0.00 0.00".
            if (image != null && !image.color.Equals(Color.white))
                screen.AppendLine($"{g.name}: colour {image.color.r:0.00} {image.color.g:0.00} {image.color.b:0.00}");
        }
        return screen.ToString();
    }
}
