using LorroZo.Models;

#nullable disable

/// <summary>
/// A map document that ExportImageViewModel renders: its name and the project whose depth grid sets
/// the image size.
/// </summary>
public interface IMapDocument
{
  string Name { get; }

  Project Model { get; }
}
