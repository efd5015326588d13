/// <summary>
/// Lists collectable kinds: None, seven Special values, then Count with value 8.
/// </summary>
public enum ECollectableType
{
    None,
    Special_1,
    Special_2,
    Special_3,
    Special_4,
    Special_5,
    Special_6,
    Special_7,
    Count
}
