/*
 * Builds the vertex, UV, triangle and normal arrays for one patch of a cube face, optionally bent
 * onto a sphere and displaced by planet height. GenMesh writes into buffers allocated once in the
 * constructor from the MeshResolution current at that time. That setting must therefore not change
 * while an instance is reused. State carries the handshake: GenMesh sets Generating and later
 * Done, while Collect returns a finished result to Idle or flags a running job Aborted so that it
 * ends Idle instead. No tangents are produced.
 */
using UnityEngine;

public class MeshGenV2 : IMeshGenerator
{
    public GenState state;
    public Color32[] tempColors;
    public int[] tris;
    
    public Vector3[] verts;
    public Vector3[] vertStripH;
    public Vector3[] vertStripV;

    public Vector3[] normals;
    
    public Vector2[] uvs;

    public MeshGenV2()
    {
        // These sizes fix the resolution; GenMesh later indexes the arrays with the MeshResolution
        // it reads itself.
        int MeshResolution = RenderSettings.Instance.MeshResolution;
        verts = new Vector3[MeshResolution * MeshResolution];
        // The strips hold the row and column one step past the patch's far edges, which serve only
        // as neighbours for edge normals.
        vertStripH = new Vector3[MeshResolution + 1];
        vertStripV = new Vector3[MeshResolution + 1];
        normals = new Vector3[MeshResolution * MeshResolution];
        uvs = new Vector2[MeshResolution * MeshResolution];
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
        // This generator builds no tangents, so the value is always null.
        get { return null; }
    }

    /// <summary>
    /// Flags a job still inside GenMesh as Aborted so that it finishes Idle rather than Done; from
    /// any other state it resets straight to Idle.
    /// </summary>
    public void Collect()
    {
        // Locked with the end of GenMesh, so an abort can't land after Done and leave it Aborted.
        lock (this)
        {
            if (state == GenState.Generating)
            {
                state = GenState.Aborted;
            }
            else {
                state = GenState.Idle;
            }
        }
    }

    /// <summary>
    /// Runs to completion even after Collect; an abort only takes effect at the final state change.
    /// </summary>
    public void GenMesh(CubeGen gen, IPlanetSampler planet)
    {
        state = GenState.Generating;
        int MeshResolution = RenderSettings.Instance.MeshResolution;

        //Calcualte Vertecies
        float halfRes = MeshResolution / 2.0f;
        Rect subRect = gen.subRect;
        // Visits (R+1)² points: the R×R patch plus one extra row and column past its far edges.
        for (int i = 0; i < MeshResolution + 1; i++)
        {
            for (int j = 0; j < MeshResolution + 1; j++)
            {
                float zVec = 0;
                // For R 16 and a full-face subRect, i runs 0..15 across −1..1 once normalised, and
                // i = 16 lands at about 1.13, just past the face edge.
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
                // There is no planet.Size scaling in this version, so the base surface has
                // half-size 0.5 before the height offset.
                point *= .5f;

                if (gen.GenHeightOffset)
                {
                    point += planet.SurfaceHeight * point.normalized * planet.GetHeight(point.normalized);
                }
                // i == R fills vertStripH for every j, corner included; the j == R branch is only
                // reached for i < R.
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
                    // UVs span 0..1 across the R×R patch, one step of 1/(R−1) per vertex.
                    float u = i / (MeshResolution - 1f);
                    float v = j / (MeshResolution - 1f);

                    uvs[(i) * MeshResolution + (j)] = new Vector2(u, v);

                    // Stored row-major by i: vertex (i, j) sits at i·R + j.
                    verts[(i) * MeshResolution + (j)] = point;

                }

            }
        }
        //Calcluatle Tris
        int triTempTotalCount = (MeshResolution - 1) * (MeshResolution - 1) * 3 * 2;
        // Two triangles per grid cell: R 16 gives 15·15 cells and 1350 indices. This array is
        // replaced on every call, unlike the vertex buffers.
        tris = new int[triTempTotalCount];
        int index = 0;
        for (int i = 0; i < MeshResolution - 1; i++)
        {
            // Cell (i, j) is split along its (i+1, j)–(i, j+1) diagonal, and both triangles share
            // that edge with the same winding.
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
        }

        //Generate Normals
        for (int i = 0; i < MeshResolution; i++)
        {
            for (int j = 0; j < MeshResolution; j++)
            {
                //Verts
                Vector3 centerVert = verts[(i) * MeshResolution + (j)];
                // Each normal comes from forward differences to the next vertex in i and in j,
                // without averaging over triangles. The strips stand in past the last row and
                // column. A strip point equals the second vertex of the next patch when that patch
                // has the same width, so both patches get identical normals along the shared edge.
                Vector3 rightVert = (i == (MeshResolution - 1) ? vertStripH[j] : verts[(i + 1) * MeshResolution + (j)]);
                Vector3 upVert = (j == (MeshResolution - 1) ? vertStripV[i] : verts[(i) * MeshResolution + (j + 1)]);

                //Vector Direction
                Vector3 rightVect = (rightVert - centerVert).normalized;
                Vector3 upVect = (upVert - centerVert).normalized;

                //Normals
                normals[(i) * MeshResolution + (j)] = Vector3.Cross(rightVect, upVect).normalized;
            }
        }
        // A job aborted by Collect mid-run ends Idle, so a dropped job never reports Done.
        lock (this)
        {
            if (state != GenState.Aborted)
            {
                state = GenState.Done;
            }
            else {
                state = GenState.Idle;
            }
        }
    }
}
