using UnityEngine;

/// <summary>
/// A planet's shape and climate: height, temperature and moisture at a point on the unit sphere.
/// </summary>
public interface IPlanetSampler
{
    int Seed { get; set; }
    float Size { get; set; }
    float SurfaceHeight { get; }
    float GetHeight(Vector3 pos);
    float GetTemperature(Vector3 pos);
    float GetMoisture(Vector3 pos);
}
