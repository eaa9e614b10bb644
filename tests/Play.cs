using System;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's singletons are shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts levels as the program does and runs frames until something has happened.</summary>
static class Play
{
    public static void Load(string level)
    {
        Host.Reset();
        Levels.Register();
        Application.LoadLevel(level);
        Host.Frame();
    }

    public static void Until(Func<bool> done, float seconds = 30f)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
            Program.Frames(1);
        }
    }

    public static void Frames(int count) { Program.Frames(count); }

    public static void Click(string text)
    {
        GUI.QueueClick(text);
        Program.Frames(1);
    }

    public static GameObject Find(string name) { return GameObject.Find(name); }

    public static CubeGen[] Faces(GameObject planet)
    {
        return Enumerable.Range(0, planet.transform.childCount).Select(i => planet.transform.GetChild(i).GetComponent<CubeGen>()).Where(c => c != null).ToArray();
    }

    /// <summary>Runs until the feature shows, checking that it never shows before its planet's base is generated.</summary>
    public static void ShowsOnceGenerated(GameObject feature, GameObject planet)
    {
        Until(() =>
        {
            Assert.True(!feature.activeSelf || planet.GetComponent<PlanetSettings>().baseGenerated);
            return feature.activeSelf;
        });
    }

    public static void Generated(GameObject planet)
    {
        Until(() => planet.GetComponent<PlanetSettings>().baseGenerated);
    }
}
