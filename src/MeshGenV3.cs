using UnityEngine;
using System.Linq;

//Has Proper Normals
public class MeshGenV3 : IMeshGenerator
{
    public GenState state;
    public Color32[] tempColors;
    public int[] tris;

    public Vector3[] verts;

    /// <summary>
    /// Tangent and bitangent sums per vertex, cleared at the start of each GenTangents.
    /// </summary>
    public Vector3[] tempTan;
    public Vector3[] tempTan2;
    public Vector3[] vertStripH;
    public Vector3[] vertStripV;

    public Vector3[] normals;
    
    public Vector2[] uvs;
    
    public Vector4[] tangents;

    public MeshGenV3()
    {
        int MeshResolution = RenderSettings.Instance.MeshResolution;
        verts = new Vector3[MeshResolution * MeshResolution];
        vertStripH = new Vector3[MeshResolution + 1];
        vertStripV = new Vector3[MeshResolution + 1];
        normals = new Vector3[MeshResolution * MeshResolution];
        uvs = new Vector2[MeshResolution * MeshResolution];
        tangents = new Vector4[MeshResolution * MeshResolution];
        tempTan = new Vector3[MeshResolution * MeshResolution];
        tempTan2 = new Vector3[MeshResolution * MeshResolution];
    }

    public GenState State
    {
        get { return state; }
        set { state = value; }
    }

    public int[] Tris
    {
        get
        {
            return tris;
        }
        set { tris = value; }
    }

    public Vector3[] Verts
    {
        get { return verts; }
        set { verts = value; }
    }

    public Vector3[] Normals
    {
        get { return normals; }
        set { normals = value; }
    }

    public Vector2[] Uvs
    {
        get { return uvs; }
        set { uvs = value; }
    }

    public Vector4[] Tangents
    {
        get { return tangents; }
        set { tangents = value; }
    }

    public void Collect()
    {
        // Locked with the end of GenMesh, so an abort can't land after Done and leave it Aborted.
        lock (this)
        {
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

    /*
     * This is a little complicated. Explanation time!
     * 
     * We need to be able to create a mesh using regions of a cube.
     * These regions can be any sub region of a cube face.
     * 
     * The basic way to create a face is to create a grid of points and connect all the points with triangles. (We just need to generate a plane facing the positive z axis)
     * A Cube in this format is very simple, the bounds are -.5 to .5 on all locations in 3D space.
     * 
     * ---- relizing that I went to far ----
     * 
     * So a plane generator has a subrect parameter that lets me tell it what part of the plane to generate.
     * This works great for a regular cube, but I want to go the next simple step and distort the cube mesh a little.
     * Using a non linear function to map the point on the grid to a point on the distorted cube should do it. (I think)
     * 
     * So I have been playing around with a few functions (z = x ^ 2 or something) but they were creating are too extreme of a distortion.
     * A lot of the distortions results looked good, but they are extremely hard to juble over the possible 6 mesh locations I need to generate.
     * 
     * I found a simple reversable function that I am going with, for now at least.
     * 
     */
    public void GenMesh(CubeGen gen, IPlanetSampler planet)
    {
        try
        {
            state = GenState.Generating;

            int MeshResolution = RenderSettings.Instance.MeshResolution;
            //Calcualte Vertecies
            float halfRes = MeshResolution / 2.0f;
            Rect subRect = gen.subRect;
            for (int i = 0; i < MeshResolution + 1; i++)
            {
                for (int j = 0; j < MeshResolution + 1; j++)
                {
                    float zVec = 0;
                    float pXVal = subRect.x * (MeshResolution - 1) + i * subRect.width;
                    float pYVal = subRect.y * (MeshResolution - 1) + j * subRect.height;
                    float pZVal = zVec;
                    float compX = (pXVal - halfRes + .5f) / (halfRes - .5f);
                    float compY = (pYVal - halfRes + .5f) / (halfRes - .5f);
                    float compZ = (pZVal - halfRes + .5f) / (halfRes - .5f);

                    //Distortion
                    float yComp = compY;
                    float xComp = compX;
                    float zComp = compZ;
                    if (gen.distort)
                    {
                        yComp = compY * Mathf.Sqrt(1 - ((compX * compX) / 2) - ((compZ * compZ) / 2) + ((compX * compX) * (compZ * compZ) / 3));
                        xComp = compX * Mathf.Sqrt(1 - ((compZ * compZ) / 2) - ((compY * compY) / 2) + ((compZ * compZ) * (compY * compY) / 3));
                        zComp = compZ * Mathf.Sqrt(1 - ((compY * compY) / 2) - ((compX * compX) / 2) + ((compY * compY) * (compX * compX) / 3));
                    }

                    //All of the distorations are on a unit cube, adjust it to be planet.size
                    yComp *= planet.Size;
                    xComp *= planet.Size;
                    zComp *= planet.Size;
                    
                    Vector3 point;
                    switch (gen.side)
                    {
                        case Side.Top:
                            {
                                point = new Vector3(yComp, -zComp, xComp); // Top
                                break;
                            }
                        case Side.Bottom:
                            {
                                point = new Vector3(-yComp, zComp, xComp); // Bottom
                                break;
                            }
                        case Side.Left:
                            {
                                point = new Vector3(xComp, -yComp, zComp); // Left
                                break;
                            }
                        case Side.Right:
                            {
                                point = new Vector3(-xComp, -yComp, -zComp); // Right
                                break;
                            }
                        case Side.Front:
                            {
                                point = new Vector3(zComp, -yComp, -xComp); // Front
                                break;
                            }
                        case Side.Back:
                            {
                                point = new Vector3(-zComp, -yComp, xComp); // Back
                                break;
                            }
                        default:
                            throw new System.InvalidOperationException("Unknown side!");
                    }
                    point *= .5f;

                    if (gen.GenHeightOffset)
                    {
                        point += planet.SurfaceHeight * point.normalized * planet.GetHeight(point.normalized);
                    }

                    if (i == MeshResolution)
                    {
                        vertStripH[j] = point;

                    }
                    else if (j == MeshResolution)
                    {
                        vertStripV[i] = point;
                    }
                    else
                    {
                        float u = i / (MeshResolution - 1f);
                        float v = j / (MeshResolution - 1f);

                        uvs[(i) * MeshResolution + (j)] = new Vector2(u, v);

                        verts[(i) * MeshResolution + (j)] = point;

                    }

                }
                // Abort checks run once per outer row, so cancelling waits for the current row to
                // finish.
                if (state == GenState.Aborted)
                {
                    goto End;
                }
            }
            //Calcluatle Tris
            int triTempTotalCount = (MeshResolution - 1) * (MeshResolution - 1) * 3 * 2;
            tris = new int[triTempTotalCount];
            int index = 0;
            for (int i = 0; i < MeshResolution - 1; i++)
            {
                for (int j = 0; j < MeshResolution - 1; j++)
                {
                    //Triangle A
                    tris[index++] = (i) * MeshResolution + (j);
                    tris[index++] = (i + 1) * MeshResolution + (j);
                    tris[index++] = (i) * MeshResolution + (j + 1);

                    //Triangle B
                    tris[index++] = (i + 1) * MeshResolution + (j);
                    tris[index++] = (i + 1) * MeshResolution + (j + 1);
                    tris[index++] = (i) * MeshResolution + (j + 1);
                }
                if (state == GenState.Aborted)
                {
                    goto End;
                }
            }

            //Generate Normals
            for (int i = 0; i < MeshResolution; i++)
            {
                for (int j = 0; j < MeshResolution; j++)
                {
                    //Verts
                    Vector3 centerVert = verts[(i) * MeshResolution + (j)];
                    Vector3 rightVert = (i == (MeshResolution - 1) ? vertStripH[j] : verts[(i + 1) * MeshResolution + (j)]);
                    Vector3 upVert = (j == (MeshResolution - 1) ? vertStripV[i] : verts[(i) * MeshResolution + (j + 1)]);

                    //Vector Direction
                    Vector3 rightVect = (rightVert - centerVert).normalized;
                    Vector3 upVect = (upVert - centerVert).normalized;

                    //Normals
                    normals[(i) * MeshResolution + (j)] = Vector3.Cross(rightVect, upVect).normalized;
                }

                if (state == GenState.Aborted)
                {
                    goto End;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("There was an error in meshgen");
            Debug.LogException(e);
            state = GenState.Aborted;
            goto End;
        }

        // Tangents need tris, verts, uvs and normals, so they must be built last. An abort or an
        // error jumps past this call.
        GenTangents();

        End:
        lock (this)
        {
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

    /// <summary>
    /// Sums per-triangle UV-space tangent directions at each vertex, then makes them orthogonal to
    /// the normal. w is ±1 and gives the handedness of the bitangent.
    /// </summary>
    private void GenTangents()
    {
        // The pool reuses this generator, so the sums of the patch built before are cleared first.
        System.Array.Clear(tempTan, 0, tempTan.Length);
        System.Array.Clear(tempTan2, 0, tempTan2.Length);
        for (int i = 0; i < tris.Count(); i += 3)
        {
            int i1 = tris[i];
            int i2 = tris[i + 1];
            int i3 = tris[i + 2];

            Vector3 v1 = verts[i1];
            Vector3 v2 = verts[i2];
            Vector3 v3 = verts[i3];

            Vector2 w1 = uvs[i1];
            Vector2 w2 = uvs[i2];
            Vector2 w3 = uvs[i3];

            float x1 = v2.x - v1.x;
            float x2 = v3.x - v1.x;
            float y1 = v2.y - v1.y;
            float y2 = v3.y - v1.y;
            float z1 = v2.z - v1.z;
            float z2 = v3.z - v1.z;

            float s1 = w2.x - w1.x;
            float s2 = w3.x - w1.x;
            float t1 = w2.y - w1.y;
            float t2 = w3.y - w1.y;

            // r is the inverse of the triangle's UV-area determinant. Triangles with degenerate
            // UVs give an infinite r.
            float r = 1.0F / (s1 * t2 - s2 * t1);
            Vector3 sdir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
            Vector3 tdir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);

            tempTan[i1] += sdir;
            tempTan[i2] += sdir;
            tempTan[i3] += sdir;

            tempTan2[i1] += tdir;
            tempTan2[i2] += tdir;
            tempTan2[i3] += tdir;
        }

        for (int i = 0; i < tempTan.Count(); i++)
        {
            Vector3 n = normals[i];
            Vector3 t = tempTan[i];

            // Gram-Schmidt orthogonalize
            Vector3.OrthoNormalize(ref n, ref t);
            tangents[i] = new Vector4(t.x, t.y, t.z);

            // Calculate handedness
            tangents[i].w = (Vector3.Dot(Vector3.Cross(n, t), tempTan2[i]) < 0.0f) ? -1.0f : 1.0f;
        }
    }
}
