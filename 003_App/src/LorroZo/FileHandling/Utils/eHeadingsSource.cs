/*
 * Lists heading sources; None is zero and so the default value.
 */
namespace LorroZo.FileHandling.Utils
{
    public enum eHeadingsSource { None, Heading, Altitude, LogFile }
}
