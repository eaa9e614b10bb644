/*
 * Lets the user build a planet. A button opens a window that first lists each MonoBehaviour class
 * in this assembly that implements IPlanetSampler. Once one is picked, the window edits that
 * sampler's fields by reflection, adds or removes IPlanetFeature components, and generates.
 * Generate activates the spawned object, calls Create on each listed feature, hides the window and
 * returns to sampler selection. The spawned object and the features list persist across OnGUI
 * passes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;

public partial class PlanetGenUI : MonoBehaviour {

	/// <summary>
	/// Per-feature window state: expand shows the feature's public fields, and remove marks the
	/// entry to be dropped after the drawing loop.
	/// </summary>
	public class FeatureUI 
	{
		public IPlanetFeature feature;
		public bool expand;
		public bool remove;
		
		public FeatureUI(IPlanetFeature feature) {
			this.feature = feature;
			this.expand = true;
			this.remove = false;
		}
	}

	public GUISkin skin;
	
	public GameObject PlanetPrefab;
	
	public bool showUI;
	
	public GameObject spawned;
	
	private bool selectSampler = true;
	private Type samplerType;
	private IPlanetSampler sampler;
	
	
	/// <summary>
	/// Emptied whenever a new sampler is picked; only features listed here get Create called at
	/// Generate.
	/// </summary>
	public List<FeatureUI> features;

	

	
	// Use this for initialization
	void Start () {
		features = new List<FeatureUI>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnGUI() {
		GUI.skin = skin;
		if (showUI)
		{
			GUILayout.Window(0, new Rect(10,10,400,800), NewPlanetWindow, "New Planet");
			
		} else {	
		
			GUILayout.Space(64);
			if( GUILayout.Button("Click me!") ) {				
				showUI = !showUI;
			}
			
		}
	}
	
	
	
	// First the sampler classes to pick from; then the picked sampler's fields, the features and Generate
	private void NewPlanetWindow(int id)
	{
		Type[] types = Assembly.GetExecutingAssembly().GetTypes();
		if (selectSampler)
		{
			foreach (Type type in types)
			{
				if (typeof(MonoBehaviour).IsAssignableFrom(type) && typeof(IPlanetSampler).IsAssignableFrom(type) && GUILayout.Button(type.Name))
				{
					// This also destroys the planet made by the last Generate, so picking a new
					// sampler leaves at most one spawned planet.
					Destroy(spawned);
					// Kept inactive, so the sampler wakes only at Generate, with the values set here.
					spawned = (GameObject)Instantiate(PlanetPrefab);
					spawned.SetActive(false);
					samplerType = type;
					sampler = (IPlanetSampler)spawned.AddComponent(type);
					features.Clear();
					selectSampler = false;
				}
			}
			return;
		}
		
		// The fields Randomize sets: public ones and private [SerializeField] ones, base classes included.
		foreach (FieldInfo field in PlanetSamplerBase.SerializedFields(samplerType))
			FieldToUI(field, sampler);
		if (GUILayout.Button("Randomize"))
			((PlanetSamplerBase)sampler).Randomize();
		
		foreach (Type type in types)
		{
			// Unlike the sampler list, this accepts any class implementing IPlanetFeature; IsClass
			// drops interfaces, which IsAssignableFrom would also accept.
			if (type.IsClass && typeof(IPlanetFeature).IsAssignableFrom(type) && GUILayout.Button("Add " + type.Name))
				features.Add(new FeatureUI((IPlanetFeature)spawned.AddComponent(type)));
		}
		foreach (FeatureUI ui in features)
		{
			ui.expand = GUILayout.Toggle(ui.expand, ui.feature.GetType().Name);
			if (ui.expand)
			{
				foreach (FieldInfo field in ui.feature.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
					FieldToUI(field, ui.feature);
			}
			// Reread every pass, so only the pass of the click marks the entry. The component is
			// destroyed at once, but the entry leaves the list after the loop, because the list
			// can't change while it is being enumerated.
			ui.remove = GUILayout.Button("Remove");
			if (ui.remove)
				Destroy((Component)ui.feature);
		}
		features.RemoveAll(ui => ui.remove);
		
		if (GUILayout.Button("Generate"))
		{
			// Activating first lets the components' Awake and OnEnable run with the values set in
			// this window, before each feature's Create.
			spawned.SetActive(true);
			foreach (FeatureUI ui in features)
				ui.feature.Create();
			showUI = false;
			selectSampler = true;
		}
	}
	
	// A wall o' text, that converts variable fields into Unity GUI components
	private void FieldToUI(FieldInfo fieldInfo, System.Object target)
	{
		GUILayout.BeginHorizontal();
		GUILayout.Label(fieldInfo.Name, GUILayout.MaxWidth(120));
		
		// Fields with a Range attribute get a slider between min and max. Ints are slid as floats
		// and truncated, so a slider at 3.7 stores 3.
		if (fieldInfo.GetCustomAttributes(typeof(RangeAttribute), false).Length > 0) // Range field!
		{
			RangeAttribute range = fieldInfo.GetCustomAttributes(typeof(RangeAttribute), false)[0] as RangeAttribute;
			
			GUILayout.Label("" + range.min, GUILayout.MaxWidth(32));
			
			// Matched by full type name; other types are only logged, and their value is still
			// printed but not edited.
			switch (fieldInfo.FieldType.ToString()) 
			{
			case "System.Single":
				fieldInfo.SetValue(target, GUILayout.HorizontalSlider( (float)fieldInfo.GetValue(target), range.min, range.max));
			break;
			case "System.Int32":
				fieldInfo.SetValue(target, (int)(GUILayout.HorizontalSlider( (int)fieldInfo.GetValue(target), (int)range.min, (int)range.max)));
			break;
			
			default:
				Debug.Log("UnkType: " + fieldInfo.FieldType.ToString());
			break;
			}
			
			GUILayout.Label(fieldInfo.GetValue(target).ToString(), GUILayout.MaxWidth(64));
			
			GUILayout.Label("" + range.max, GUILayout.MaxWidth(32));
			
		} else 
		{
		
		
			switch (fieldInfo.FieldType.ToString()) 
			{
			case "System.Single":
				// Text that does not parse, such as an empty field, keeps the value.
				float single;
				if (float.TryParse(GUILayout.TextField(fieldInfo.GetValue(target).ToString()), out single))
					fieldInfo.SetValue(target, single);
			break;
			case "System.Int32":
				int integer;
				if (int.TryParse(GUILayout.TextField(fieldInfo.GetValue(target).ToString()), out integer))
					fieldInfo.SetValue(target, integer);
			break;
			case "System.Boolean":
				fieldInfo.SetValue(target, GUILayout.Toggle((bool)fieldInfo.GetValue(target), "!"));
			break;
			case "UnityEngine.GameObject":
				GUILayout.Label("GameObj");
			break;
			default:
				Debug.Log("UnkType: " + fieldInfo.FieldType.ToString());
			break;
			}
		
		}
		GUILayout.EndHorizontal();
	}
}
