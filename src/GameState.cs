/// <summary>
/// Global game flags.
/// </summary>
public static class GameState
{
    public static bool Paused = false;
}
