/// <summary>
/// Where a pooled generator is: Idle in the pool, Generating on a pool thread, Done and waiting for
/// Collect, or Aborted and about to return to Idle.
/// </summary>
public enum GenState
{
    Idle,
    Generating,
    Done,
    Aborted
}
