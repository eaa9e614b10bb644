/*
 * Owns a fixed set of mesh and texture generators, ThreadLimit of each. On request it hands an
 * idle one to a patch and runs the work on the .NET thread pool. The static Instance points to the
 * most recently constructed pooler.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Threading;

public class ThreadPooler
{
    public int AvailableTextureThreads;
    public int AvailableMeshThreads;
    public List<GameObject> queue;
    public List<IMeshGenerator> meshGenerators;
    public List<TextureGenerator> textureGenerators;
    public List<IMeshGenerator> freeMeshGen;
    public static ThreadPooler Instance;

    public ThreadPooler()
    {
        Instance = this;
        Init();
    }

    public void Init()
    {
        queue = new List<GameObject>();
        meshGenerators = new List<IMeshGenerator>();
        textureGenerators = new List<TextureGenerator>();
        for (int i = 0; i < RenderSettings.Instance.ThreadLimit; i++)
        {
            meshGenerators.Add(new MeshGenV4());
            textureGenerators.Add(new TextureGenerator());
        }
    }

    public IMeshGenerator RequestMeshGen(CubeGen caller)
    {
        lock (meshGenerators)
        {
            var gen =
                meshGenerators.Find((IMeshGenerator x) => x.State == GenState.Idle);
            // If every generator is busy, the caller gets null and must ask again later.
            if (gen == null)
                return null;
            // The generator is marked Generating inside the lock, before queuing, so a concurrent
            // request can't pick the same one.
            gen.State = GenState.Generating;

            ThreadPool.QueueUserWorkItem(
                state => { gen.GenMesh(caller, caller.planet); });
            return gen;
        }
    }

    public TextureGenerator RequestTextureGen(CubeGen caller)
    {
        lock (textureGenerators)
        {
            var gen =
                textureGenerators.Find((TextureGenerator x) => x.state == GenState.Idle);
            // A TextureGenerator becomes Idle again only through Collect or the end of an aborted
            // run.
            if (gen == null)
                return null;
            gen.state = GenState.Generating;

            ThreadPool.QueueUserWorkItem(
                state => { gen.GenTexture(caller, caller.planet); });
            return gen;
        }
    }
}
