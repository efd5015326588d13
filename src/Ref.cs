/// <summary>
/// Contract for a displayable value: its text, an enabled switch, and visibility counted through
/// increments and decrements.
/// </summary>
public interface Ref
{
    string ToString();

    bool Visible { get; }
    bool Enabled { get; set; }

    void IncrementVisibleCount();
    void DecrementVisibleCount();
}
