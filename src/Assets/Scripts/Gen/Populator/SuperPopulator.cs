/*
 * Scatters prefabs over one cube-face patch of the planet, as a coroutine. Each grid cell is
 * projected from the face square onto the sphere, scaled to the planet and optionally raised by
 * the sampled height. It is then offered to every Populee in list order, and each hit becomes a
 * child of the patch, standing on the surface. The grid is split into frameSpread × frameSpread
 * interleaved passes, with a yield after each pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Gen.Populator
{
    public class SuperPopulator : MonoBehaviour, IPopulator
    {
        public IPlanetSampler planet;
        public int frameSpread = 4;
        public int Resolution = 16;
        public float chanceMin;
        public int subDivMin;

        public List<Populee> populees; 

        public void Start()
        {
        }

        public IEnumerator Populate(CubeGen gen)
        {
            if (!enabled || !RenderSettings.Instance.Features) yield break;
            this.planet = gen.planet;
            // Only patches at exactly subDivMin subdivisions are populated; all others end here.
            if (gen.SubDivs != subDivMin) yield break;
            float halfRes = Resolution / 2f;
            Rect subRect = gen.subRect;
            for (int fx = 0; fx < frameSpread; fx++)
            {
                for (int fy = 0; fy < frameSpread; fy++)
                {
                    // This uses integer division. With Resolution 16 and frameSpread 4, each pass
                    // covers 4 × 4 cells, stepping by 4 from offset (fx, fy), so the 16 passes
                    // visit all 256 cells once.
                    for (int basei = 0; basei < Resolution / frameSpread; basei++)
                    {
                        for (int basej = 0; basej < Resolution / frameSpread; basej++)
                        {
                            int i = basei * frameSpread + fx;
                            int j = basej * frameSpread + fy;

                            float k = 0f;
                            // Maps the cell index into the patch's share of the face. With
                            // Resolution 16, subRect.x 0.5 and width 0.5, i = 0 gives ai 7.5 and x
                            // 0, and i = 15 gives ai 15 and x 1; k = 0 puts z at -1.
                            float ai = subRect.x * (Resolution - 1) + i * subRect.width;
                            float aj = subRect.y * (Resolution - 1) + j * subRect.height;
                            float ak = k;
                            float x = (ai - halfRes + 0.5f) / (halfRes - 0.5f);
                            float y = (aj - halfRes + 0.5f) / (halfRes - 0.5f);
                            float z = (ak - halfRes + 0.5f) / (halfRes - 0.5f);
                            // px takes the axis driven by subRect.y and py the one driven by
                            // subRect.x, the same assignment TextureGenerator makes. The side
                            // switch below matches TextureGenerator too, so both map a face
                            // coordinate to the same direction.
                            float px = y;
                            float py = x;
                            float pz = z;

                            // Spreads face points evenly onto the unit sphere: the corner (1, 1,
                            // 1) becomes about 0.577 on each axis, which has length 1.
                            if (gen.distort)
                            {
                                px = y * Mathf.Sqrt(1 - x * x / 2 - z * z / 2 + x * x * z * z / 3);
                                py = x * Mathf.Sqrt(1 - z * z / 2 - y * y / 2 + z * z * y * y / 3);
                                pz = z * Mathf.Sqrt(1 - y * y / 2 - x * x / 2 + y * y * x * x / 3);
                            }
                            px *= planet.Size;
                            py *= planet.Size;
                            pz *= planet.Size;

                            Vector3 pos;

                            switch (gen.side)
                            {
                                case Side.Top:
                                    pos = new Vector3(px, -pz, py);
                                    break;
                                case Side.Bottom:
                                    pos = new Vector3(-px, pz, py);
                                    break;
                                case Side.Left:
                                    pos = new Vector3(py, -px, pz);
                                    break;
                                case Side.Right:
                                    pos = new Vector3(-py, -px, -pz);
                                    break;
                                case Side.Front:
                                    pos = new Vector3(pz, -px, -py);
                                    break;
                                case Side.Back:
                                    pos = new Vector3(-pz, -px, py);
                                    break;
                                default:
                                    throw new InvalidOperationException("Unknown side!");
                            }

                            pos *= 0.5f;

                            if (gen.GenHeightOffset)
                            {
                                // Moves the point along its own direction by SurfaceHeight times
                                // the sampled height; a negative height moves it inward.
                                pos += planet.SurfaceHeight * pos.normalized * planet.GetHeight(pos.normalized);
                            }

                            Vector3 spherePos = pos.normalized;
                            // id gives each populee its own random seed at the same point.
                            int id = 0;

                            foreach (var pop in populees)
                            {
                                GameObject prefab = pop.Check(planet, spherePos, id);

                                if (prefab != null)
                                {
                                    // Forward is the normal turned 90° about X and up is the
                                    // normal itself, so the object stands upright on the surface.
                                    Vector3 offset = Quaternion.Euler(90f, 0f, 0f) * spherePos;

                                    GameObject obj = (GameObject)Instantiate(prefab, pos, Quaternion.LookRotation(offset, spherePos));

                                    obj.transform.parent = gen.transform;
                                    // Integer Random.Range excludes the maximum, so the tilt is -5
                                    // to 4 degrees and the yaw is 0 to 359.
                                    obj.transform.Rotate(new Vector3(UnityEngine.Random.Range(-5, 5), UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(-5, 5)), Space.Self);
                                    obj.transform.localScale = new Vector3(pop.scale, pop.scale, pop.scale);
                                }
                                id++;
                            }
                        }
                    }
                    yield return null;
                }
            }
        }
    }
}
