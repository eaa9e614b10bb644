using System.Collections;

/// <summary>
/// Scatters objects over a finished patch, as a coroutine.
/// </summary>
public interface IPopulator
{
    IEnumerator Populate(CubeGen gen);
}
