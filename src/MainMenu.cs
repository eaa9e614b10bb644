/*
 * Draws a centered 400 by 200 menu window. Each of its buttons loads a scene and disables this
 * component. The menu can sit under an optional black full-screen fade that starts opaque and
 * clears over time.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour {

	
	public GUISkin skin;
	public bool fadeIn;
	public Texture2D fade;
	public float fadeSpeed = 0.25f;
	/// <summary>
	/// Starts above 1, so at the default 0.25 per second the screen stays fully black for about
	/// four seconds, then fades to clear over four more.
	/// </summary>
	private float alpha = 2.0f;
	
	// Use this for initialization
	void Start () {
	
	}
	
	void OnGUI () {
		if (fadeIn) 
		{
			// OnGUI runs for each GUI event; the fade steps once a frame, on the repaint.
			if (Event.current.type == EventType.Repaint)
				alpha -= fadeSpeed * Time.deltaTime;
			if (alpha < 0) {
				fadeIn = false;
			}
			GUI.color = new Color(0,0,0,alpha);
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),fade);
		}
		
		// Reset so the fade's black tint does not carry over to the menu window.
		GUI.color = Color.white;
		
		GUI.skin=skin;
		int w = 400;
		int h = 200;
		GUILayout.Window(0, new Rect((Screen.width-w)/2,(Screen.height-h)/2,w,h), DrawMenu, "ProcPlanetGen");
		
	}
	
	
	private void DrawMenu(int window) {
		if (GUILayout.Button("'Prickly' planet")) 
		{
			Application.LoadLevel("Prickly");
			enabled = false;
		}
		if (GUILayout.Button("'Earthlike' planet")) 
		{
			Application.LoadLevel("Earthlike");
			enabled = false;
		}
		if (GUILayout.Button("Configurable planet")) 
		{
			Application.LoadLevel("Generator");
			enabled = false;
		}
		
		if (GUILayout.Button("Constant random planet")) 
		{
			Application.LoadLevel("Random");
			enabled = false;
		}
		
		GUILayout.Space(32);
		
		if (GUILayout.Button("Solar (test)")) 
		{
			Application.LoadLevel("Solar");
			enabled = false;
		}
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
