/// <summary>
/// Three states ordered by rising severity: idle, warning, then problematic.
/// </summary>
public enum EProblemState
{
    Idle = 0,
    Warning = 1,
    Problematic = 2
}
