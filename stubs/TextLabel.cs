// Stand-in for the text renderer (TextLabel): lays text out in lines with a fixed advance per
// character (half the font size plus SpacingX), wraps on words at MaxWidth, and reports the size.
// The font is not loaded; only its path is kept. `show` describes it.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Hosting;

public class TextLabel : MonoBehaviour, IDescribed
{
    public enum HorizontalAlignment
    {
        Center,
        Left,
        Right
    }

    public enum VerticalAlignment
    {
        Center,
        Top,
        Bottom
    }

    public string Text = string.Empty;
    public string FontPath;
    public int FontSize = 36;
    public Color Color = Color.white;
    public float SpacingX;
    public float SpacingY;
    /// <summary>Wrap width; 0 = no wrapping.</summary>
    public float MaxWidth;
    // A member cannot share its name with a nested type, so the alignments are named *Align.
    public HorizontalAlignment HorizontalAlign;
    public VerticalAlignment VerticalAlign;
    public int SortingOrder;

    private string[] _lines = new string[0];
    private Vector2 _size;

    /// <summary>
    /// The laid-out lines of the current text.
    /// </summary>
    public string[] Lines
    {
        get { Layout(); return _lines; }
    }

    /// <summary>
    /// Longest line times the advance, by the line count times the line height.
    /// </summary>
    public Vector2 Size
    {
        get { Layout(); return _size; }
    }

    /// <summary>
    /// Lays the text out again: explicit line breaks are kept, and words move to a new line when
    /// the line would pass MaxWidth (a single word longer than that stays whole).
    /// </summary>
    public void Layout()
    {
        float advance = FontSize * 0.5f + SpacingX;
        var lines = new List<string>();
        if (!string.IsNullOrEmpty(Text))
        {
            foreach (var paragraph in Text.Replace("\r", "").Split('\n'))
            {
                string line = null;
                foreach (var word in paragraph.Split(' '))
                {
                    if (line == null)
                        line = word;
                    else if (MaxWidth > 0 && (line.Length + 1 + word.Length) * advance > MaxWidth)
                    {
                        lines.Add(line);
                        line = word;
                    }
                    else
                        line += " " + word;
                }
                lines.Add(line);
            }
        }
        int longest = 0;
        foreach (var line in lines)
            longest = System.Math.Max(longest, line.Length);
        _lines = lines.ToArray();
        _size = new Vector2(longest * advance, lines.Count * (FontSize + SpacingY));
    }

    public string Describe()
    {
        // Line breaks are written as \n so the description stays on one line.
        return "text \"" + (Text ?? "").Replace("\n", "\\n") + "\" " + FontPath + " " + FontSize + " " + DescribeFormat.Color(Color);
    }
}
