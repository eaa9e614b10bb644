/*
 * Image effect that runs each rendered frame through the base material, with the edge threshold
 * passed to the shader.
 */
using UnityEngine;

[AddComponentMenu("Image Effects/Edge Detection (Color)"), ExecuteInEditMode]
public class EdgeDetectEffect : ImageEffectBase
{
    public float threshold = 0.2f;

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // Sent squared: the default 0.2 reaches the shader as 0.04.
        base.material.SetFloat("_Treshold", this.threshold * this.threshold);
        Graphics.Blit(source, destination, base.material);
    }
}
