/*
 * Swaps a tile's material for the debug material while RenderSettings.dodebug is on, and restores
 * it when the flag goes off. Update acts only when the flag changes, so oldmat is saved once per
 * switch. While active, scene-view icons mark the collider center whenever the sibling CubeGen is
 * splitting or holds a thread.
 */
using UnityEngine;

public class CubeGenDebug : MonoBehaviour
{
    public bool active;
    private CubeGen gen;
    private Material oldmat;

    private void Activate()
    {
        this.oldmat = this.renderer.material;
        this.renderer.material = RenderSettings.Instance.debugMat;
        // Copies the saved texture onto the debug material so the tile still shows its own
        // texture.
        this.renderer.material.mainTexture = this.oldmat.mainTexture;
    }

    private void Deactivate()
    {
        this.renderer.material = this.oldmat;
    }

    private void OnDrawGizmos()
    {
        if (this.active && (this.gameObject.collider != null))
        {
            if (this.gen.Splitting)
            {
                Gizmos.DrawIcon(this.gameObject.collider.bounds.center, "splitting");
            }
            if (this.gen.GotThread)
            {
                Gizmos.DrawIcon(this.gameObject.collider.bounds.center, "gotthread");
            }
        }
    }

    private void Start()
    {
        this.gen = base.GetComponent<CubeGen>();
    }

    private void Update()
    {
        if (!this.active)
        {
            if (RenderSettings.Instance.dodebug)
            {
                this.active = true;
                this.Activate();
            }
        }
        else if (!RenderSettings.Instance.dodebug)
        {
            this.active = false;
            this.Deactivate();
        }
    }
}
