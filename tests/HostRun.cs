using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Runs the host program the way a user does: a command script in, what it prints out, with a data
/// folder of its own.
/// </summary>
public sealed class HostRun : IDisposable
{
    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "hexgame-" + Guid.NewGuid().ToString("N"));

    public HostRun()
    {
        Directory.CreateDirectory(DataPath);
    }

    /// <summary>
    /// Runs the script in a fresh host on this data folder and returns what it printed.
    /// </summary>
    public string Play(params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\" --data \"" + DataPath + "\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        using (var process = Process.Start(start))
        {
            var error = process.StandardError.ReadToEndAsync();
            process.StandardInput.Write(string.Join("\n", commands) + "\n");
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output + error.Result;
        }
    }

    public void Dispose()
    {
        Directory.Delete(DataPath, true);
    }
}
