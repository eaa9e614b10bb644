/*
 * Places grass prefab instances on one planet patch. Populate runs only when the patch is exactly
 * at the chosen subdivision depth. It walks a Resolution by Resolution grid over the patch's
 * subRect and maps each point onto the cube face with the same math MeshGenV4 uses for its
 * vertices: bent onto a sphere when distort is set, then lifted by the sampled height. It spawns
 * the prefab wherever the requirements roll passes. Populate is a coroutine and spreads its work
 * over 16 frames.
 */
using UnityEngine;
using System.Collections;
using LibNoise.Unity;
using LibNoise.Unity.Generator;

public class GrassPopulator : MonoBehaviour, IPopulator
{
    /// <summary>
    /// Replaced with the patch's planet at the start of every Populate call that gets past the
    /// enabled check.
    /// </summary>
    public IPlanetSampler planet;

    public Perlin offset;

    public Perlin chance;
    
    public float chanceMin;
    
    public int subDivMin;

    public GameObject prefab;

    [Range(0.0F, 10.0F)]
    public float frequency = 5.0F;
    [Range(1.0F, 10.0F)]
    public float lacunarity = 5.0F;
    [Range(0.0F, 0.9F)]
    public float persistence = 0.5F;
    [Range(5, 15)]
    public int octaves = 12;

    /// <summary>
    /// Candidate points per patch side, so at most Resolution² placement attempts per patch.
    /// </summary>
    public int Resolution = 16;

    public float Scale;

    public PopulatorRequirements requirements;

    /// <summary>
    /// Builds two Perlin fields from the inspector's frequency, lacunarity, persistence and
    /// octaves, each with its own fixed seed, so they come out the same on every run.
    /// </summary>
    public void Start()
    {
        offset = new Perlin(
            frequency,
            lacunarity,
            persistence,
            octaves,
            435,
            QualityMode.Medium
        );

        chance = new Perlin(
            frequency,
            lacunarity,
            persistence,
            octaves,
            546,
            QualityMode.Medium
        );
    }
    /// <summary>
    /// Callers must run this coroutine to the end for the whole grid to be visited, since it yields
    /// partway through. It does nothing when the component is disabled or grass is switched off in
    /// RenderSettings.
    /// </summary>
    public System.Collections.IEnumerator Populate(CubeGen gen)
    {
        if (!enabled || !RenderSettings.Instance.Grass)
        {
            yield break;
        }

        planet = gen.planet;
        // Only patches at exactly subDivMin get grass; shallower and deeper patches get none from
        // this populator.
        if (gen.SubDivs == subDivMin)
        {
            float halfRes = Resolution / 2f;
            Rect subRect = gen.subRect;
            // The grid is visited in 4×4 interleaved passes, where pass (n, m) covers every i ≡ n
            // and j ≡ m mod 4, so each frame scatters points over the whole patch. With Resolution
            // 16, pass (1, 2) visits i in {1, 5, 9, 13} and j in {2, 6, 10, 14}. Resolution / 4 is
            // integer division, so when Resolution is not a multiple of 4 the last Resolution mod
            // 4 rows and columns are never visited.
            int frameSpread = 4;
            for (int n = 0; n < frameSpread; n++)
            {
                for (int m = 0; m < frameSpread; m++)
                {
                    for (int a = 0; a < Resolution / frameSpread; a++)
                    {
                        for (int b = 0; b < Resolution / frameSpread; b++)
                        {
                            int i = a * frameSpread + n;
                            int j = b * frameSpread + m;
                            {
                                float zVec = 0;
                                // Neighbouring patches share an edge here: with Resolution 16 and
                                // subRect (0, 0, 0.5, 0.5), i = 15 gives 7.5, which is exactly
                                // where the patch at x = 0.5 starts.
                                float pXVal = subRect.x * (Resolution - 1) + i * subRect.width;
                                float pYVal = subRect.y * (Resolution - 1) + j * subRect.height;
                                float pZVal = zVec;

                                // Normalises to the face's −1..1 range: with halfRes 8, 0 becomes
                                // −1 and 15 becomes 1. pZVal is always 0, so compZ is always −1
                                // and every point starts on one face plane before the side switch
                                // turns it.
                                float compX = (pXVal - halfRes + .5f) / (halfRes - .5f);
                                float compY = (pYVal - halfRes + .5f) / (halfRes - .5f);
                                float compZ = (pZVal - halfRes + .5f) / (halfRes - .5f);

                                //Distortion
                                float yComp = compY;
                                float xComp = compX;
                                float zComp = compZ;
                                if (gen.distort)
                                {
                                    // Maps the cube-face point onto the unit sphere. Each of the
                                    // three lines reads only the undistorted comp values, so their
                                    // order does not matter.
                                    yComp = compY * Mathf.Sqrt(1 - ((compX * compX) / 2) - ((compZ * compZ) / 2) + ((compX * compX) * (compZ * compZ) / 3));
                                    xComp = compX * Mathf.Sqrt(1 - ((compZ * compZ) / 2) - ((compY * compY) / 2) + ((compZ * compZ) * (compY * compY) / 3));
                                    zComp = compZ * Mathf.Sqrt(1 - ((compY * compY) / 2) - ((compX * compX) / 2) + ((compY * compY) * (compX * compX) / 3));
                                }

                                //All of the distorations are on a unit cube, adjust it to be planet.size
                                yComp *= planet.Size;
                                xComp *= planet.Size;
                                zComp *= planet.Size;

                                Vector3 pos;
                                // Turns and mirrors the shared face plane onto the face named by
                                // gen.side; any other value throws.
                                switch (gen.side)
                                {
                                    case Side.Top:
                                        {
                                            pos = new Vector3(yComp, -zComp, xComp); // Top
                                            break;
                                        }
                                    case Side.Bottom:
                                        {
                                            pos = new Vector3(-yComp, zComp, xComp); // Bottom
                                            break;
                                        }
                                    case Side.Left:
                                        {
                                            pos = new Vector3(xComp, -yComp, zComp); // Left
                                            break;
                                        }
                                    case Side.Right:
                                        {
                                            pos = new Vector3(-xComp, -yComp, -zComp); // Right
                                            break;
                                        }
                                    case Side.Front:
                                        {
                                            pos = new Vector3(zComp, -yComp, -xComp); // Front
                                            break;
                                        }
                                    case Side.Back:
                                        {
                                            pos = new Vector3(-zComp, -yComp, xComp); // Back
                                            break;
                                        }
                                    default:
                                        throw new System.InvalidOperationException("Unknown side!");
                                }
                                // Halving leaves a cube, or a sphere when distorted, of half-size
                                // planet.Size / 2 centred on the origin.
                                pos *= .5f;

                                if (gen.GenHeightOffset)
                                {
                                    // Pushes the point outward along its own direction by
                                    // SurfaceHeight times the height sampled there.
                                    pos += planet.SurfaceHeight * pos.normalized * planet.GetHeight(pos.normalized);
                                }

                                // The requirements check and the orientation both use the
                                // direction from the planet centre, not the lifted position.
                                Vector3 spherePos = pos.normalized;

                                if (requirements.Check(planet, spherePos))
                                {
                                    // Forward is the surface direction turned 90 degrees about X,
                                    // so LookRotation keeps the prefab's up axis along the surface
                                    // normal.
                                    Vector3 offset = Quaternion.Euler(90, 0, 0) * spherePos;
                                    GameObject obj = (GameObject)Instantiate(prefab, pos, Quaternion.LookRotation(offset, spherePos));
                                    // Setting the parent after Instantiate keeps the world
                                    // position, and the instance is destroyed along with the patch
                                    // object.
                                    obj.transform.parent = gen.transform;
                                    // The integer Random.Range excludes its maximum, so the tilt
                                    // is −10..9 degrees and the yaw is 0..359.
                                    obj.transform.Rotate(new Vector3(Random.Range(-10, 10), Random.Range(0, 360), 0), Space.Self);
                                    obj.transform.localScale = new Vector3(Scale, Scale, Scale);
                                }
                            }
                        }
                    }
                    // One yield per pass gives 16 frames per populated patch.
                    yield return null;
                }
            }
        }
    }
}
