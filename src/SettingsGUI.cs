/*
 * Draws a settings panel in the bottom-left corner, and each GUI pass writes its toggle states
 * straight into the shared RenderSettings.Instance. While hide is false the window shows. Pressing
 * Hide sets hide to true, and the small "S" button sets it back to false. The object survives
 * scene loads, so the panel stays reachable.
 */
using UnityEngine;

public class SettingsGUI : MonoBehaviour {

    public GUISkin skin;
    public bool hide = false;

    public Rect buttonSize = new Rect(0f, 0f, 32f, 32f);
    public Rect windowSize = new Rect(0f, 0f, 160f, 350f);

    // Use this for initialization
    void Start () {
        // Keeps this object, and so its panel, across scene changes.
        DontDestroyOnLoad(gameObject);
    }
    
    // Update is called once per frame
    void Update () {

    }

    void OnGUI()
    {
        GUI.skin = skin;
        if (!hide)
        {
            // Window id 2; y is Screen.height minus the window height so it sits flush with the
            // bottom edge, e.g. 600 - 350 = 250.
            GUI.Window(2, new Rect(0,Screen.height-windowSize.height,  windowSize.width, windowSize.height), DrawSettingsGUI, "Settings:");

        }
        else
        {
            // GUI.Button is true only on the click frame, so hide becomes false and the window
            // returns on the next pass.
            hide = !GUI.Button(new Rect(0, Screen.height - 20, 20, 20), "S");
        }
    }

    void DrawSettingsGUI(int id)
    {
        if (GUILayout.Button("Open Menu"))
            GetComponent<MainMenu>().enabled = !GetComponent<MainMenu>().enabled;
        // Each toggle reads the current value and writes the result back, so an untouched toggle
        // keeps its value.
        RenderSettings.Instance.dodebug = GUILayout.Toggle(RenderSettings.Instance.dodebug, "Debug mode");


        GUILayout.Label("Visual fx:");
        GUILayout.Label("(May cause slowdown!)");
        RenderSettings.Instance.Bloom = GUILayout.Toggle(RenderSettings.Instance.Bloom, "Bloom");
        RenderSettings.Instance.AA = GUILayout.Toggle(RenderSettings.Instance.AA, "Anti-aliasing");
        RenderSettings.Instance.Shadows = GUILayout.Toggle(RenderSettings.Instance.Shadows, "Shadows");
        RenderSettings.Instance.Particles = GUILayout.Toggle(RenderSettings.Instance.Particles, "Particles");
        RenderSettings.Instance.wireframe = GUILayout.Toggle(RenderSettings.Instance.wireframe, "Wireframe mode");

        GUILayout.Label("Experimental features:");
        GUILayout.Label("(May be slow!)");
        RenderSettings.Instance.Grass = GUILayout.Toggle(RenderSettings.Instance.Grass, "Grass?");
        RenderSettings.Instance.Features = GUILayout.Toggle(RenderSettings.Instance.Features, "Plants / Features?");

        if (GUILayout.Button("Hide"))
            hide = true;



    }

    
}
