/// <summary>
/// Answer a dialog closes with. Ok and Success are other names of Positive.
/// </summary>
public enum DialogResult
{
    Cancel,
    Positive,
    Negative,
    Ok = Positive,
    Success = Positive
}

/// <summary>
/// Direction of a piece; each step up is a turn of 60 degrees clockwise.
/// </summary>
public enum FigureDirection
{
    Up,
    UpRight,
    DownRight,
    Down,
    DownLeft,
    UpLeft
}

/// <summary>
/// Colour of a piece; None stands at index 4 and is never rolled.
/// </summary>
public enum FigureColor
{
    Red,
    Green,
    Blue,
    Yellow,
    None,
    Magenta,
    Cyan,
    Violet
}

/// <summary>
/// State of a field cell.
/// </summary>
public enum CellType
{
    Free,
    Full,
    Inactive
}

/// <summary>
/// Which way a triangle cell points.
/// </summary>
public enum CellOrientation
{
    Up,
    Down
}

/// <summary>
/// Why a level ended.
/// </summary>
public enum FailReason
{
    TimeOut,
    BackButton,
    Other
}

/// <summary>
/// Handler of a list's selection change.
/// </summary>
public delegate void ListHandler(KGUI item, int index);
