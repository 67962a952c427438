using System.IO;

/// <summary>
/// Writes the files that the tests read, each in a fresh folder.
/// </summary>
static class TestFiles
{
    public static string Write(string name, string text)
    {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, name);
        File.WriteAllText(path, text);
        return path;
    }
}
