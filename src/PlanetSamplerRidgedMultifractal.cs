/*
 * Ridged-multifractal sampler. Height is raw ridged noise, while temperature noise and moisture
 * come from gen2, which Awake rebuilds together with gen.
 */
using System;
using LibNoise.Unity;
using LibNoise.Unity.Generator;
using UnityEngine;

public class PlanetSamplerRidgedMultifractal : PlanetSamplerBase, IPlanetSampler
{
    private LibNoise.Unity.Generator.RidgedMultifractal gen;
    private LibNoise.Unity.Generator.RidgedMultifractal gen2;

    [Range(0.1f, 10f)]
    public float frequency = 4f;
    [Range(1f, 10f)]
    public float lacunarity = 5f;
    [Range(0.1f, 0.5f)]
    public float persistence = 0.5f;
    [Range(5, 15)]
    public int octaves = 10;
    public float sunPower = 1f;
    public float baseTemperature = 0.5f;

    public override void Awake()
    {
        gen = new LibNoise.Unity.Generator.RidgedMultifractal(frequency, lacunarity, octaves, Seed, QualityMode.Medium);
        // gen2 gets the same frequency, lacunarity, octaves and seed as gen, so at the same point
        // it returns the same value. As a result, temperature's noise term follows height, and
        // moisture samples it at four times the scale.
        gen2 = new LibNoise.Unity.Generator.RidgedMultifractal(frequency, lacunarity, octaves, Seed, QualityMode.Medium);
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
        // Above 0.6 the excess height is subtracted, so a height of 0.8 lowers temperature by 0.2.
        if (height > 0.6f)
            altitudeOffset -= (height - 0.6f) / 1f;
        float rand = (float)gen2.GetValue(pos) * 0.2f;
        return baseTemperature + sun * sunPower + altitudeOffset + (rand - 0.1f);
    }

    public override float GetMoisture(Vector3 pos)
    {
        return (float)gen2.GetValue(pos * 4f);
    }
}
