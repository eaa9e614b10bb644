/*
 * Decides whether a populator may place an object at a surface direction. It scores the sampled
 * height, moisture and temperature against inspector ranges, then rolls a random number against
 * the product of the scores.
 */
using UnityEngine;

[System.Serializable]
public class PopulatorRequirements
{
    public float minHeight;
    public float maxHeight;

    public float minMoisture;
    public float maxMoisture;

    public float minTemperature;
    public float maxTemperature;

    public float falloff;

    private float rangeFix(float min, float max, float val)
    {
        return Mathf.Clamp01((val - min) / (max - min));
    }
    /// <summary>
    /// Returns 0 outside [start, end], a linear rise over the first offset units, a linear fall
    /// over the last offset units, and 1 in between. With start 0, end 1 and offset 0.2, a value of
    /// 0.1 gives 0.5.
    /// </summary>
    private float taper(float val, float start, float end, float offset)
    {
        if (val < start)
        {
            return 0;
        }
        if (val > end)
        {
            return 0;
        }
        if (val < start + offset)
        {
            return rangeFix(start, start + offset, val);
        }
        if (val > end - offset)
        {
            return (1 - rangeFix(end - offset, end, val));
        }
        return 1;
    }
    
    public bool Check(IPlanetSampler sampler, Vector3 pos)
    {

        float height = sampler.GetHeight(pos);
        float moisture = sampler.GetMoisture(pos);
        float temperature = sampler.GetTemperature(pos);

        float chance = 1;

        chance *= taper(height, minHeight, maxHeight, falloff);
        chance *= taper(moisture, minMoisture, maxMoisture, falloff);
        chance *= taper(temperature, minTemperature, maxTemperature, falloff);
        
        // Exactly 0 or 1 skips the random roll, so a point well inside every range always passes.
        if (chance == 0)
        {
            return false;
        }
        if (chance == 1)
        {
            return true;
        }

        if (Random.Range(0f, 1f) < chance)
        {
            return true;
        }
        return false;


    }
}
