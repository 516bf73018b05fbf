using System;
using System.Text.Json;
using Facebook.Unity;

/// <summary>
/// Reads a Facebook SDK result: whether it succeeded, the error text and what kind of error it
/// is. A missing (null) result counts as a failure. Cancellation is not an error here; callers
/// check IResult.Cancelled themselves.
/// </summary>
public class FBResultParser
{
    /// <summary>
    /// Graph API error code of an expired or invalid access token (OAuthException).
    /// </summary>
    private const int ACCESS_TOKEN_ERROR_CODE = 190;

    /// <summary>
    /// True when there is a result and it carries no error.
    /// </summary>
    public bool Success
    {
        get;
        private set;
    }

    /// <summary>
    /// The error text; empty on success (a short note when the user cancelled).
    /// </summary>
    public string ErrorMessage
    {
        get;
        private set;
    }

    /// <summary>
    /// What kind of error the result reports; None on success.
    /// </summary>
    public FBErrorKind ErrorKind
    {
        get;
        private set;
    }

    public FBResultParser(IResult result)
    {
        Success = false;
        ErrorMessage = string.Empty;
        ErrorKind = FBErrorKind.Other;

        if (result == null)
        {
            ErrorMessage = "Facebook: no result";
            return;
        }

        // The Graph answer may carry an error object even where Error is empty, so both are read.
        int? code;
        string graphMessage;
        ReadGraphError(result.RawResult, out code, out graphMessage);

        string error = !String.IsNullOrEmpty(result.Error) ? result.Error : graphMessage;
        if (String.IsNullOrEmpty(error) && !code.HasValue)
        {
            Success = true;
            ErrorKind = FBErrorKind.None;
            if (result.Cancelled)
            {
                ErrorMessage = "Facebook: cancelled by the user";
            }
            return;
        }

        ErrorMessage = !String.IsNullOrEmpty(error) ? error : String.Format("Facebook: error code {0}", code.Value);
        ErrorKind = code == ACCESS_TOKEN_ERROR_CODE ? FBErrorKind.AccessTokenExpiration : FBErrorKind.Other;
    }

    /// <summary>
    /// Finds a Graph error object, {"error":{"message":"...","code":190,...}}, in the raw answer.
    /// Code and message stay null when there is none or the answer is not JSON.
    /// </summary>
    private static void ReadGraphError(string rawResult, out int? code, out string message)
    {
        code = null;
        message = null;

        if (String.IsNullOrEmpty(rawResult))
        {
            return;
        }

        try
        {
            using (JsonDocument document = JsonDocument.Parse(rawResult))
            {
                JsonElement error;
                if (document.RootElement.ValueKind != JsonValueKind.Object
                    || !document.RootElement.TryGetProperty("error", out error)
                    || error.ValueKind != JsonValueKind.Object)
                {
                    return;
                }

                JsonElement element;
                int number;
                if (error.TryGetProperty("code", out element) && element.ValueKind == JsonValueKind.Number && element.TryGetInt32(out number))
                {
                    code = number;
                }
                if (error.TryGetProperty("message", out element) && element.ValueKind == JsonValueKind.String)
                {
                    message = element.GetString();
                }
                if (!code.HasValue && message == null)
                {
                    // An error object without a usable code or message is still an error.
                    message = error.GetRawText();
                }
            }
        }
        catch (JsonException)
        {
            // Not JSON (a picture answer, for example): no Graph error in it.
        }
    }
}
