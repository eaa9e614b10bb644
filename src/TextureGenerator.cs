/*
 * Fills a texture-sized colour buffer for one cube-face patch, on a thread-pool thread. Each texel
 * is mapped onto the unit sphere as in the populator, then sampled for temperature, height and
 * moisture, which are packed into red, green and blue. A state field, guarded by a lock in Collect
 * and at the end of a run, lets the main thread abort a run and return the generator to Idle so
 * ThreadPooler can hand it out again.
 */
using UnityEngine;
using System;

public class TextureGenerator
{
    public IPlanetSampler planet;
    public GenState state;
    public Color32[] tempColors;
    public TextureGenerator()
    {
        int res = RenderSettings.Instance.TextureRes;
        // Holds one Color32 per texel in row-major order and is reused across runs; its size is
        // fixed from TextureRes at construction.
        tempColors = new Color32[res * res];
    }

    public void Collect()
    {
        // Locked with the end of GenTexture, so an abort can't land after Done and leave it Aborted.
        lock (this)
        {
            // A Collect during a run only flags the abort; the worker notices it after the current
            // row and then sets Idle itself.
            if (state == GenState.Generating)
            {
                state = GenState.Aborted;
            }
            else
            {
                state = GenState.Idle;
            }
        }
    }

    public void GenTexture(CubeGen gen, IPlanetSampler planet)
    {
        try
        {
            state = GenState.Generating;
            int res = RenderSettings.Instance.TextureRes;
            // res / 2 is integer division. With res 256, texel 0 maps to (0 - 128 + 0.5) / 127.5 =
            // -1 and texel 255 maps to 1.
            float halfRes = res / 2;
            for (int i = 0; i < res; i++)
            {
                for (int j = 0; j < res; j++)
                {

                    float k = 0f;
                    float ai = gen.subRect.y * (res - 1) + i * gen.subRect.height;
                    float aj = gen.subRect.x * (res - 1) + j * gen.subRect.width;
                    float ak = k;
                    float x = (ai - halfRes + 0.5f) / (halfRes - 0.5f);
                    float y = (aj - halfRes + 0.5f) / (halfRes - 0.5f);
                    float z = (ak - halfRes + 0.5f) / (halfRes - 0.5f);
                    float px = x;
                    float py = y;
                    float pz = z;

                    if (gen.distort)
                    {
                        px = x * Mathf.Sqrt(1 - y * y / 2 - z * z / 2 + y * y * z * z / 3);
                        py = y * Mathf.Sqrt(1 - z * z / 2 - x * x / 2 + z * z * x * x / 3);
                        pz = z * Mathf.Sqrt(1 - x * x / 2 - y * y / 2 + x * x * y * y / 3);
                    }
                    Vector3 pos = Vector3.zero;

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
                    }
                    pos = pos.normalized;
                    float height = planet.GetHeight(pos);
                    float moisture = planet.GetMoisture(pos);
                    float temperature = planet.GetTemperature(pos);
                    // Red is temperature / 100 + 0.1, and green and blue map -1..1 to 0..1, so a
                    // height of 0 gives 0.5. Storing the value into Color32 clamps each channel to
                    // 0..1 before scaling it to 255.
                    Color col = new Color(TemperatureToColorV(temperature),HeightToColorV(height), MoistureToColorV(moisture));
                    tempColors[i * res + j] = col;
                }
                // The abort flag is checked once per row, so a cancelled run stops within one row.
                if (state == GenState.Aborted)
                {
                    break;
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("There was an error in texgen");
            Debug.LogException(e);
            state = GenState.Aborted;
        }
        lock (this)
        {
            // An aborted or failed run goes straight to Idle and leaves a partly written buffer. A
            // finished run stays Done until Collect sets it to Idle.
            if (state == GenState.Aborted)
            {
                state = GenState.Idle;
            }
            else
            {
                state = GenState.Done;
            }
        }
    }

    public float HeightToColorV(float height)
    {
        return (height + 1f) / 2f;
    }

    public float MoistureToColorV(float moisture)
    {
        return (moisture + 1f) / 2f;
    }

    public float TemperatureToColorV(float temp)
    {
        temp /= 100f;
        temp += 0.1f;
        return temp;
    }
}
