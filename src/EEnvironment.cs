/// <summary>
/// Lists seven environments; Count equals 7 and None comes after it at 8.
/// </summary>
public enum EEnvironment
{
    Snow,
    Forest,
    Mud,
    Cave,
    River,
    Meadow,
    Beach,
    Count,
    None
}
