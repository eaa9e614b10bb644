using UnityEngine;

public class FpsDisplayController : MonoBehaviour {

	private FPSGraphC g;
	
	// Use this for initialization
	void Start () {
	 	g = GetComponent<FPSGraphC>() ;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnGUI() {
		// A 16-pixel "F" button in the top-right corner toggles the FPS graph.
		if (GUI.Button(new Rect(Screen.width - 16, 0, 16, 16), "F")) 
		{
			g.enabled = !g.enabled;
		}
	}
}
