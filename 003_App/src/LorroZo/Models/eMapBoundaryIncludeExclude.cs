/*
 * Says whether a map boundary includes or excludes; Include is zero.
 */
using System.Windows;
using System.Windows.Controls;

namespace LorroZo.Models
{
    public enum eMapBoundaryIncludeExclude
    {
        Include = 0,
        Exclude = 1,
    }
}
