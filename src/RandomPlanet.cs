/*
 * Keeps a randomly generated planet on screen and replaces it on a timer. When the cool-down runs
 * out, the current planet becomes the old one and a new randomized planet is spawned. The old
 * planet is destroyed only once the new one reports its base generated. Key 9 discards both at
 * once and starts over.
 */
using UnityEngine;

public partial class RandomPlanet : MonoBehaviour
{
    public GameObject planetPrefab;
    public GameObject generatedPlanet;
    public GameObject oldPlanet;

    public float refreshSpeed = 10f;
    public float coolDown;

    // Use this for initialization
    void Start()
    {
        MakeRandomPlanet();
    }

    void Update()
    {
        // The oldPlanet == null check keeps a second swap from starting while a replacement is
        // still building.
        if (coolDown < 0f && oldPlanet == null)
        {
            oldPlanet = generatedPlanet;

            MakeRandomPlanet();
        }
        else
        {
            coolDown -= Time.deltaTime;

            if (oldPlanet != null && generatedPlanet.GetComponent<PlanetSettings>().baseGenerated)
            {
                Debug.Log("goodbye old planet!");
                Destroy(oldPlanet);
                RenderSettings.Instance.CurrentThreads = 0;
                oldPlanet = null;
            }
        }

        if (Input.GetKeyDown(KeyCode.Alpha9))
        {
            if (oldPlanet != null)
            {
                DestroyImmediate(oldPlanet);
            }
            if (generatedPlanet != null)
            {
                DestroyImmediate(generatedPlanet);
            }
            RenderSettings.Instance.CurrentThreads = 0;
            oldPlanet = null;
            generatedPlanet = null;

            MakeRandomPlanet();
            coolDown = refreshSpeed;
        }
    }

    void MakeRandomPlanet()
    {
        generatedPlanet = (GameObject)Instantiate(planetPrefab);
        // Instantiate has already run the sampler's Awake; Randomize rerolls the Range fields and
        // calls Awake again to rebuild the noise.
        generatedPlanet.GetComponent<PlanetSamplerBase>().Randomize();
        generatedPlanet.GetComponent<PlanetSettings>().material = TextureProviderManager.Instance.getPlanetMaterial();
        // The next planet comes when the cool-down runs out.
        coolDown = refreshSpeed;
    }

    void KillPlanet()
    {
        RenderSettings.Instance.CurrentThreads = 0;
    }
}
