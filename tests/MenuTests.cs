/*
 * Plays the game's scenes through the Play, GUI and Input helpers and checks what a player would
 * see. The first test covers the menu buttons and their levels. Others cover the settings panel
 * toggles, the render keys and thread label, and the three cameras with ship flight and clip
 * planes. The last covers the turning menu planet, the FPS graph and the edge effect. Keys are
 * queued for a count of frames before Play.Frames runs them. Assertions read component fields or
 * the lines recorded in GUI.Drawn.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The menu, the settings panel, the keys, the cameras and flight, the FPS graph and the edge effect.</summary>
public class MenuTests
{
    /// <summary>
    /// Takes the first drawn texture line and parses its last number. A line ending in ", 0.75)"
    /// gives 0.75, read with the invariant culture so the decimal point parses on any locale.
    /// </summary>
    static float FadeAlpha()
    {
        string line = GUI.Drawn.First(l => l.StartsWith("<texture>"));
        string alpha = line.Substring(line.LastIndexOf(", ") + 2).TrimEnd(')');
        return float.Parse(alpha, CultureInfo.InvariantCulture);
    }

    [Fact]
    public void EachMenuButtonLoadsItsLevelAndOpenMenuBringsTheMenuBack()
    {
        var buttons = new[] { "'Prickly' planet", "'Earthlike' planet", "Configurable planet", "Constant random planet", "Solar (test)" };
        var levels = new[] { "Prickly", "Earthlike", "Generator", "Random", "Solar" };
        for (int i = 0; i < buttons.Length; i++)
        {
            Play.Load("Menu");
            Play.Frames(2);
            // That number must fall over five more frames, so the menu's fade is running.
            float alpha = FadeAlpha();
            Play.Frames(5);
            Assert.True(FadeAlpha() < alpha);
            Play.Click(buttons[i]);
            Play.Frames(1);
            Assert.Equal(levels[i], Application.loadedLevelName);
            // The menu object is still found after the level loads; it is disabled there, not
            // removed.
            var menu = Play.Find("Menu");
            Assert.False(menu.GetComponent<MainMenu>().enabled);
            Assert.DoesNotContain("[" + buttons[i] + "]", GUI.Drawn);
            Play.Click("Open Menu");
            Play.Frames(1);
            Assert.True(menu.GetComponent<MainMenu>().enabled);
            Assert.Contains("[" + buttons[i] + "]", GUI.Drawn);
        }
    }

    [Fact]
    public void TheSettingsPanelSwitchesDebugEffectsShadowsParticlesAndFeatures()
    {
        Play.Load("Menu");
        var planet = Play.Find("Planet");
        Play.Generated(planet);
        var settings = RenderSettings.Instance;
        var faces = Play.Faces(planet).Select(f => f.GetComponent<MeshRenderer>()).ToList();
        // The original materials are kept so that leaving debug mode can be checked to restore the
        // same instances.
        var own = faces.Select(r => r.sharedMaterial).ToList();

        Play.Click("Debug mode");
        Play.Frames(1);
        Assert.All(faces, r => Assert.StartsWith("Debug", r.sharedMaterial.name));
        // Each debug material keeps the face's own main texture.
        Assert.All(faces, r => Assert.Same(own[faces.IndexOf(r)].mainTexture, r.sharedMaterial.mainTexture));
        Play.Click("Debug mode");
        Play.Frames(1);
        Assert.Equal(own, faces.Select(r => r.sharedMaterial));

        var camera = Play.Find("Main Camera");
        Play.Click("Bloom");
        Play.Click("Anti-aliasing");
        Play.Click("Shadows");
        Assert.True(camera.GetComponent<Bloom>().enabled && camera.GetComponent<AntialiasingAsPostEffect>().enabled);
        Assert.Equal(LightShadows.Hard, settings.sun.shadows);
        Play.Click("Bloom");
        Play.Click("Shadows");
        Assert.False(camera.GetComponent<Bloom>().enabled);
        Assert.Equal(LightShadows.None, settings.sun.shadows);

        // The Particles object exists only while the toggle is on: one click makes it and the next
        // removes it.
        Assert.Null(Play.Find("Particles"));
        Play.Click("Particles");
        Assert.NotNull(Play.Find("Particles"));
        Play.Click("Particles");
        Assert.Null(Play.Find("Particles"));
        Play.Click("Wireframe mode");
        Play.Click("Grass?");
        Play.Click("Plants / Features?");
        Assert.True(settings.wireframe);
        // One click each turns wireframe on and grass and features off.
        Assert.False(settings.Grass || settings.Features);

        Play.Click("Hide");
        Play.Frames(1);
        // Hiding leaves only the S button, and clicking S brings the panel back.
        Assert.Contains("[S]", GUI.Drawn);
        Assert.DoesNotContain("== Settings: ==", GUI.Drawn);
        Play.Click("S");
        Play.Frames(1);
        Assert.Contains("== Settings: ==", GUI.Drawn);
    }

    [Fact]
    public void RenderKeysSetWireframeShadowsAndThePoolAndTheLabelShowsTheThreads()
    {
        Play.Load("Prickly");
        Play.Generated(Play.Find("Prickly"));
        var settings = RenderSettings.Instance;
        Input.QueueKey(KeyCode.F3, 1);
        Play.Frames(1);
        // F3 sets both the settings flag and GL.wireframe.
        Assert.True(settings.wireframe && GL.wireframe);
        Input.QueueKey(KeyCode.F5, 1);
        Play.Frames(1);
        Assert.Equal(LightShadows.Hard, settings.sun.shadows);
        Input.QueueKey(KeyCode.F4, 1);
        Play.Frames(1);
        Assert.Equal(LightShadows.None, settings.sun.shadows);
        var generators = ThreadPooler.Instance.meshGenerators;
        Input.QueueKey(KeyCode.Alpha8, 1);
        Play.Frames(1);
        // Alpha8 replaces the pool's generator list with a new one of ThreadLimit entries.
        Assert.NotSame(generators, ThreadPooler.Instance.meshGenerators);
        Assert.Equal(settings.ThreadLimit, ThreadPooler.Instance.meshGenerators.Count);

        Assert.Contains("0", GUI.Drawn);
        settings.CurrentThreads = 2;
        Play.Frames(1);
        // The thread label shows the count with a colour: green at 2 and red at 3.
        Assert.Contains("2 " + Color.green, GUI.Drawn);
        settings.CurrentThreads = 3;
        Play.Frames(1);
        Assert.Contains("3 " + Color.red, GUI.Drawn);
        settings.CurrentThreads = 0;
    }

    [Fact]
    public void CamerasFollowTheKeysAndTheShipFliesWithClipPlanesByAltitude()
    {
        Play.Load("Prickly");
        var camera = Play.Find("Main Camera");
        var ship = Play.Find("Space_Shooter").GetComponent<ShipControl>();
        var fixer = ship.GetComponent<RenderSettingsFixer>();
        var cam = camera.GetComponent<Camera>();
        Play.Frames(2);

        Input.QueueKey(KeyCode.Alpha2, 1);
        // Shift is held for 30 frames after the 2 key so that the fly camera builds up speed.
        Input.QueueKey(KeyCode.LeftShift, 30);
        Play.Frames(31);
        var fly = camera.GetComponent<CameraFly>();
        Assert.True(fly.enabled && !camera.GetComponent<SmoothCamFollow>().enabled && fly.currentSpeed > 0f);
        Quaternion before = camera.transform.rotation;
        Input.QueueKey(KeyCode.D, 5);
        Play.Frames(5);
        Assert.NotEqual(before, camera.transform.rotation);

        Input.QueueKey(KeyCode.Alpha1, 1);
        Play.Frames(1);
        var orbit = camera.GetComponent<MouseOrbit>();
        Assert.True(orbit.enabled && !fly.enabled);
        Play.Frames(2);
        // MouseOrbit keeps the camera at distance from the origin, so its magnitude stays within 1
        // of that.
        Assert.InRange(camera.transform.position.magnitude, orbit.distance - 1f, orbit.distance + 1f);
        Input.QueueKey(KeyCode.Alpha3, 1);
        Play.Frames(1);
        Assert.True(camera.GetComponent<SmoothCamFollow>().enabled && !orbit.enabled);

        Input.SetAxis("Accel", 1f);
        Vector3 start = ship.transform.position;
        Play.Frames(20);
        Input.SetAxis("Accel", 0f);
        Assert.True(ship.targetspeed > 0f && ship.transform.position.z > start.z);
        // GetPositionIn(t) extrapolates along forward at targetspeed times maxSpeed; t = 2 gives
        // position + forward * targetspeed * maxSpeed * 2.
        Vector3 ahead = ship.transform.position + ship.transform.forward * ship.targetspeed * ship.maxSpeed * 2f;
        Assert.Equal(ahead, ship.GetPositionIn(2f));
        Input.QueueKey(KeyCode.Delete, 1);
        Play.Frames(1);
        Assert.Equal(0f, ship.targetspeed);
        Input.SetAxis("Pitch", 1f);
        Play.Frames(1);
        Input.SetAxis("Pitch", 0f);
        Assert.NotEqual(Vector3.forward, ship.transform.forward);
        ship.transform.rotation = Quaternion.identity;

        // The near plane is DistanceToSurface / 100 with a floor of 1, so 5000 units from the
        // surface gives 50. The far plane is 1.5 times the distance to the planet.
        Assert.Equal(Mathf.Max(1, fixer.DistanceToSurface / 100), cam.nearClipPlane);
        Assert.Equal(fixer.DistanceToPlanet * 1.5f, cam.farClipPlane);
        var cams = camera.GetComponent<DoubleCamController>();
        // Far out, currentCamModeNormal is false and the main camera uses Cam1normalLayers.
        Assert.False(cams.currentCamModeNormal);
        Assert.Equal((int)cams.Cam1normalLayers, cam.cullingMask);
        var sampler = (IPlanetSampler)Play.Find("Prickly").GetComponent(typeof(IPlanetSampler));
        // Places the ship 100 units beyond the radius (Size + SurfaceHeight) / 2 on -z. For
        // example, Size 30000 and SurfaceHeight 1000 give z = -15600.
        ship.transform.position = new Vector3(0f, 0f, -(sampler.Size + sampler.SurfaceHeight) / 2f - 100f);
        Play.Frames(2);
        // Near the surface the near plane drops to its floor of 1, the mode flag turns true, and
        // both cameras switch to their close layers.
        Assert.Equal(1f, cam.nearClipPlane);
        Assert.True(cams.currentCamModeNormal);
        Assert.Equal((int)cams.Cam1closeLayers, cam.cullingMask);
        Assert.Equal((int)cams.Cam2closeLayers, cams.cam2.cullingMask);
    }

    [Fact]
    public void TheMenuPlanetTurnsTheFButtonTogglesTheGraphAndTheEdgeEffectSquaresItsThreshold()
    {
        Play.Load("Menu");
        var planet = Play.Find("Planet");
        Play.Frames(2);
        Quaternion before = planet.transform.rotation;
        Play.Frames(10);
        // The menu planet turns by itself over ten frames.
        Assert.NotEqual(before, planet.transform.rotation);

        var graph = Play.Find("Menu").GetComponent<FPSGraphC>();
        Assert.Contains(GUI.Drawn, l => l.StartsWith("FPS"));
        Play.Click("F");
        Play.Frames(1);
        Assert.False(graph.enabled);
        // F disables the graph, so no FPS line is drawn; a second click enables it again without
        // waiting for a frame.
        Assert.DoesNotContain(GUI.Drawn, l => l.StartsWith("FPS"));
        Play.Click("F");
        Assert.True(graph.enabled);

        var edge = Play.Find("Main Camera").GetComponent<EdgeDetectEffect>();
        // The material gets the square of threshold: 0.2 gives 0.04, and 0.5 gives 0.25 one frame
        // after it is set.
        Assert.Equal(0.2f * 0.2f, edge.material.GetFloat("_Treshold"));
        edge.threshold = 0.5f;
        Play.Frames(1);
        Assert.Equal(0.25f, edge.material.GetFloat("_Treshold"));
    }
}
