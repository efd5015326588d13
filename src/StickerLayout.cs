using UnityEngine;

//An enum for all the types of sticker layouts.
public enum StickerLayout
{
    SingleLine,
    DoubleLine,
    Count
}
