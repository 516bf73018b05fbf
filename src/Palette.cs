/*
 * Holds fixed color tables and audio resource paths used by the rest of the game. Colors use
 * Unity's 0..1 channels, and entries built from three values get an alpha of 1. Help picks between
 * the theme pairs according to GameData.IsDarkTheme, and the sound-effect names are either
 * constants or add a random numeric suffix on each read.
 */
using System;
using UnityEngine;

public static class Palette 
{
    /// <summary>
    /// Fields are static and writable, so assigning one changes the color for every later reader.
    /// </summary>
    public static Color Facebook = new Color(0.149f, 0.212f, 0.82f);
    public static Color Twitter = new Color(0.0f, 0.725f, 0.929f);
    public static Color VK = new Color(0.329f, 0.463f, 0.612f);

	/// <summary>
	/// White with zero alpha, so fading a white tint toward it changes only opacity.
	/// </summary>
	public static Color Transparent = new Color(1.0f, 1.0f, 1.0f, 0.0f);

    public static Color Permit = new Color(0.423f, 0.874f, 0.094f, 1.0f);
    public static Color Deny = new Color(0.93f, 0.329f, 0.301f, 1.0f);

    /// <summary>
    /// Figure colors, mapped from FigureColor values by Help.GetColor.
    /// </summary>
    public static Color Blue = new Color(0.071f, 0.725f, 0.898f, 1.0f);
    public static Color Yellow = new Color(0.996f, 0.851f, 0.259f, 1.0f);
    public static Color Green = new Color(0.004f, 0.784f, 0.224f, 1.0f);
    public static Color Violet = new Color(0.651f, 0.196f, 0.835f, 1.0f);
    public static Color Magenta = new Color(0.937f, 0.078f, 0.345f, 1.0f);
    public static Color DarkBlue = new Color(0.169f, 0.286f, 0.867f, 1.0f);
    public static Color Orange = new Color(0.961f, 0.514f, 0.035f, 1.0f);

    public static Color PinkUI = new Color(1.0f, 0.0f, 0.376f);

    public static Color MainColor = new Color(0.7215f, 0.6f, 0.8078f);

    public static Color DarkBlueUI = new Color(0.2310f, 0.2500f, 0.4039f, 1.0f);
    public static Color BlueUI = new Color(0.0f, 0.752f, 1.0f);
    public static Color LightBlueUI = new Color(0.4078f, 0.796f, 0.996f, 1.0f);

    public static Color GreenUI = new Color(0.333f, 0.850f, 0.105f);
    public static Color LightGreenUI = new Color(0.694f, 0.9647f, 0.4784f);

    public static Color VioletUI = new Color(0.69f, 0.345f, 0.804f);
    public static Color LightVioletUI = new Color(0.76f, 0.584f, 0.976f);

    public static Color OrangeUI = new Color(0.98f, 0.356f, 0.305f);

    public static Color YellowUI = new Color(0.989f, 1.0f, 0.282f);

    /// <summary>
    /// Partly transparent, with alpha 0.75.
    /// </summary>
    public static Color Shadow = new Color(0.0f, 0.455f, 0.718f, 0.75f);

	// Backgounds
	public static Color DarkThemeBkg 	= new Color(0.172f, 0.203f, 0.243f);
	/// <summary>
	/// Read by Help.GetBkgColor; Gameplay tweens the background to it on a theme change.
	/// </summary>
	public static Color LightThemeBkg 	= new Color(1.0f, 1.0f, 1.0f);

	// Cells
	public static Color DarkThemeUpCell 	= new Color(0.113f, 0.156f, 0.211f);
	/// <summary>
	/// Help.GetCellColor picks the Up or Down entry of the active theme.
	/// </summary>
	public static Color LightThemeUpCell 	= new Color(0.901f, 0.921f, 1.0f);
	
	public static Color DarkThemeDownCell 	= new Color(0.215f, 0.270f, 0.337f);
	public static Color LightThemeDownCell 	= new Color(0.972f, 0.980f, 0.996f);
	
	// Strokes
	public static Color DarkStroke 	= new Color(0.1098f, 0.1529f, 0.2078f);
	/// <summary>
	/// Returned by Help.GetStrokeColor.
	/// </summary>
	public static Color LightStroke 	= new Color(0.796f, 0.827f, 0.937f);

    /// <summary>
    /// The tutorial tints share alpha 0.6.
    /// </summary>
    public static Color TutorBlue   = new Color(0, 0.353f, 1, 0.6f);
    public static Color TutorGreen  = new Color(0.055f, 0.768f, 0, 0.6f);
    public static Color TutorViolet = new Color(0.361f, 0, 0.768f, 0.6f);
    public static Color TutorPink   = new Color(0.768f, 0, 0.345f, 0.6f);
}

/// <summary>
/// Resource paths for music and sound effects.
/// </summary>
public static class Audio
{
    public const string MenuTheme = "Audio/Music/color6_menu_theme";
    public const string GameplayTheme = "Audio/Music/color6_game_theme";

    public const string CrystallPlaceSfx = "Audio/Sfx/crystal_place";
    /// <summary>
    /// UnityEngine.Random.Range with ints excludes the upper bound, so each read yields a suffix of
    /// 1, 2 or 3, e.g. crystal_flip2; keep the string if one call needs the same name twice.
    /// </summary>
    public static string CrystallTurnSfx { get { return "Audio/Sfx/crystal_flip" + UnityEngine.Random.Range(1, 4); } }
    public static string HexAssembled { get { return "Audio/Sfx/hex_assembled_" + UnityEngine.Random.Range(1, 4); } }
    public const string FieldAppearSfx = "Audio/Sfx/field_appear";
    public const string SkipPressedSfx = "Audio/Sfx/skip_pressed";
    public const string SomethigWrongSfx = "Audio/Sfx/smth_wrong";
    public const string UIButtonSfx = "Audio/Sfx/ui_button";
    public const string UIWindowInSfx = "Audio/Sfx/ui_window_in";
    public const string UIWindowOutSfx = "Audio/Sfx/ui_window_out";

}
