/// <summary>
/// What kind of failure a Facebook SDK result reports.
/// </summary>
public enum FBErrorKind
{
    /// <summary>
    /// No error.
    /// </summary>
    None,

    /// <summary>
    /// The access token has expired or is no longer valid (Graph API error code 190); refreshing
    /// the token and asking again may succeed.
    /// </summary>
    AccessTokenExpiration,

    /// <summary>
    /// Any other failure, a missing result included.
    /// </summary>
    Other
}
