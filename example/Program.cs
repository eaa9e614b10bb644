// The start: registers the levels, loads "Menu" and runs frames as typed on standard input.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
    /// <summary>Runs frames at about 60 a second.</summary>
    public static void Frames(int count)
    {
        // Each pass runs one frame and sleeps out the rest of a 16 ms budget, which is about 62
        // frames a second.
        for (int i = 0; i < count; i++)
        {
            var clock = Stopwatch.StartNew();
            Host.Frame();
            // For example, a frame that takes 5 ms leads to an 11 ms sleep, and one taking 16 ms
            // or more leads to none.
            int left = 16 - (int)clock.ElapsedMilliseconds;
            if (left > 0) Thread.Sleep(left);
        }
    }

    public static void Wait(float seconds)
    {
        // Whole frames run until the time has passed, so the wait can run up to one frame over. A
        // value of zero or less runs no frame.
        var clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds) Frames(1);
    }

    /// <summary>Splits "NAME VALUE" at its last space, as names such as "Mouse X" hold spaces.</summary>
    static string[] NameAndValue(string text)
    {
        int space = text.LastIndexOf(' ');
        // With no space, space is -1, so the name is "" and the value is the whole text. "Mouse X
        // 0.5" gives "Mouse X" and "0.5".
        return new[] { text.Substring(0, Math.Max(space, 0)), text.Substring(space + 1) };
    }

    public static void Main()
    {
        Levels.Register();
        Application.LoadLevel("Menu");
        // LoadLevel only marks "Menu" as pending, so this first frame is what builds the menu at
        // its end.
        Host.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            try
            {
                switch (command)
                {
                    case "": break;
                    // A count that fails to parse is caught below as a bad command.
                    case "frames": Frames(int.Parse(rest)); break;
                    case "wait": Wait(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                    case "click": GUI.QueueClick(rest); break;
                    case "set":
                        string[] entry = NameAndValue(rest);
                        GUI.QueueEntry(entry[0], entry[1]);
                        break;
                    case "key":
                        string[] key = rest.Split(' ');
                        // The key name is matched ignoring case. The count is optional and
                        // defaults to 1, and an unknown name throws ArgumentException, which is
                        // caught below.
                        Input.QueueKey((KeyCode)Enum.Parse(typeof(KeyCode), key[0], true), key.Length > 1 ? int.Parse(key[1]) : 1);
                        break;
                    case "axis":
                        string[] axis = NameAndValue(rest);
                        Input.SetAxis(axis[0], float.Parse(axis[1], CultureInfo.InvariantCulture));
                        break;
                    case "gui": Console.WriteLine(string.Join("\n", GUI.Drawn)); break;
                    case "tree": Console.Write(Host.Tree()); break;
                    case "quit": return;
                    default: Console.WriteLine("unknown command: " + command); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
            {
                Console.WriteLine("bad command: " + line + " (" + e.Message + ")");
            }
        }
    }
}
