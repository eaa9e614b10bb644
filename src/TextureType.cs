/// <summary>
/// The ground kinds whose textures fill a planet material's splat slots.
/// </summary>
public enum TextureType
{
    Snow,
    Sand,
    Grass,
    Dirt,
    Stone,
    Lava
}
