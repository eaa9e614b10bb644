/*
 * Waits until every child with a CubeGen reports Ready, then enables every child MeshRenderer
 * once; baseGenerated stops all further checks.
 */
using UnityEngine;

public class PlanetSettings : MonoBehaviour
{
    public bool baseGenerated;

    public Material material;

    public void Update()
    {
        if (!baseGenerated)
        {
            bool readyToBuild = true;

            // Children without a CubeGen never block, so with none at all the renderers are
            // enabled on the first Update.
            for (int i = 0; i < transform.childCount; i++)
            {
                CubeGen cubeGen = transform.GetChild(i).GetComponent<CubeGen>();
                if (cubeGen != null)
                {
                    if (!cubeGen.Ready)
                    {
                        readyToBuild = false;
                        break;
                    }
                }
            }

            if (readyToBuild)
            {
                Renderer rendrer;
                baseGenerated = true;
                for (int i = 0; i < transform.childCount; i++)
                {
                    rendrer = transform.GetChild(i).GetComponent<MeshRenderer>();
                    if (rendrer != null)
                    {
                        rendrer.enabled = true;
                    }
                }
            }
        }
    }
}
