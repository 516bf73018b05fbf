// Stand-in for 2D Toolkit's tk2dSpriteCollectionData and tk2dSpriteDefinition: a sprite atlas read
// from a text list (one sprite a line: `name width height`); it knows each sprite's name and size.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// One sprite of an atlas: its name and its size in pixels (= world units).
/// </summary>
public class tk2dSpriteDefinition
{
    public string name;
    public Vector2 size;
}

/// <summary>
/// A sprite atlas; Resources.Load hands it the atlas list file.
/// </summary>
public class tk2dSpriteCollectionData : UnityEngine.Object
{
    internal readonly List<tk2dSpriteDefinition> Sprites = new List<tk2dSpriteDefinition>();

    /// <summary>
    /// Reads an atlas list: `name width height` per line; blank lines are skipped.
    /// </summary>
    public static tk2dSpriteCollectionData FromResource(string filePath)
    {
        var data = new tk2dSpriteCollectionData();
        data.name = Path.GetFileNameWithoutExtension(filePath);
        foreach (var line in File.ReadAllLines(filePath))
        {
            var parts = line.Trim().Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 3)
                continue;
            float w = float.Parse(parts[parts.Length - 2], CultureInfo.InvariantCulture);
            float h = float.Parse(parts[parts.Length - 1], CultureInfo.InvariantCulture);
            string spriteName = string.Join(" ", parts, 0, parts.Length - 2);
            data.Sprites.Add(new tk2dSpriteDefinition { name = spriteName, size = new Vector2(w, h) });
        }
        return data;
    }
}
