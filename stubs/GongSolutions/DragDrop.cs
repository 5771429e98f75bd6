// Stands in for GongSolutions.Wpf.DragDrop: the attached properties that make an element a drag
// source or a drop target. A drag carries a DragInfo: the item pressed (the data context of the
// element under the mouse) and a list's selected items. A drop target hands each drag over it and
// the drop to its handler, or to its data context when that is a drop target.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GongSolutions.Wpf.DragDrop
{
    public static class DragDrop
    {
        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached("IsDragSource",
            typeof(bool), typeof(DragDrop), new UIPropertyMetadata(false, OnIsDragSourceChanged));

        public static readonly DependencyProperty DragHandlerProperty = DependencyProperty.RegisterAttached("DragHandler",
            typeof(IDragSource), typeof(DragDrop));

        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached("IsDropTarget",
            typeof(bool), typeof(DragDrop), new UIPropertyMetadata(false, OnIsDropTargetChanged));

        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached("DropHandler",
            typeof(IDropTarget), typeof(DragDrop));

        private static Point? dragStart;
        private static DragInfo pressed;

        public static bool GetIsDragSource(UIElement target) => (bool)target.GetValue(IsDragSourceProperty);

        public static void SetIsDragSource(UIElement target, bool value) => target.SetValue(IsDragSourceProperty, value);

        public static IDragSource GetDragHandler(UIElement target) => (IDragSource)target.GetValue(DragHandlerProperty);

        public static void SetDragHandler(UIElement target, IDragSource value) => target.SetValue(DragHandlerProperty, value);

        public static bool GetIsDropTarget(UIElement target) => (bool)target.GetValue(IsDropTargetProperty);

        public static void SetIsDropTarget(UIElement target, bool value) => target.SetValue(IsDropTargetProperty, value);

        public static IDropTarget GetDropHandler(UIElement target) => (IDropTarget)target.GetValue(DropHandlerProperty);

        public static void SetDropHandler(UIElement target, IDropTarget value) => target.SetValue(DropHandlerProperty, value);

        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.PreviewMouseLeftButtonDown -= OnSourceMouseDown;
            element.PreviewMouseMove -= OnSourceMouseMove;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += OnSourceMouseDown;
                element.PreviewMouseMove += OnSourceMouseMove;
            }
        }

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.AllowDrop = (bool)e.NewValue;
            element.DragOver -= OnTargetDragOver;
            element.Drop -= OnTargetDrop;
            if ((bool)e.NewValue)
            {
                element.DragOver += OnTargetDragOver;
                element.Drop += OnTargetDrop;
            }
        }

        private static void OnSourceMouseDown(object sender, MouseButtonEventArgs e)
        {
            dragStart = e.GetPosition((IInputElement)sender);
            pressed = new DragInfo
            {
                SourceItem = (e.OriginalSource as FrameworkElement)?.DataContext,
                SourceItems = (sender as ListBox)?.SelectedItems ?? new object[0]
            };
        }

        /// <summary>
        /// The drag starts once the mouse has moved the system's drag distance with the button held.
        /// </summary>
        private static void OnSourceMouseMove(object sender, MouseEventArgs e)
        {
            if (dragStart == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            var moved = e.GetPosition((IInputElement)sender) - dragStart.Value;
            if (System.Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance &&
                System.Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            dragStart = null;
            var info = pressed;
            var handler = GetDragHandler((UIElement)sender) ?? (sender as FrameworkElement)?.DataContext as IDragSource;
            if (handler == null)
            {
                new DefaultDragHandler().StartDrag(info);
                info.Data = info.SourceItem;
            }
            else if (handler.CanStartDrag(info))
            {
                handler.StartDrag(info);
            }
            if (info.Data == null || info.Effects == DragDropEffects.None)
            {
                return;
            }
            if (System.Windows.DragDrop.DoDragDrop((DependencyObject)sender, new DataObject(typeof(DragInfo), info), info.Effects) == DragDropEffects.None)
            {
                handler?.DragCancelled();
            }
        }

        private static DropInfo OfferDrop(object sender, DragEventArgs e, out IDropTarget handler)
        {
            var dragInfo = e.Data.GetData(typeof(DragInfo)) as DragInfo;
            var info = new DropInfo
            {
                DragInfo = dragInfo,
                Data = dragInfo?.Data,
                TargetItem = (e.OriginalSource as FrameworkElement)?.DataContext,
                VisualTargetItem = e.OriginalSource as UIElement
            };
            handler = GetDropHandler((UIElement)sender) ?? (sender as FrameworkElement)?.DataContext as IDropTarget;
            handler?.DragOver(info);
            e.Effects = info.Effects;
            e.Handled = true;
            return info;
        }

        private static void OnTargetDragOver(object sender, DragEventArgs e)
        {
            OfferDrop(sender, e, out _);
        }

        private static void OnTargetDrop(object sender, DragEventArgs e)
        {
            var info = OfferDrop(sender, e, out var handler);
            if (info.Effects != DragDropEffects.None)
            {
                handler.Drop(info);
            }
        }
    }
}
