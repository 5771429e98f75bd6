using System.IO;

/// <summary>
/// Finds the file that holds a sample's blocks: beside the sonar log first, then where its own
/// name points. Null when neither exists.
/// </summary>
internal static class FileLocator
{
    internal static BlockReader OpenReader(string fileName, string logPath)
    {
        if (string.IsNullOrEmpty(fileName))
            return null;
        if (!string.IsNullOrEmpty(logPath))
        {
            string beside = Path.Combine(Path.GetDirectoryName(logPath) ?? string.Empty, Path.GetFileName(fileName));
            if (File.Exists(beside))
                return new BlockReader(beside);
        }
        return File.Exists(fileName) ? new BlockReader(fileName) : null;
    }
}
