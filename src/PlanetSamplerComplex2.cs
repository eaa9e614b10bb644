/*
 * Sampler whose height comes from a LibNoise select graph built in Awake. The graph chooses
 * between a scaled billow and the sum of that scaled billow with a scaled ridged multifractal,
 * using a low-frequency Perlin controller with a soft edge. Temperature and moisture read the raw
 * billow at other scales. Awake must run again after any field change, as the base Randomize does,
 * because the modules take the field values when they are constructed.
 */
using System;
using LibNoise.Unity;
using LibNoise.Unity.Generator;
using LibNoise.Unity.Operator;
using UnityEngine;

public class PlanetSamplerComplex2 : PlanetSamplerBase, IPlanetSampler
{
    private LibNoise.Unity.Generator.Perlin perlin;
    private LibNoise.Unity.Generator.RidgedMultifractal fractal;
    private LibNoise.Unity.Generator.Voronoi voronoi;
    private LibNoise.Unity.Generator.Billow billow;


    private LibNoise.Unity.Operator.ScaleBias scaleBiasBillow;
    private LibNoise.Unity.Operator.ScaleBias scaleBiasRidged;
    private LibNoise.Unity.Operator.Select select;


    [Range(0.1f, 6f)]
    public float frequency = 2f;
    [Range(0.1f, 6f)]
    public float frequency2 = 1f;
    public float selectorBoundsMin = 0f;
    [Range(1f, 5f)]
    public float lacunarity = 1.9f;
    [Range(1f, 5f)]
    public float lacunarity2 = 2f;
    [Range(0.1f, 0.7f)]
    public float persistence = 0.35f;
    [Range(5, 15)]
    public int octaves = 6;
    public float sunPower = 1f;
    public float baseTemperature = 0.2f;

    [Range(0.1f, 1f)]
    public float scaleBiasScale = 0.5f;

    [Range(-1f, 1f)]
    public float scaleBiasBias = -0.5f;

    public float scaleBiasRScale = 0.5f;

    public float scaleBiasRBias = 0.5f;

    public float selectorBoundsMax = 1000f;

    public float selectorBoundsEdgeFalloff = 0.125f;

    [Range(0.1f, 0.9f)]
    public float controllerFreq = 0.5f;
    public float controllerPersist = 0.25f;
    [Range(1.1f, 3f)]
    public float controllerLac = 2f;

    public override void Awake()
    {
        // This perlin serves as the controller and is built from the controller fields, not from
        // frequency and persistence.
        perlin = new LibNoise.Unity.Generator.Perlin(controllerFreq, controllerLac, controllerPersist, octaves, Seed, QualityMode.High);
        fractal = new LibNoise.Unity.Generator.RidgedMultifractal(frequency2, lacunarity2, octaves, Seed, QualityMode.High);
        voronoi = new LibNoise.Unity.Generator.Voronoi(frequency, lacunarity, Seed, false);
        billow = new LibNoise.Unity.Generator.Billow(frequency, lacunarity, persistence, octaves, Seed, QualityMode.High);

        // ScaleBias gives value × scale + bias. With the defaults, a billow value of 0.4 becomes
        // -0.3 and a ridged value of 0.4 becomes 0.7, so their sum is 0.4.
        scaleBiasBillow = new LibNoise.Unity.Operator.ScaleBias(scaleBiasScale, scaleBiasBias, billow);
        scaleBiasRidged = new LibNoise.Unity.Operator.ScaleBias(scaleBiasRScale, scaleBiasRBias, fractal);

        var add = new LibNoise.Unity.Operator.Add(scaleBiasBillow, scaleBiasRidged);

        // With the default bounds of 0 and 1000, the choice switches where the controller crosses
        // zero, blended over 0.125.
        select = new Select(selectorBoundsMin, selectorBoundsMax, selectorBoundsEdgeFalloff, scaleBiasBillow, add);

        var blend = new LibNoise.Unity.Operator.Blend(billow, fractal, perlin);
        // The constructor used here takes no controller, so it is attached afterwards.
        select.Controller = perlin;
    }

    public override float GetHeight(Vector3 pos)
    {
        return (float)select.GetValue(pos);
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
        float rand = (float)billow.GetValue(pos * 2f) * 0.2f;
        return baseTemperature + sun * sunPower + altitudeOffset + (rand - 0.1f);
    }

    public override float GetMoisture(Vector3 pos)
    {
        return (float)billow.GetValue(pos / 2f);
    }
}
