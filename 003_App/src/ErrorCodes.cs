namespace LorroZo
{
    /// <summary>
    /// The exit codes of the console exporter.
    /// </summary>
    public enum ErrorCodes
    {
        SUCCESS = 0,
        CORRUPTED_DEPENDENCIES = 1,
        FILE_NOT_FOUND = 2,
        UNKNOWN_ERROR = 3
    }
}
