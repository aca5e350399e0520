/*
 * Lets a UI element accept files dragged from the shell and hands their paths to the main view
 * model. The drag-over handler offers a copy only for file drops, and the drop handler replaces
 * the view model's DroppedFiles with the new paths.
 */
using Microsoft.Xaml.Behaviors;
using MotorSimulator.ViewModels;
using System.Windows;

namespace MotorSimulator.Behaviors;

public class FileDropBehavior : Behavior<UIElement>
{
    protected override void OnAttached()
    {
        AssociatedObject.PreviewDragOver += OnPreviewDragOver;
        AssociatedObject.Drop += OnDrop;
    }

    protected override void OnDetaching()
    {
        AssociatedObject.PreviewDragOver -= OnPreviewDragOver;
        AssociatedObject.Drop -= OnDrop;
    }

    private void OnPreviewDragOver(object sender, DragEventArgs e)
    {
        if (e.Data.GetDataPresent(DataFormats.FileDrop))
            e.Effects = DragDropEffects.Copy;
        else
            e.Effects = DragDropEffects.None;

        e.Handled = true;
    }

    private void OnDrop(object sender, DragEventArgs e)
    {
        if (e.Data.GetDataPresent(DataFormats.FileDrop))
        {
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

            if (AssociatedObject is FrameworkElement fe && fe.DataContext is MainWindowViewModel vm)
            {
                // Clearing first means each drop replaces the earlier list rather than adding to
                // it; SendFile uses only the first entry.
                vm.DroppedFiles.Clear();

                // 드롭된 파일에 대한 처리
                foreach (var f in files)
                {
                    vm.DroppedFiles.Add(f);
                }
            }
        }
    }
}
