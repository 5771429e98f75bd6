/*
 * Declares a Direct3D drawing contract that is reset and rendered with timing arguments, extended
 * by an input contract receiving WPF mouse and keyboard events together with the source element.
 */
using System.Windows;
using System.Windows.Input;
using LorroZo.SharpDX.WPF;

namespace LorroZo.SharpDX.WPF
{
    public interface IDirect3D
    {
        void Reset(TimingEventArgs args);
        void Render(TimingEventArgs args);
    }
}

public interface IDirect3DInput : IDirect3D
{
    void OnMouseDown(UIElement element, MouseButtonEventArgs e);
    void OnMouseMove(UIElement element, MouseEventArgs e);
    void OnMouseUp(UIElement element, MouseButtonEventArgs e);
    void OnMouseWheel(UIElement element, MouseWheelEventArgs e);
    void OnKeyDown(UIElement element, KeyEventArgs e);
    void OnKeyUp(UIElement element, KeyEventArgs e);
}
