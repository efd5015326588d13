// Stand-in for UnityEngine.SystemLanguage (the languages the game maps).
namespace UnityEngine
{
    public enum SystemLanguage
    {
        Arabic, ChineseSimplified, ChineseTraditional, English, French, German, Italian,
        Japanese, Korean, Polish, Portuguese, Russian, Spanish, Unknown,
    }
}
