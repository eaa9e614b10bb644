/*
 * Builds scene pieces by hand instead of loading a level, and checks the generation code directly.
 * It covers the RenderSettings singleton and the ThreadPooler it fills, and each mesh generator's
 * vertex, index and tangent layout. It also covers the texture generator's texel colours and the
 * samplers' Randomize. Each test starts with Host.Reset and makes a RenderSettings with a chosen
 * mesh resolution before any generator runs. Objects are created inactive, given their fields and
 * then activated, so the values are in place when they wake.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The pool, the patch and texture builders and the samplers, set up as a scene would.</summary>
public class GeneratorTests
{
    /// <summary>
    /// The camera is filled in while inactive so that RenderSettings sees these values when
    /// activation wakes it. TextureRes 8 gives the 8 by 8 texel buffers checked later.
    /// </summary>
    static RenderSettings Settings(int meshResolution)
    {
        var camera = new GameObject("Main Camera");
        camera.SetActive(false);
        var settings = camera.AddComponent<RenderSettings>();
        settings.MeshResolution = meshResolution;
        settings.TextureRes = 8;
        camera.SetActive(true);
        return settings;
    }

    static T Sampler<T>() where T : PlanetSamplerBase
    {
        var planet = new GameObject("Planet");
        planet.SetActive(false);
        var sampler = planet.AddComponent<T>();
        planet.SetActive(true);
        return sampler;
    }

    /// <summary>
    /// The tile stays inactive so CubeGen never wakes; the tests use it only to carry planet, side
    /// and subRect to the generators.
    /// </summary>
    static CubeGen Tile(IPlanetSampler sampler, Side side, Rect subRect)
    {
        var tile = new GameObject("Tile");
        tile.SetActive(false);
        var gen = tile.AddComponent<CubeGen>();
        gen.planet = sampler;
        gen.side = side;
        gen.subRect = subRect;
        return gen;
    }

    /// <summary>Calls Collect on the generator at its first sample, as a tile destroyed mid-run does, or fails.</summary>
    class CollectingSampler : IPlanetSampler
    {
        public IMeshGenerator generator;
        public bool fail;
        public int Seed { get; set; }
        public float Size { get; set; }
        public float SurfaceHeight { get { return 10f; } }
        public float GetHeight(Vector3 pos)
        {
            if (fail) throw new InvalidOperationException("no height");
            // The test sets the generator to Generating before the run, so this collects it from
            // inside its own sampling loop.
            if (generator.State == GenState.Generating) generator.Collect();
            return 0f;
        }
        public float GetTemperature(Vector3 pos) { return 0f; }
        public float GetMoisture(Vector3 pos) { return 0f; }
    }

    [Fact]
    public void RenderSettingsWakesThePoolAndAnotherRemovesItself()
    {
        Host.Reset();
        // RenderSettings picks up the object named Space_Shooter as its ship, so the ship is made
        // before the settings wake.
        var ship = new GameObject("Space_Shooter");
        var settings = Settings(8);
        Assert.Same(settings, RenderSettings.Instance);
        Assert.Same(ship, settings.ship);
        Assert.Equal(settings.ThreadLimit, ThreadPooler.Instance.meshGenerators.Count);
        Assert.Equal(settings.ThreadLimit, ThreadPooler.Instance.textureGenerators.Count);
        // 64 is TextureRes 8 squared.
        Assert.Equal(64, ThreadPooler.Instance.textureGenerators[0].tempColors.Length);
        // A thread is free only below ThreadLimit: one under the limit is free, and at the limit
        // it is not.
        settings.CurrentThreads = settings.ThreadLimit - 1;
        Assert.True(settings.IsThreadFree());
        settings.CurrentThreads = settings.ThreadLimit;
        Assert.False(settings.IsThreadFree());

        var other = new GameObject("Other");
        other.SetActive(false);
        var second = other.AddComponent<RenderSettings>();
        other.SetActive(true);
        // The duplicate RenderSettings is gone by the end of the frame, and Instance still names
        // the first.
        Host.Frame();
        Assert.True(second == null);
        Assert.Same(settings, RenderSettings.Instance);
    }

    [Fact]
    public void ThePoolHandsEachGeneratorToOneCallerUntilCollected()
    {
        Host.Reset();
        Settings(8);
        var gen = Tile(Sampler<PlanetSamplerRidgedMultifractal>(), Side.Top, new Rect(0, 0, 1, 1));
        // Three requests get three different generators and a fourth gets null, so a generator
        // handed out is not given again until collected.
        var taken = Enumerable.Range(0, 3).Select(i => ThreadPooler.Instance.RequestMeshGen(gen)).ToList();
        Assert.Equal(3, taken.Distinct().Count());
        Assert.Null(ThreadPooler.Instance.RequestMeshGen(gen));
        // The generator must finish before Collect returns it to the pool; the next request then
        // gets that same instance back.
        Play.Until(() => taken[0].State == GenState.Done);
        taken[0].Collect();
        Assert.Same(taken[0], ThreadPooler.Instance.RequestMeshGen(gen));
    }

    [Fact]
    public void MeshGenV4BuildsAPatchWithItsSkirtOnThePlanetSurface()
    {
        Host.Reset();
        Settings(8);
        var sampler = Sampler<PlanetSamplerRidgedMultifractal>();
        var mesh = new MeshGenV4();
        // Resolution 8 gives a 10 by 10 grid: 8 by 8 surface vertices plus a skirt ring around
        // them. That makes 100 vertices and 9 by 9 quads of two triangles, or 486 indices.
        mesh.GenMesh(Tile(sampler, Side.Front, new Rect(0, 0, 1, 1)), sampler);

        Assert.Equal(GenState.Done, mesh.State);
        Assert.Equal(100, mesh.Verts.Length);
        Assert.Equal(9 * 9 * 6, mesh.Tris.Length);
        Assert.All(mesh.Tris, index => Assert.InRange(index, 0, 99));
        float radius = sampler.Size / 2f;
        for (int i = 1; i <= 8; i++)
        {
            for (int j = 1; j <= 8; j++)
            {
                // The index is row times 10 plus column. Rows and columns 1 to 8 are the surface,
                // each within SurfaceHeight of the radius Size / 2.
                int v = i * 10 + j;
                Assert.InRange(mesh.Verts[v].magnitude, radius - sampler.SurfaceHeight, radius + sampler.SurfaceHeight);
                Assert.InRange(mesh.Uvs[v].x, 0f, 1f);
                Assert.InRange(mesh.Normals[v].magnitude, 0.99f, 1.01f);
            }
        }
        // The skirt is the ring next to it, drawn in towards the centre.
        Assert.Equal((mesh.Verts[11] * (mesh.Verts[1].magnitude / mesh.Verts[11].magnitude)), mesh.Verts[1]);
        Assert.True(mesh.Verts[1].magnitude < mesh.Verts[11].magnitude);
        // Every tangent's w is +1 or -1, the handedness sign.
        Assert.All(mesh.Tangents, t => Assert.Equal(1f, Math.Abs(t.w)));
    }

    [Fact]
    public void AGeneratorBuildingTheSameTileAgainGivesTheSameTangents()
    {
        Host.Reset();
        Settings(8);
        var sampler = Sampler<PlanetSamplerRidgedMultifractal>();
        // An off-origin sub-rectangle is built, collected and built again by each generator. The
        // first tangents are copied before the rerun, so equal arrays show the rerun carries
        // nothing over from the first.
        var tile = Tile(sampler, Side.Left, new Rect(0.25f, 0.5f, 0.5f, 0.5f));
        foreach (IMeshGenerator mesh in new IMeshGenerator[] { new MeshGenV3(), new MeshGenV4() })
        {
            mesh.GenMesh(tile, sampler);
            var first = mesh.Tangents.ToArray();
            mesh.Collect();
            mesh.GenMesh(tile, sampler);
            Assert.Equal(first, mesh.Tangents);
        }
    }

    [Fact]
    public void TheEarlierGeneratorsBuildAWholePatchForEverySideAndSubRectangle()
    {
        Host.Reset();
        // These generators make a 9 by 9 grid with no skirt at resolution 9: 81 vertices and 8 by
        // 8 quads, or 384 indices.
        Settings(9);
        var sampler = Sampler<PlanetSamplerRidgedMultifractal>();
        foreach (Func<IMeshGenerator> make in new Func<IMeshGenerator>[] { () => new MeshGenV1(), () => new MeshGenV2(), () => new MeshGenV3() })
        {
            var centres = new Vector3[6];
            foreach (Side side in Enum.GetValues(typeof(Side)))
            {
                IMeshGenerator whole = make(), quarter = make();
                whole.GenMesh(Tile(sampler, side, new Rect(0, 0, 1, 1)), sampler);
                quarter.GenMesh(Tile(sampler, side, new Rect(0.5f, 0.5f, 0.5f, 0.5f)), sampler);
                foreach (IMeshGenerator mesh in new[] { whole, quarter })
                {
                    Assert.Equal(GenState.Done, mesh.State);
                    Assert.Equal(81, mesh.Verts.Length);
                    Assert.Equal(81, mesh.Uvs.Length);
                    Assert.Equal(8 * 8 * 6, mesh.Tris.Length);
                    Assert.All(mesh.Normals, n => Assert.InRange(n.magnitude, 0.99f, 1.01f));
                    // All 81 vertices are distinct, so no two grid points collapse onto one
                    // another.
                    Assert.Equal(81, mesh.Verts.Distinct().Count());
                }
                // The quarter starts at the centre of the whole face.
                Assert.Equal(whole.Verts[4 * 9 + 4], quarter.Verts[0]);
                if (whole is MeshGenV3)
                {
                    Assert.All(whole.Tangents, t => Assert.Equal(1f, Math.Abs(t.w)));
                }
                // Index 40 is row 4, column 4 of 9, the middle of the face; its direction stands
                // for the side.
                centres[(int)side] = whole.Verts[4 * 9 + 4].normalized;
            }
            // Each side faces its own way.
            for (int a = 0; a < 6; a++)
            {
                for (int b = a + 1; b < 6; b++)
                {
                    // Centres of different cube faces are at right angles (dot 0) or opposite (dot
                    // -1), so 0.5 or more means two sides landed on the same face.
                    Assert.True(Vector3.Dot(centres[a], centres[b]) < 0.5f);
                }
            }
        }
    }

    [Fact]
    public void CollectDuringARunOrASamplerErrorMakesEachGeneratorEndIdle()
    {
        Host.Reset();
        Settings(8);
        foreach (IMeshGenerator mesh in new IMeshGenerator[] { new MeshGenV1(), new MeshGenV2(), new MeshGenV3(), new MeshGenV4() })
        {
            var sampler = new CollectingSampler { generator = mesh, Size = 1000f };
            // CollectingSampler collects only while the state is Generating, hence this line.
            // Ending Idle shows the run does not write Done over the collected state.
            mesh.State = GenState.Generating;
            mesh.GenMesh(Tile(sampler, Side.Top, new Rect(0, 0, 1, 1)), sampler);
            Assert.True(GenState.Idle == mesh.State, mesh.GetType().Name + " ended " + mesh.State);
        }
        // A failed run is not shown as Done (MeshGenV2 catches nothing).
        foreach (IMeshGenerator mesh in new IMeshGenerator[] { new MeshGenV1(), new MeshGenV3(), new MeshGenV4() })
        {
            var failing = new CollectingSampler { generator = mesh, Size = 1000f, fail = true };
            // No try surrounds the call, so these generators must catch the sampler's exception
            // themselves.
            mesh.GenMesh(Tile(failing, Side.Top, new Rect(0, 0, 1, 1)), failing);
            Assert.True(GenState.Idle == mesh.State, mesh.GetType().Name + " ended " + mesh.State);
        }
    }

    [Fact]
    public void TextureGeneratorPutsTemperatureHeightAndMoistureInEachTexel()
    {
        Host.Reset();
        Settings(8);
        var sampler = Sampler<PlanetSamplerRidgedMultifractal>();
        var texture = new TextureGenerator();
        texture.GenTexture(Tile(sampler, Side.Top, new Rect(0, 0, 1, 1)), sampler);

        Assert.Equal(GenState.Done, texture.state);
        Assert.Equal(64, texture.tempColors.Length);
        // Texel 0 is the face corner (-1, -1, -1) bent onto the sphere, turned to the top side.
        var corner = new Vector3(-1f, 1f, -1f).normalized;
        Color32 texel = texture.tempColors[0];
        // Green holds height and blue moisture, each mapped from -1..1 to 0..1, so a height of 0
        // gives 0.5. Alpha is compared as 255.
        Assert.Equal((Color32)new Color(0f, (sampler.GetHeight(corner) + 1f) / 2f, (sampler.GetMoisture(corner) + 1f) / 2f), new Color32(0, texel.g, texel.b, 255));
        // Red is temperature / 100 + 0.1, so a temperature of 20 gives 0.3.
        Assert.Equal(((Color32)new Color(sampler.GetTemperature(corner) / 100f + 0.1f, 0, 0)).r, texel.r);
        // More than ten distinct green values show the heights vary across the 64 texels.
        Assert.True(texture.tempColors.Select(c => c.g).Distinct().Count() > 10);
        texture.Collect();
        Assert.Equal(GenState.Idle, texture.state);
    }

    [Fact]
    public void RandomizeKeepsEveryRangedFieldInItsRangeAndRebuildsTheNoise()
    {
        Host.Reset();
        foreach (Type type in new[] { typeof(PlanetSamplerPerlin), typeof(PlanetSamplerBillow), typeof(PlanetSamplerRidgedMultifractal), typeof(PlanetSamplerComplex), typeof(PlanetSamplerComplex2) })
        {
            var planet = new GameObject("Planet");
            planet.SetActive(false);
            var sampler = (PlanetSamplerBase)planet.AddComponent(type);
            // The base class's private ranged fields start out of range, so they must be set too.
            sampler.Seed = -1;
            sampler.Size = 0f;
            sampler.SurfaceHeight = 0f;
            // Randomize must bring each of these out-of-range values back inside its range.
            sampler.Randomize();
            int ranged = 0;
            // Walks the declared fields from the concrete sampler up to, but not including,
            // MonoBehaviour, so private fields of the base classes are checked too.
            for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var range = (RangeAttribute)field.GetCustomAttributes(typeof(RangeAttribute), false).FirstOrDefault();
                    if (range == null) continue;
                    ranged++;
                    float value = Convert.ToSingle(field.GetValue(sampler));
                    Assert.InRange(value, range.min, range.max);
                    // Int fields must stay strictly below max, as with an exclusive upper bound;
                    // floats may reach it.
                    if (field.FieldType == typeof(int)) Assert.True(value < range.max);
                }
            }
            Assert.InRange(sampler.Seed, 0, 499999);
            Assert.InRange(sampler.Size, 20000f, 40000f);
            // At least seven ranged fields must be found, so the loop cannot pass by checking
            // nothing.
            Assert.True(ranged >= 7);
            // Noise is rebuilt from the new values, though the object never woke.
            float height = sampler.GetHeight(new Vector3(0.3f, 0.5f, 0.8f).normalized);
            Assert.InRange(height, -2f, 2f);
        }
    }
}
