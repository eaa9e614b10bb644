/// <summary>
/// Something a planet gets besides its surface, created on request.
/// </summary>
public interface IPlanetFeature
{
    bool Active { get; set; }
    void Create();
}
