// Stand-in for the WPF drag-drop library: drop-target contract, drop information, and the attached properties that make a list a drag source and a drop target.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LightingStudio.WPF.DragDrop
{
    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);
        void Drop(IDropInfo dropInfo);
    }

    public interface IDropInfo
    {
        object Data { get; }
        object TargetItem { get; }
        DragDropEffects Effects { get; set; }
        string DropTargetAdorner { get; set; }
    }

    public static class DropTargetAdorners
    {
        public const string Insert = "Insert";
    }

    public class DropInfo : IDropInfo
    {
        public object Data { get; set; }
        public object TargetItem { get; set; }
        public DragDropEffects Effects { get; set; }
        public string DropTargetAdorner { get; set; }
    }

    public static class DragDrop
    {
        private const string Format = "LightingStudio.WPF.DragDrop.Item";

        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, IsDragSourceChanged));
        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, IsDropTargetChanged));
        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached("DropHandler", typeof(IDropTarget), typeof(DragDrop));
        private static readonly DependencyProperty DragStartProperty = DependencyProperty.RegisterAttached("DragStart", typeof(Point?), typeof(DragDrop));

        public static bool GetIsDragSource(DependencyObject d) { return (bool)d.GetValue(IsDragSourceProperty); }
        public static void SetIsDragSource(DependencyObject d, bool value) { d.SetValue(IsDragSourceProperty, value); }
        public static bool GetIsDropTarget(DependencyObject d) { return (bool)d.GetValue(IsDropTargetProperty); }
        public static void SetIsDropTarget(DependencyObject d, bool value) { d.SetValue(IsDropTargetProperty, value); }
        public static IDropTarget GetDropHandler(DependencyObject d) { return (IDropTarget)d.GetValue(DropHandlerProperty); }
        public static void SetDropHandler(DependencyObject d, IDropTarget value) { d.SetValue(DropHandlerProperty, value); }

        private static void IsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ItemsControl list = d as ItemsControl;
            if (list == null)
                return;
            list.PreviewMouseLeftButtonDown -= SourceMouseDown;
            list.PreviewMouseMove -= SourceMouseMove;
            if ((bool)e.NewValue)
            {
                list.PreviewMouseLeftButtonDown += SourceMouseDown;
                list.PreviewMouseMove += SourceMouseMove;
            }
        }

        private static void IsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ItemsControl list = d as ItemsControl;
            if (list == null)
                return;
            list.AllowDrop = (bool)e.NewValue;
            list.DragOver -= TargetDragOver;
            list.Drop -= TargetDrop;
            if ((bool)e.NewValue)
            {
                list.DragOver += TargetDragOver;
                list.Drop += TargetDrop;
            }
        }

        private static void SourceMouseDown(object sender, MouseButtonEventArgs e)
        {
            ItemsControl list = (ItemsControl)sender;
            list.SetValue(DragStartProperty, ItemUnder(list, e.OriginalSource) != null ? e.GetPosition(list) : (Point?)null);
        }

        /// <summary>
        /// Starts the drag of the pressed item once the pointer has moved the system's drag distance.
        /// </summary>
        private static void SourceMouseMove(object sender, MouseEventArgs e)
        {
            ItemsControl list = (ItemsControl)sender;
            Point? start = (Point?)list.GetValue(DragStartProperty);
            if (start == null || e.LeftButton != MouseButtonState.Pressed)
                return;
            Vector moved = e.GetPosition(list) - start.Value;
            if (System.Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && System.Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            object item = ItemUnder(list, e.OriginalSource);
            list.SetValue(DragStartProperty, null);
            if (item != null)
                System.Windows.DragDrop.DoDragDrop(list, new DataObject(Format, item), DragDropEffects.Move);
        }

        private static void TargetDragOver(object sender, DragEventArgs e)
        {
            DropInfo info = Handle(sender, e, (handler, dropInfo) => handler.DragOver(dropInfo));
            e.Effects = info == null ? DragDropEffects.None : info.Effects;
            e.Handled = true;
        }

        private static void TargetDrop(object sender, DragEventArgs e)
        {
            Handle(sender, e, (handler, dropInfo) => handler.Drop(dropInfo));
            e.Handled = true;
        }

        /// <summary>
        /// Builds the drop information (dragged item, item under the pointer) and hands it to the
        /// list's drop handler; null when the list has no handler.
        /// </summary>
        private static DropInfo Handle(object sender, DragEventArgs e, System.Action<IDropTarget, DropInfo> call)
        {
            ItemsControl list = (ItemsControl)sender;
            IDropTarget handler = GetDropHandler(list);
            if (handler == null)
                return null;
            DropInfo info = new DropInfo
            {
                Data = e.Data.GetDataPresent(Format) ? e.Data.GetData(Format) : null,
                TargetItem = ItemUnder(list, e.OriginalSource),
                Effects = DragDropEffects.None
            };
            call(handler, info);
            return info;
        }

        private static object ItemUnder(ItemsControl list, object source)
        {
            DependencyObject container = source is DependencyObject element ? ItemsControl.ContainerFromElement(list, element) : null;
            return container == null ? null : list.ItemContainerGenerator.ItemFromContainer(container);
        }
    }
}
