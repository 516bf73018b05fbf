using System;
using System.IO;
using Xunit;

/// <summary>
/// The game booted once inside the test process, for rule tests that call the classes directly and
/// for a test's own calls into a stand-in. Every test that uses it is in the "game" collection, so
/// they run one at a time.
/// </summary>
public sealed class GameInProcess : IDisposable
{
    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "hexgame-" + Guid.NewGuid().ToString("N"));

    public GameInProcess()
    {
        Program.Boot(DataPath);
    }

    /// <summary>
    /// Runs host commands on the booted game and returns what they printed.
    /// </summary>
    public string Play(params string[] commands)
    {
        var saved = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            foreach (var command in commands)
            {
                Program.Execute(command);
            }
        }
        finally
        {
            Console.SetOut(saved);
        }
        return output.ToString();
    }

    public void Dispose()
    {
        Directory.Delete(DataPath, true);
    }
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<GameInProcess>
{
}
