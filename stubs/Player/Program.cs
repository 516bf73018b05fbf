// The host program: it plays the Unity engine's part for the game. It boots the game, runs frames at a
// fixed step and reads commands, one a line, from standard input (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TouchScript;
using UnityEngine;
using UnityEngine.Hosting;

public static class Program
{
    /// <summary>
    /// Frames a drag or a hold takes from the touch to the end of the move.
    /// </summary>
    private const int DragSteps = 6;

    public static int Main(string[] args)
    {
        string data = "save";
        for (int i = 0; i < args.Length - 1; i++)
        {
            if (args[i] == "--data")
            {
                data = args[i + 1];
            }
        }
        Boot(data);

        string line;
        while (!Engine.QuitRequested && (line = Console.In.ReadLine()) != null)
        {
            if (!Execute(line.Trim()))
            {
                break;
            }
        }

        Engine.Quit();
        return 0;
    }

    /// <summary>
    /// Boots the game on its start screen with the given save folder.
    /// </summary>
    public static void Boot(string data)
    {
        Engine.DataPath = Path.GetFullPath(data);
        Directory.CreateDirectory(Engine.DataPath);
        Engine.Boot(typeof(Gameplay).Assembly, "StartScreen");
    }

    /// <summary>
    /// Runs one command; false ends the host.
    /// </summary>
    public static bool Execute(string line)
    {
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return true;
        }

        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "wait":
                Engine.Run(Number(words[1]));
                break;
            case "tap":
                Tap(Rest(line));
                break;
            case "drag":
            case "hold":
                if (Hold(string.Join(" ", words.Skip(1).Take(words.Length - 3)),
                         new Vector3(Number(words[words.Length - 2]), Number(words[words.Length - 1]), 0f))
                    && words[0] == "drag")
                {
                    Lift();
                }
                break;
            case "lift":
                Lift();
                break;
            case "back":
                Engine.PressKey(KeyCode.Escape);
                Engine.Frame();
                break;
            case "pause":
                Engine.Pause(true);
                break;
            case "resume":
                Engine.Pause(false);
                break;
            case "show":
                Show();
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("[host] unknown command: " + line);
                break;
        }

        return true;
    }

    private static string Rest(string line)
    {
        return line.Substring(line.IndexOf(' ') + 1).Trim();
    }

    private static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    private static void Tap(string name)
    {
        var target = Find(name);
        if (target == null || !TouchDevice.Down(target))
        {
            return;
        }

        Engine.Frame();
        TouchDevice.Up();
        Engine.Frame();
    }

    /// <summary>
    /// Touches the object and moves the finger to the world point over a few frames, keeping it down;
    /// false when the touch does not land.
    /// </summary>
    private static bool Hold(string name, Vector3 to)
    {
        var target = Find(name);
        if (target == null || !TouchDevice.Down(target))
        {
            return false;
        }

        Engine.Frame();
        Vector3 from = target.transform.position;
        for (int i = 1; i <= DragSteps; i++)
        {
            float t = (float)i / DragSteps;
            TouchDevice.MoveTo(new Vector3(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, 0f));
            Engine.Frame();
        }
        return true;
    }

    /// <summary>
    /// Lifts the finger that is down, if any.
    /// </summary>
    private static void Lift()
    {
        TouchDevice.Up();
        Engine.Frame();
    }

    /// <summary>
    /// The active object whose path ends with the name ("a/b" matches a path suffix, "NAME#2" the
    /// second match), in the order the screen lists them.
    /// </summary>
    private static GameObject Find(string name)
    {
        int wanted = 1;
        int hash = name.LastIndexOf('#');
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out wanted))
        {
            name = name.Substring(0, hash);
        }
        else
        {
            wanted = 1;
        }

        foreach (var entry in Active())
        {
            if ((entry.Path == name || entry.Path.EndsWith("/" + name)) && --wanted == 0)
            {
                return entry.Object;
            }
        }

        Console.WriteLine("[host] no active object " + name);
        return null;
    }

    private struct Entry
    {
        public GameObject Object;
        public string Path;
        public int Depth;
    }

    /// <summary>
    /// Every active object, depth first, each under its parent.
    /// </summary>
    private static IEnumerable<Entry> Active()
    {
        var stack = new Stack<Entry>();
        foreach (var root in Engine.Roots.Reverse())
        {
            stack.Push(new Entry { Object = root, Path = root.name, Depth = 0 });
        }

        while (stack.Count > 0)
        {
            var entry = stack.Pop();
            if (entry.Object == null || !entry.Object.activeSelf)
            {
                continue;
            }

            yield return entry;
            var transform = entry.Object.transform;
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                var child = transform.GetChild(i).gameObject;
                stack.Push(new Entry { Object = child, Path = entry.Path + "/" + child.name, Depth = entry.Depth + 1 });
            }
        }
    }

    private static void Show()
    {
        var text = new StringBuilder("--- screen ---\n");
        foreach (var entry in Active())
        {
            var p = entry.Object.transform.position;
            text.Append(' ', entry.Depth * 2).Append(entry.Object.name)
                .AppendFormat(CultureInfo.InvariantCulture, " ({0:0.#}, {1:0.#}, {2:0.#}) layer {3}", p.x, p.y, p.z, entry.Object.layer);
            var drawn = entry.Object.GetComponents<Component>().OfType<IDescribed>().Select(d => d.Describe()).ToArray();
            if (drawn.Length > 0)
            {
                text.Append(": ").Append(string.Join("; ", drawn));
            }
            float angle = (float)Math.Round(entry.Object.transform.rotation.eulerAngles.z, 1) % 360f;
            if (angle != 0f)
            {
                text.AppendFormat(CultureInfo.InvariantCulture, " rot {0:0.#}", angle);
            }
            text.Append('\n');
        }
        Console.Write(text.Append("--- end ---\n").ToString());
    }
}
