/*
 * Loads the Generator and Random scenes through the Play, GUI and Input helpers and checks the
 * planets they build. The window picks a sampler and features, takes typed field values, and
 * activates the planet on Generate. The random level replaces its planet on a timer and on a key,
 * keeping the old one until the new one's base is generated.
 */
using System.Linq;
using LibNoise.Unity;
using LibNoise.Unity.Generator;
using UnityEngine;
using Xunit;

/// <summary>The Generator and Random levels: planets made from the program's input and on a timer.</summary>
public class ConfigurableTests
{
    [Fact]
    public void TheNewPlanetWindowBuildsThePickedSamplerWithItsFieldsAndFeatures()
    {
        Play.Load("Generator");
        var ui = Object.FindObjectOfType<PlanetGenUI>();
        Play.Click("Click me!");
        Play.Frames(1);
        Assert.Contains("[PlanetSamplerPerlin]", GUI.Drawn);
        // Picking a sampler spawns the planet at once, but it stays inactive until Generate is
        // clicked.
        Play.Click("PlanetSamplerRidgedMultifractal");
        var planet = ui.spawned;
        Assert.False(planet.activeSelf);
        // A blank sunPower entry is queued, and the sampler still reports 1 afterwards, so a blank
        // field does not become zero.
        GUI.QueueEntry("sunPower", "");
        Play.Frames(1);
        Assert.Contains("[Generate]", GUI.Drawn);
        GUI.QueueEntry("frequency", "6");
        Play.Click("Add PlanetFeatureMoon");
        // Remove drops the moon just added, so the generated planet carries water but no moon
        // component.
        Play.Click("Remove");
        Play.Click("Add PlanetFeatureWater");
        Assert.Contains("[x] PlanetFeatureWater", GUI.Drawn);
        Play.Click("Generate");

        Assert.True(planet.activeSelf);
        Assert.Null(planet.GetComponent<PlanetFeatureMoon>());
        var sampler = planet.GetComponent<PlanetSamplerRidgedMultifractal>();
        Assert.Equal(6f, sampler.frequency);
        Assert.Equal(1f, sampler.sunPower);
        var direction = new Vector3(0.2f, 0.9f, -0.4f).normalized;
        // The expected value is raw LibNoise ridged noise built from the sampler's own frequency,
        // lacunarity, octaves and seed at medium quality, so GetHeight must match it exactly.
        var expected = new RidgedMultifractal(6f, sampler.lacunarity, sampler.octaves, sampler.Seed, QualityMode.Medium);
        Assert.Equal((float)expected.GetValue(direction), sampler.GetHeight(direction));
        var water = planet.transform.GetChild(planet.transform.childCount - 1).gameObject;
        Assert.Equal("Water(Clone)", water.name);
        Play.ShowsOnceGenerated(water, planet);
        Assert.Contains("[Click me!]", GUI.Drawn);
        Play.Click("Click me!");
        Play.Frames(1);
        Assert.Contains("[PlanetSamplerRidgedMultifractal]", GUI.Drawn);
    }

    [Fact]
    public void TheRandomPlanetIsReplacedOnTheTimerAndOnKeyNine()
    {
        Play.Load("Random");
        var random = Object.FindObjectOfType<RandomPlanet>();
        random.refreshSpeed = 1f;
        Play.Frames(1);
        var first = random.generatedPlanet;
        float frequency = first.GetComponent<PlanetSamplerComplex>().frequency;
        Play.Generated(first);
        Play.Until(() => random.generatedPlanet != first);
        var second = random.generatedPlanet;
        Assert.True(first != null);
        Play.Until(() =>
        {
            // The old planet may only disappear once the new one reports its base generated.
            Assert.True(first != null || second.GetComponent<PlanetSettings>().baseGenerated);
            return first == null;
        });
        Assert.NotEqual(frequency, second.GetComponent<PlanetSamplerComplex>().frequency);
        var material = second.GetComponent<PlanetSettings>().material;
        var names = Enumerable.Range(0, 8).Select(i => material.GetTexture("_Splat" + i).name);
        Assert.Equal(new[] { "Snow", "Sand", "Grass", "Dirt", "Stone", "Lava", "Dirt", "Dirt" }, names);

        Input.QueueKey(KeyCode.Alpha9, 1);
        Play.Frames(1);
        Assert.True(second == null);
        Assert.True(random.generatedPlanet != null);
        Assert.True(random.coolDown > 0.5f);
    }
}
