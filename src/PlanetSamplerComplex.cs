/*
 * Sampler that mixes several generators into height: two Perlin modules, each with its own
 * frequency and lacunarity, and a ridged multifractal, all on the same seed and rebuilt in Awake.
 * Temperature and moisture reuse the first Perlin at larger scales of the position.
 */
using System;
using LibNoise.Unity;
using LibNoise.Unity.Generator;
using LibNoise.Unity.Operator;
using UnityEngine;

public class PlanetSamplerComplex : PlanetSamplerBase, IPlanetSampler
{
    private LibNoise.Unity.Generator.Perlin perlin;
    private LibNoise.Unity.Generator.Perlin perlin2;
    private LibNoise.Unity.Generator.RidgedMultifractal fractal;
    private LibNoise.Unity.Generator.Voronoi voronoi;

    [Range(0.1f, 7f)]
    public float frequency = 3.8f;
    [Range(0.1f, 7f)]
    public float frequency2 = 1.2f;
    [Range(1f, 5f)]
    public float lacunarity = 1.9f;
    [Range(1f, 5f)]
    public float lacunarity2 = 1.9f;
    [Range(0.1f, 0.7f)]
    public float persistence = 0.35f;
    [Range(5, 15)]
    public int octaves = 12;
    public float sunPower = 1f;
    public float baseTemperature = 0.2f;

    public override void Awake()
    {
        perlin = new LibNoise.Unity.Generator.Perlin(frequency, lacunarity, persistence, octaves, Seed, QualityMode.High);
        perlin2 = new LibNoise.Unity.Generator.Perlin(frequency2, lacunarity2, persistence, octaves, Seed, QualityMode.High);
        fractal = new LibNoise.Unity.Generator.RidgedMultifractal(frequency, lacunarity, octaves, Seed, QualityMode.High);
        voronoi = new LibNoise.Unity.Generator.Voronoi(frequency, lacunarity, Seed, false);
    }

    public override float GetHeight(Vector3 pos)
    {
        // Weights are 0.8 of perlin and 0.14 (0.2 × 0.7) of fractal. A further 0.3 of perlin2 is
        // multiplied by fractal at three times the scale, so the last term is large only where
        // both are large.
        return (float)(perlin.GetValue(pos) * 0.8 + fractal.GetValue(pos) * 0.2 * 0.7f + perlin2.GetValue(pos) * fractal.GetValue(pos * 3f)  * 0.3f);
    }

    public override float GetTemperature(Vector3 pos)
    {
        pos = pos.normalized;
        float dist = Mathf.Abs(pos.y);
        float sun = (1f - dist);
        float altitudeOffset = 0f;
        float height = GetHeight(pos);
        if (height > 0.6f)
            altitudeOffset -= (height - 0.6f) / 1f;
        float rand = (float)perlin.GetValue(pos * 2f) * 0.2f;
        // With baseTemperature 0.2 and sunPower 1, a point on the equator with height 0.5 and a
        // zero noise value returns 0.2 + 1 + 0 - 0.1 = 1.1.
        return baseTemperature + sun * sunPower + altitudeOffset + (rand - 0.1f);
    }

    public override float GetMoisture(Vector3 pos)
    {
        return (float)perlin.GetValue(pos * 4f);
    }
}
