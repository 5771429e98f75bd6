using System.IO;
using System.Reflection;

/// <summary>
/// helper class for getting embeded resource streams
/// </summary>
public class ResourceReader
{
    public ResourceReader()
    {
      
    }

    /// <summary>
    /// Gets the string contents of a embeded resource 
    /// </summary>
    /// <param name="name">the name of resource - FQN</param>
    /// <returns>the file resource contents</returns>
    public static string ReadEmbeddedResource(string name)
    {
        var textStreamReader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(name));
        return textStreamReader.ReadToEnd();
    }
}
