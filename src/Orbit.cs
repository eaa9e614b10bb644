using UnityEngine;

/// <summary>
/// Circles target in the horizontal plane at a fixed distance.
/// </summary>
public class Orbit : MonoBehaviour
{
    public Transform target;
    public float orbitSpeed = 0.2f;
    public float distance;
    public float deg;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // deg is in degrees and grows without bound.
        deg += orbitSpeed * Time.deltaTime;
        transform.position = target.position + Quaternion.Euler(0f, deg, 0f) * new Vector3(0, 0, distance);
    }
}
