// Replacement for NGUI's UILabel: keeps its text; with no font, a glyph is taken as half its scale wide and a line as its scale high.
using UnityEngine;

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";

    public string text { get { return mText; } set { mText = value; } }

    /// <summary>The printed size of the text in units of the label's scale (its font size).</summary>
    public override Vector2 relativeSize
    {
        get
        {
            string[] lines = (mText ?? "").Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Mathf.Max(longest, line.Length);
            }
            return new Vector2(Mathf.Max(1, longest) * 0.5f, lines.Length);
        }
    }
}
