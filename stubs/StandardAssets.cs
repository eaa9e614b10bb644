// Stand-ins for the Standard Assets scripts the game uses (MouseOrbit, SmoothCamFollow,
// ImageEffectBase, PostEffectsBase, Bloom, AntialiasingAsPostEffect) and for the FPSGraphC frame
// rate graph: small components written from their callers, doing only what the game relies on.
using UnityEngine;

/// <summary>Orbits the origin at distance, turned by the mouse axes.</summary>
public class MouseOrbit : MonoBehaviour
{
    public float distance = 10f;
    public float xSpeed = 5f;
    public float ySpeed = 5f;
    float x, y;

    void LateUpdate()
    {
        x += Input.GetAxis("Mouse X") * xSpeed;
        y -= Input.GetAxis("Mouse Y") * ySpeed;
        transform.rotation = Quaternion.Euler(y, x, 0f);
        transform.position = transform.rotation * new Vector3(0f, 0f, -distance);
    }
}

/// <summary>Follows target from behind and above, easing towards that place.</summary>
public class SmoothCamFollow : MonoBehaviour
{
    public Transform target;
    public float distance = 10f;
    public float height = 3f;
    public float damping = 5f;

    void LateUpdate()
    {
        Vector3 wanted = target.position + target.rotation * new Vector3(0f, height, -distance);
        transform.position += (wanted - transform.position) * Mathf.Clamp01(damping * Time.deltaTime);
        transform.rotation = target.rotation;
    }
}

/// <summary>Base of the image effects: holds the effect's material.</summary>
public class ImageEffectBase : MonoBehaviour
{
    Material effectMaterial;

    public Material material
    {
        get { return effectMaterial ?? (effectMaterial = new Material(GetType().Name)); }
    }
}

/// <summary>Base of the post effects that the settings switch on and off.</summary>
public class PostEffectsBase : MonoBehaviour
{
}

public class Bloom : PostEffectsBase
{
}

public class AntialiasingAsPostEffect : PostEffectsBase
{
}

/// <summary>Draws the frame rate while enabled.</summary>
public class FPSGraphC : MonoBehaviour
{
    void OnGUI()
    {
        GUI.Label(new Rect(0, 0, 100, 20), "FPS: " + Mathf.Round(1f / Time.deltaTime));
    }
}
