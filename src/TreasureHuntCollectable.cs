using UnityEngine;

/// <summary>
/// A collectable of a treasure hunt: it is found when the player's input rests over its collider
/// for the game's hover time (TreasureHuntMain), and then collected as any minigame collectable.
/// </summary>
public class TreasureHuntCollectable : ObjectCollectable
{
}
