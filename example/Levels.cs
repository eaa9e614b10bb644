// The host's part: builds each level and prefab as its scene would hold them, in place of the
// scene files Unity would load. Objects are built inactive, their fields set, then activated.
using System;
using System.Collections.Generic;
using Assets.Scripts.Gen.Populator;
using UnityEngine;

public static class Levels
{
    /// <summary>
    /// Made on the first call to Templates and never activated, so every template parented under it
    /// has an inactive hierarchy and Host.Frame gives it no Start or Update.
    /// </summary>
    static GameObject templates;

    /// <summary>Registers "Menu", the five levels MainMenu loads, and the resources the features load.</summary>
    public static void Register()
    {
        // Made with no parent, so it stays inactive; Water and Moon under it never run and serve
        // only as objects for Resources.Load to return.
        var resources = Make("Resources", null);
        // This keeps the holder and its two children when a level load destroys the other roots.
        UnityEngine.Object.DontDestroyOnLoad(resources);
        var water = Make("Water", resources.transform);
        water.AddComponent<MeshFilter>();
        water.AddComponent<MeshRenderer>();
        // Resources.Load("Features/Water") returns this object, since the path is the key in the
        // registry.
        Resources.Register("Features/Water", water);
        // The Perlin sampler gets Seed 1234 and the named field values from SetUp.
        var moon = Planet("Moon", typeof(PlanetSamplerPerlin), resources.transform);
        moon.AddComponent<Orbit>();
        Resources.Register("Features/Moon", moon);

        // Each builder runs only when Application.Build picks its name at the end of a frame.
        // Level then adds the camera, sun and ship around whatever planet the builder returns.
        Application.RegisterLevel("Menu", () => Level(Menu()));
        // The ridged sampler is neither Perlin nor Billow, so SetUp gives it only the seed.
        Application.RegisterLevel("Prickly", () => Level(Planet("Prickly", typeof(PlanetSamplerRidgedMultifractal), null)));
        Application.RegisterLevel("Earthlike", () => Level(Earthlike()));
        // Generator and Random return null, so their levels get the shared world with no planet at
        // its centre.
        Application.RegisterLevel("Generator", () => Level(Generator()));
        Application.RegisterLevel("Random", () => Level(Random()));
        Application.RegisterLevel("Solar", () => Level(Solar()));
    }

    /// <summary>A root is built inactive, to be activated once set up; a child stays active.</summary>
    static GameObject Make(string name, Transform parent)
    {
        var go = new GameObject(name);
        // A child's own flag is active, so it follows its root. It runs once the root is
        // activated, or never under a root kept inactive, such as Templates or Resources.
        go.SetActive(parent != null);
        // The parent is set before localPosition, so the zero position is relative to the parent
        // rather than to the world.
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    /// <summary>A holder that keeps the level's templates (prefabs) from ever running.</summary>
    static Transform Templates()
    {
        if (templates == null) templates = Make("Templates", null);
        return templates.transform;
    }

    /// <summary>A planet: a root with PlanetSettings and a sampler, and a child for each side.</summary>
    static GameObject Planet(string name, Type sampler, Transform parent)
    {
        var planet = Make(name, parent);
        // Each planet gets a new material named after it, so two planets never share one.
        planet.AddComponent<PlanetSettings>().material = new Material(name);
        // A null sampler, as for the Generator template, leaves the planet with no sampler
        // component. A type that doesn't implement IPlanetSampler makes the cast throw
        // InvalidCastException.
        if (sampler != null) SetUp((IPlanetSampler)planet.AddComponent(sampler));
        // This makes six faces, one child per Side value, in the enum's order from Top to Back.
        foreach (Side side in Enum.GetValues(typeof(Side)))
        {
            var face = new GameObject(side.ToString());
            face.transform.parent = planet.transform;
            face.AddComponent<MeshFilter>();
            // The face renderer starts off.
            face.AddComponent<MeshRenderer>().enabled = false;
            var gen = face.AddComponent<CubeGen>();
            gen.side = side;
            // Every face starts as one patch covering its whole side, from (0,0) to (1,1), at
            // SubDivs 1.
            gen.subRect = new Rect(0, 0, 1, 1);
            gen.SubDivs = 1;
            face.AddComponent<DynamicSubdiv>();
            face.AddComponent<CubeGenDebug>();
        }
        return planet;
    }

    /// <summary>The values a scene gives the samplers that have no defaults (Perlin and Billow).</summary>
    static void SetUp(IPlanetSampler sampler)
    {
        // Every sampler gets the seed, including the ones that return on the next line.
        sampler.Seed = 1234;
        if (!(sampler is PlanetSamplerPerlin || sampler is PlanetSamplerBillow)) return;
        // These are name/value pairs: even indexes hold field names and odd indexes hold the
        // values.
        var values = new object[] { "frequency", 1.5f, "lacunarity", 2f, "persistence", 0.5f, "octaves", 6, "sunPower", 1f, "baseTemperature", 0.2f };
        // Stepping by two, i = 0 sets frequency to 1.5f and i = 10 sets baseTemperature to 0.2f.
        // GetField finds only public fields, and a name it doesn't find gives null, which would
        // make SetValue throw.
        for (int i = 0; i < values.Length; i += 2) sampler.GetType().GetField((string)values[i]).SetValue(sampler, values[i + 1]);
    }

    static GameObject Menu()
    {
        var menu = Make("Menu", null);
        var main = menu.AddComponent<MainMenu>();
        main.fadeIn = true;
        // A 1×1 texture stands in for the fade image.
        main.fade = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        menu.AddComponent<SettingsGUI>();
        menu.AddComponent<FpsDisplayController>();
        menu.AddComponent<FPSGraphC>();
        var planet = Planet("Planet", typeof(PlanetSamplerPerlin), null);
        planet.AddComponent<Rotate>().speed = 5f;
        // The menu is activated here, because Level activates only the planet it is given and its
        // own roots.
        menu.SetActive(true);
        // The menu's planet goes back to Level, which activates it last.
        return planet;
    }

    static GameObject Earthlike()
    {
        var planet = Planet("Earthlike", typeof(PlanetSamplerComplex2), null);
        planet.AddComponent<PlanetFeatureWater>()._EDITOR_CreateOnStart = true;
        var grass = planet.AddComponent<GrassPopulator>();
        // Both prefabs sit under Templates, so the grass and rock templates never run themselves.
        grass.prefab = Make("Grass", Templates());
        grass.subDivMin = 1;
        grass.Scale = 1f;
        // Each range is symmetric around zero, for example height from -2 to 2, with a falloff of
        // 0.5.
        grass.requirements = new PopulatorRequirements
        {
            minHeight = -2f, maxHeight = 2f, minMoisture = -2f, maxMoisture = 2f,
            minTemperature = -5f, maxTemperature = 5f, falloff = 0.5f
        };
        var features = planet.AddComponent<SuperPopulator>();
        features.subDivMin = 1;
        // There is one populee with a 0.5 chance and a single rock prefab at scale 1.
        features.populees = new List<Populee> { new Populee { chance = 0.5f, prefabs = new[] { Make("Rock", Templates()) }, scale = 1f } };
        return planet;
    }

    static GameObject Generator()
    {
        var ui = Make("PlanetGenUI", null);
        // The planet template has no sampler and sits under Templates, so it stays inactive.
        ui.AddComponent<PlanetGenUI>().PlanetPrefab = Planet("Planet", null, Templates());
        ui.SetActive(true);
        return null;
    }

    static GameObject Random()
    {
        var random = Make("RandomPlanet", null);
        var providers = random.AddComponent<TextureProviderManager>();
        providers.baseMaterial = new Material("Splat");
        providers.textureProviders = new List<TextProv>();
        // Each of the six TextureType values gets one provider holding a single 1×1 texture named
        // after the type, for example "Snow".
        foreach (TextureType type in Enum.GetValues(typeof(TextureType)))
        {
            var texture = new Texture2D(1, 1, TextureFormat.ARGB32, false) { name = type.ToString() };
            providers.textureProviders.Add(new TextProv { type = type, textures = new List<Texture2D> { texture } });
        }
        // The planet prefab for RandomPlanet is kept inactive under Templates. Its Complex sampler
        // gets only the seed from SetUp.
        random.AddComponent<RandomPlanet>().planetPrefab = Planet("Planet", typeof(PlanetSamplerComplex), Templates());
        random.SetActive(true);
        return null;
    }

    static GameObject Solar()
    {
        // Billow is one of the two samplers that SetUp gives field values to.
        var planet = Planet("Solar", typeof(PlanetSamplerBillow), null);
        planet.AddComponent<Rotate>().speed = 5f;
        planet.AddComponent<PlanetFeatureMoon>()._EDITOR_CreateOnStart = true;
        return planet;
    }

    /// <summary>The world every level has, around the level's planet (if it starts with one).</summary>
    static void Level(GameObject planet)
    {
        var camera = Make("Main Camera", null);
        // Camera.main matches on this tag, but only once this object is active and its Camera is
        // enabled.
        camera.tag = "MainCamera";
        var far = Make("Far Camera", null);
        var sun = Make("Sun", null);
        var ship = Make("Space_Shooter", null);
        // The ship starts 50000 units down the negative z axis from the origin.
        ship.transform.position = new Vector3(0f, 0f, -50000f);
        var particles = Make("Particles", ship.transform);
        particles.AddComponent<ParticleRenderer>();
        particles.AddComponent<ParticleAnimator>();
        particles.AddComponent<ParticleEmitter>();
        // The particles stay inactive even after the ship is activated, since their own flag is
        // off.
        particles.SetActive(false);

        var cam = camera.AddComponent<Camera>();
        var settings = camera.AddComponent<RenderSettings>();
        settings.TextureRes = 32;
        settings.MeshResolution = 16;
        settings.MaxSubDiv = 3;
        settings.debugMat = new Material("Debug");
        settings.vfx = new List<GameObject>();
        // The sun's Light becomes the render settings' sun. Sun itself has no other component.
        settings.sun = sun.AddComponent<Light>();
        camera.AddComponent<CamController>();
        camera.AddComponent<CameraFly>().enabled = false;
        camera.AddComponent<MouseOrbit>().enabled = false;
        camera.AddComponent<SmoothCamFollow>().target = ship.transform;
        var cams = camera.AddComponent<DoubleCamController>();
        cams.cam1 = cam;
        cams.cam2 = far.AddComponent<Camera>();
        // Each mask is one bit: 1 is layer 0 and 2 is layer 1 for the near camera, and 4 is layer
        // 2 and 8 is layer 3 for the far one.
        cams.Cam1normalLayers = 1;
        cams.Cam1closeLayers = 2;
        cams.Cam2normalLayers = 4;
        cams.Cam2closeLayers = 8;
        camera.AddComponent<EdgeDetectEffect>();
        camera.AddComponent<Bloom>().enabled = false;
        camera.AddComponent<AntialiasingAsPostEffect>().enabled = false;

        var fixer = ship.AddComponent<RenderSettingsFixer>();
        fixer.cam = cam;
        // For Generator and Random the planet is null, so fixer.planet keeps its default.
        if (planet != null) fixer.planet = planet.GetComponent<PlanetSettings>();
        var control = ship.AddComponent<ShipControl>();
        control.fix = fixer;
        control.turnSpeed = 1f;

        // The ship wakes first, so that RenderSettings finds it, as it would in a loaded scene.
        foreach (GameObject go in new[] { ship, far, sun, camera, planet })
        {
            // Generator and Random pass null, so only the four shared roots are activated.
            if (go != null) go.SetActive(true);
        }
    }
}
