// Replacement for NGUI's UIFilledSprite (2.x): a sprite drawn only in part, by its fillAmount.
public class UIFilledSprite : UISprite
{
}
