/*
 * Holds a window's position, size and WindowState as plain serializable values, so they can be
 * saved and put back.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace LorroZo
{
    [Serializable]
    public class ApplicationWindowState
    {
        public ApplicationWindowState()
        {

        }
        
        public double X { get; set; }
        public double Y { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public WindowState WindowState { get; set; }

    }
}
