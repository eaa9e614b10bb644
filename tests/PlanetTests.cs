/*
 * Loads each planet level through the shared Play helpers and checks what planet generation
 * produces. Six cube faces are built on the render thread pool, with fixed mesh and texture sizes.
 * A face splits into four children as the ship nears and merges when it leaves. Each level's
 * sampler gives varied heights, grass and rocks scatter unless settings turn them off, and water
 * and a moon appear only after the base is generated. Most tests load a level, then run frames
 * with Play.Until until a condition holds, asserting on each frame.
 */
using System;
using System.Linq;
using Assets.Scripts.Gen.Populator;
using UnityEngine;
using Xunit;

/// <summary>Planets in the levels: generation, level of detail, samplers, scatter and features.</summary>
public class PlanetTests
{
    /// <summary>
    /// Returns the same height, moisture and temperature at any position, so scatter rules can be
    /// checked against exact values without generating a planet.
    /// </summary>
    class FixedSampler : IPlanetSampler
    {
        public float height, moisture, temperature;
        public int Seed { get; set; }
        public float Size { get; set; }
        public float SurfaceHeight { get { return 0f; } }
        public float GetHeight(Vector3 pos) { return height; }
        public float GetTemperature(Vector3 pos) { return temperature; }
        public float GetMoisture(Vector3 pos) { return moisture; }
    }

    static bool Shows(Component c) { return c.GetComponent<MeshRenderer>().enabled; }

    [Fact]
    public void PricklyBuildsItsSixFacesOnThePoolAndShowsThemTogether()
    {
        Play.Load("Prickly");
        var planet = Play.Find("Prickly");
        var settings = RenderSettings.Instance;
        var faces = Play.Faces(planet);
        int most = 0;
        Play.Until(() =>
        {
            most = Math.Max(most, settings.CurrentThreads);
            // Faces must not appear one by one: while any face is not ready, none may show.
            Assert.True(faces.All(f => f.Ready) || !faces.Any(Shows));
            return planet.GetComponent<PlanetSettings>().baseGenerated;
        });

        Assert.Equal(6, faces.Length);
        // The peak of CurrentThreads seen over the frames must be at least one and never above
        // ThreadLimit.
        Assert.InRange(most, 1, settings.ThreadLimit);
        Assert.Equal(0, settings.CurrentThreads);
        Assert.All(faces, f => Assert.True(f.Ready && Shows(f)));
        // 18 * 18 = 324 vertices per face, and 17 * 17 * 6 = 1734 indices, which matches two
        // triangles for each cell of an 18-wide grid.
        Assert.All(faces, f => Assert.Equal(18 * 18, f.GetComponent<MeshFilter>().mesh.vertexCount));
        Assert.All(faces, f => Assert.Equal(17 * 17 * 6, f.GetComponent<MeshFilter>().mesh.GetIndices(0).Length));
        var textures = faces.Select(f => (Texture2D)f.GetComponent<MeshRenderer>().sharedMaterial.mainTexture).ToList();
        Assert.All(textures, t => Assert.Equal(32 * 32, t.GetPixels32().Length));
        // More than ten distinct green values means each texture is not a flat colour.
        Assert.All(textures, t => Assert.True(t.GetPixels32().Select(c => c.g).Distinct().Count() > 10));
        // Six distinct textures means no face shares another face's texture.
        Assert.Equal(6, textures.Distinct().Count());
    }

    [Fact]
    public void AFaceSplitsAsTheShipComesCloseAndMergesAsItLeaves()
    {
        Play.Load("Prickly");
        var planet = Play.Find("Prickly");
        Play.Generated(planet);
        var face = Play.Faces(planet).First(f => f.side == Side.Front);
        var ship = Play.Find("Space_Shooter").transform;
        // Index 9 * 18 + 9 = 171 is row 9, column 9 of the 18-wide vertex grid, near the face's
        // centre.
        Vector3 middle = face.GetComponent<MeshFilter>().mesh.vertices[9 * 18 + 9];
        // Places the ship 200 units above that vertex, along its direction from the planet's
        // origin.
        ship.position = middle.normalized * (middle.magnitude + 200f);

        Play.Until(() => !Shows(face));
        Assert.Equal(4, face.children.Length);
        Assert.All(face.children, c => Assert.True(c.Ready && Shows(c) && c.SubDivs == 2));
        // With x and y each 0 or 1, x * 2 + y maps the quadrants to 0, 1, 2 and 3, so four
        // distinct values means each quadrant appears once.
        Assert.Equal(4, face.children.Select(c => c.subRect.x * 2 + c.subRect.y).Distinct().Count());

        // Far enough away that the face merges, which leaves no child objects and only the six
        // faces under the planet.
        ship.position = new Vector3(0f, 0f, -300000f);
        Play.Until(() => face.children == null && Shows(face));
        Assert.Equal(6, planet.transform.childCount);
        Assert.Equal(0, face.transform.childCount);
    }

    [Fact]
    public void EverySamplerGivesAPlanetWhoseHeightsVary()
    {
        foreach (string level in new[] { "Menu", "Prickly", "Earthlike", "Random", "Solar" })
        {
            Play.Load(level);
            Play.Frames(2);
            var planet = UnityEngine.Object.FindObjectOfType<PlanetSettings>().gameObject;
            Play.Generated(planet);
            // Takes vertices 19 through 33 of each face and measures their distance from the
            // planet's centre.
            var radii = Play.Faces(planet).SelectMany(f => f.GetComponent<MeshFilter>().mesh.vertices.Skip(19).Take(15)).Select(v => v.magnitude).ToList();
            var sampler = (IPlanetSampler)planet.GetComponent(typeof(IPlanetSampler));
            // The spread must exceed 1% of SurfaceHeight. The level name is the failure message.
            Assert.True(radii.Max() - radii.Min() > sampler.SurfaceHeight * 0.01f, level);
        }
    }

    [Fact]
    public void EarthlikeScattersGrassAndRocksUnlessTheSettingsTurnThemOff()
    {
        Play.Load("Earthlike");
        var planet = Play.Find("Earthlike");
        // Counts only active children with the given name, summed over all faces.
        Func<string, int> count = name => Play.Faces(planet).Sum(f => Enumerable.Range(0, f.transform.childCount).Count(i => f.transform.GetChild(i).name == name && f.transform.GetChild(i).gameObject.activeSelf));
        // Requires more than 1200 grass and more than 300 rocks in total, which averages 200 and
        // 50 per face.
        Play.Until(() => count("Grass(Clone)") > 6 * 200 && count("Rock(Clone)") > 6 * 50);

        Play.Load("Earthlike");
        RenderSettings.Instance.Grass = false;
        RenderSettings.Instance.Features = false;
        planet = Play.Find("Earthlike");
        Play.Generated(planet);
        // Twenty extra frames after generation give any late scatter time to appear.
        Play.Frames(20);
        Assert.Equal(0, count("Grass(Clone)") + count("Rock(Clone)"));
    }

    [Fact]
    public void ScatterRulesPlaceOnlyInsideTheirWindows()
    {
        Host.Reset();
        var requirements = new PopulatorRequirements { minHeight = -1, maxHeight = 1, minMoisture = -1, maxMoisture = 1, minTemperature = 0, maxTemperature = 2, falloff = 0.5f };
        Assert.True(requirements.Check(new FixedSampler { temperature = 1f }, Vector3.up));
        // Moisture of 1.5 lies outside the window of -1 to 1.
        Assert.False(requirements.Check(new FixedSampler { temperature = 1f, moisture = 1.5f }, Vector3.up));
        // The all-zero sampler fails, with its temperature sitting exactly at minTemperature.
        Assert.False(requirements.Check(new FixedSampler(), Vector3.up));

        var rock = new GameObject("Rock");
        var populee = new Populee { chance = 1f, checkHeight = true, minHeight = 0f, maxHeight = 1f, falloff = 0.25f, prefabs = new[] { rock } };
        // With checkMoisture unset, moisture of 9 is ignored. A chance of 1 returns the prefab.
        Assert.Same(rock, populee.Check(new FixedSampler { height = 0.5f, moisture = 9f }, Vector3.up, 0));
        Assert.Null(populee.Check(new FixedSampler { height = 1.5f }, Vector3.up, 0));
        populee.checkMoisture = true;
        populee.maxMoisture = 1f;
        // Once checkMoisture is set, the same sampler is rejected by maxMoisture.
        Assert.Null(populee.Check(new FixedSampler { height = 0.5f, moisture = 9f }, Vector3.up, 0));
    }

    [Fact]
    public void WaterAndMoonShowOnceTheirPlanetIsGenerated()
    {
        Play.Load("Earthlike");
        var planet = Play.Find("Earthlike");
        var sampler = (IPlanetSampler)planet.GetComponent(typeof(IPlanetSampler));
        Play.Frames(1);
        // After one frame, the water is expected to be the planet's last child.
        var water = planet.transform.GetChild(planet.transform.childCount - 1).gameObject;
        Assert.Equal("Water(Clone)", water.name);
        Play.ShowsOnceGenerated(water, planet);
        Assert.Equal(Vector3.one * sampler.Size, water.transform.localScale);

        Play.Load("Solar");
        planet = Play.Find("Solar");
        Play.Frames(1);
        var moon = UnityEngine.Object.FindObjectOfType<Orbit>();
        // There is no moon before the Solar planet generates.
        Assert.Null(moon);
        Play.Until(() => (moon = UnityEngine.Object.FindObjectOfType<Orbit>()) != null);
        Assert.True(planet.GetComponent<PlanetSettings>().baseGenerated);
        Vector3 before = moon.transform.position;
        Play.Frames(30);
        Assert.Same(planet.transform, moon.target);
        // The moon must stay within 1 unit of its orbit distance from the planet and move more
        // than 1 unit in 30 frames.
        Assert.InRange(Vector3.Distance(moon.transform.position, planet.transform.position), moon.distance - 1f, moon.distance + 1f);
        Assert.True(Vector3.Distance(before, moon.transform.position) > 1f);
        Play.Generated(moon.gameObject);
    }
}
