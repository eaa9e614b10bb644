/// <summary>
/// The cube face a patch belongs to.
/// </summary>
public enum Side
{
    Top,
    Bottom,
    Left,
    Right,
    Front,
    Back
}
