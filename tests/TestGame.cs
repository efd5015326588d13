using System;
using System.IO;
using Xunit;

/// <summary>
/// A game run from the start in a folder of its own (PlayerPrefs file, expansion file in place),
/// driven by the example's commands; the scene stays up after the run for the test to look at.
/// </summary>
public class TestGame : IDisposable
{
    protected readonly string m_Folder = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));

    public TestGame()
    {
        Directory.CreateDirectory(Path.Combine(m_Folder, "obb"));
        File.WriteAllText(Path.Combine(m_Folder, "obb", "main.1.com.example.game.obb"), "");
        Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(m_Folder, "playerprefs.json"));
        Environment.SetEnvironmentVariable("OBB_DIR", Path.Combine(m_Folder, "obb"));
        Environment.SetEnvironmentVariable("LC_ALL", "en_GB.UTF-8");
        Environment.SetEnvironmentVariable("DEVICE_MUSIC", null);
        LucidStaticUtils.SetIsDeviceMusicPlayingDirty();
    }

    public void Dispose() { Directory.Delete(m_Folder, true); }

    /// <summary>Runs the commands from the start; returns the printed lines.</summary>
    protected static string[] Run(string commands)
    {
        var output = new StringWriter();
        new CommandRunner(output).Run(new StringReader(commands));
        return output.ToString().Split('\n');
    }

    /// <summary>The index of the first line holding the text; fails when there is none.</summary>
    protected static int Line(string[] lines, string text)
    {
        int i = Array.FindIndex(lines, l => l.Contains(text));
        Assert.True(i >= 0, "missing: " + text + "\n" + string.Join("\n", lines));
        return i;
    }
}
