namespace Views
{
    /// <summary>
    /// Marks the document view models whose content can be exported.
    /// </summary>
    public interface IExportable
    {
    }
}
