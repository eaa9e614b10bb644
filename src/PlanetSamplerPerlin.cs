/*
 * Perlin-noise sampler. Height is raw Perlin noise, and a second Perlin, at four times the
 * frequency and with seed + 1, drives moisture and the noise part of temperature. Both are rebuilt
 * in Awake from the fields, so a field change needs a new Awake call.
 */
using System;
using LibNoise.Unity;
using LibNoise.Unity.Generator;
using LibNoise.Unity.Operator;
using UnityEngine;

public class PlanetSamplerPerlin : PlanetSamplerBase, IPlanetSampler
{
    private LibNoise.Unity.Generator.Perlin gen;
    private LibNoise.Unity.Generator.Perlin gen2;

    [Range(0f, 6f)]
    public float frequency;
    [Range(1f, 5f)]
    public float lacunarity;
    [Range(0f, 0.7f)]
    public float persistence;
    [Range(5, 15)]
    public int octaves;
    public float sunPower;
    public float baseTemperature;

    public override void Awake()
    {
        gen = new LibNoise.Unity.Generator.Perlin(frequency, lacunarity, persistence, octaves, Seed, QualityMode.High);
        gen2 = new LibNoise.Unity.Generator.Perlin(frequency * 4, lacunarity, persistence, octaves, Seed + 1, QualityMode.High);
    }

    public override float GetHeight(Vector3 pos)
    {
        return (float)gen.GetValue(pos);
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
        float rand = (float)gen2.GetValue(pos) * 0.2f;
        return baseTemperature + sun * sunPower + altitudeOffset + (rand - 0.1f);
    }

    public override float GetMoisture(Vector3 pos)
    {
        // Halving the position samples gen2 at half its own frequency, which is twice the base
        // frequency.
        return (float)gen2.GetValue(pos / 2);
    }
}
