/*
 * Decides whether an object appears at one surface point and which prefab it uses. A base chance
 * is multiplied by a trapezoid weight for each enabled height, moisture or temperature check, each
 * read from the planet sampler. The result is then compared with a draw seeded from the planet
 * seed, the position and the id.
 */
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Gen.Populator
{


    [System.Serializable]
    public class Populee
    {
        public float chance = 0.9f;
        public bool checkHeight;
        public float minHeight;
        public float maxHeight;
        public bool checkMoisture;
        public float minMoisture;
        public float maxMoisture;
        public bool checkTemperature;
        public float minTemperature;
        public float maxTemperature;
        public float falloff;
        public GameObject[] prefabs;
        public float scale;

        float rangeFix(float min, float max, float val)
        {
            return Mathf.Clamp((val - min) / (max - min), 0f, 1f);
        }

        /// <summary>
        /// Trapezoid weight: 0 outside start..end, a linear ramp over offset at each end, and 1 in
        /// between. With start 0, end 1 and offset 0.2, val 0.1 gives 0.5 and val 0.95 gives 0.25.
        /// </summary>
        float taper(float val, float start, float end, float offset)
        {
            if (val < start) return 0f;
            else if (val > end) return 0f;
            else if (val < start + offset)
                return rangeFix(start, start + offset, val);
            else if (val > end - offset)
                return 1f - rangeFix(end - offset, end, val);
            else return 1f;
        }

        public GameObject Check(IPlanetSampler sampler, Vector3 pos, int id)
        {
            System.Random rand = new System.Random(sampler.Seed + pos.GetHashCode() + id);
            float realChance = chance;

            if (checkHeight)
            {
                float height = sampler.GetHeight(pos);
                realChance *= taper(height, minHeight, maxHeight, falloff);
                // A zero weight ends the check early, without sampling the remaining values.
                if (realChance == 0f) return null;
            }

            if (checkMoisture)
            {
                float moisture = sampler.GetMoisture(pos);
                realChance *= taper(moisture, minMoisture, maxMoisture, falloff);
                if (realChance == 0f) return null;
            }

            if (checkTemperature)
            {
                float temp = sampler.GetTemperature(pos);
                realChance *= taper(temp, minTemperature, maxTemperature, falloff);
                if (realChance == 0f) return null;
            }

            // NextDouble is always below 1, so a final chance of 1 always passes.
            if (rand.NextDouble() > realChance) return null;

            // The index comes from Unity's shared random, not from rand.
            return prefabs[Random.Range(0, prefabs.Count())];
        }
    }
}
