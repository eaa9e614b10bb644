/*
 * Holds lists of terrain textures for each TextureType and builds the planet material by drawing a
 * random texture for each of eight splat slots. Awake publishes the static Instance and indexes
 * the list by type into the dictionary that getPlanetMaterial reads.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class TextProv
{
	public List<Texture2D> textures;
	public TextureType type;
	
	public Texture2D RequestTexture()
	{
		// Integer Random.Range excludes the upper bound, so any index of the list can be drawn.
		return textures[Random.Range(0, textures.Count)];
	}
}

public class TextureProviderManager : MonoBehaviour {

	public static TextureProviderManager Instance;
	
	

	public Dictionary<TextureType, TextProv> textureProviders_;
	public List<TextProv> textureProviders;
	
	public Material baseMaterial;
	
	/// <summary>
	/// This sets textures on the shared baseMaterial itself and returns it, so each call changes
	/// the textures for every renderer using that material.
	/// </summary>
	public Material getPlanetMaterial()
	{
		baseMaterial.SetTexture("_Splat0", textureProviders_[TextureType.Snow].RequestTexture());
		baseMaterial.SetTexture("_Splat1", textureProviders_[TextureType.Sand].RequestTexture());
		baseMaterial.SetTexture("_Splat2", textureProviders_[TextureType.Grass].RequestTexture());
		baseMaterial.SetTexture("_Splat3", textureProviders_[TextureType.Dirt].RequestTexture());
		baseMaterial.SetTexture("_Splat4", textureProviders_[TextureType.Stone].RequestTexture());
		baseMaterial.SetTexture("_Splat5", textureProviders_[TextureType.Lava].RequestTexture());
		baseMaterial.SetTexture("_Splat6", textureProviders_[TextureType.Dirt].RequestTexture());
		baseMaterial.SetTexture("_Splat7", textureProviders_[TextureType.Dirt].RequestTexture());
		return baseMaterial;
	}
	
	// Use this for initialization
	void Awake () {
		Instance = this;
		// With an empty list, this logs an error and adds one provider per TextureType, but leaves
		// the dictionary unbuilt.
		if(textureProviders == null || textureProviders.Count == 0) {
			Debug.LogError("No texture providers! Please set them");
			textureProviders = new List<TextProv>();
			foreach(TextureType type in System.Enum.GetValues(typeof(TextureType)))
			{
				textureProviders.Add(new TextProv() {type = type});
			}
		}
		else
		{
			textureProviders_ = new Dictionary<TextureType, TextProv>();
			foreach(var t in textureProviders)
			{
				// Dictionary.Add throws if two providers share a type, so each type must appear
				// only once.
				textureProviders_.Add(t.type, t);
			}
		}
		
	}
	
	void Start () {
	
	}
	void Update () {
	
	}
}
