using MotorSimulator.Configs;
using MotorSimulator.ViewModels;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace MotorSimulator.Views;

/// <summary>
/// MainWindow.xaml에 대한 상호 작용 논리
/// </summary>
public partial class MainWindow : Window
{
    #region Fields
    DateTime _lastClickTime = DateTime.MinValue;
    #endregion

    #region Constructor
    public MainWindow()
    {
        InitializeComponent();

        // The DataContext may already be set when the window is built, so the log hook is made
        // here as well as on later changes.
        if (DataContext is MainWindowViewModel vm)
            vm.Logs.CollectionChanged += OnLogsChanged;

        DataContextChanged += OnDataContextChanged;
    }

    /// <summary>
    /// Moves the log subscription from the old view model to the new one, so a replaced context
    /// stops driving this window's scrolling.
    /// </summary>
    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is MainWindowViewModel oldVm)
            oldVm.Logs.CollectionChanged -= OnLogsChanged;

        if (e.NewValue is MainWindowViewModel newVm)
            newVm.Logs.CollectionChanged += OnLogsChanged;
    }
    
    private void OnLogsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (LogListBox.Items.Count > 0)
        {
            // 마지막 항목으로 스크롤 이동
            LogListBox.ScrollIntoView(LogListBox.Items[LogListBox.Items.Count - 1]);
        }
    }
    #endregion

    #region Event Handlers
    /// <summary>
    /// The serial port is opened only once the window has loaded, and the saved window position is
    /// restored after that.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        ((MainWindowViewModel)DataContext).LazyInitialize();

        Config.Inst.App.Pos.RestoreWindowState(this);
    }

    /// <summary>
    /// The serial link is closed before the window position and the config are saved.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);

        ((MainWindowViewModel)DataContext).Close();

        Config.Inst.App.Pos.SaveWindowState(this);
        Config.Inst.Save();
    }

    // 타이틀 바 드래그로 창 이동
    private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.LeftButton == MouseButtonState.Pressed)
        {
            this.DragMove();
        }
    }

    /// <summary>
    /// Two clicks within the system double-click time toggle maximize; otherwise a left press drags
    /// the window. Example: with a 500 ms setting, a click 300 ms after the last one maximizes.
    /// A pair that toggled is forgotten, so a third quick click starts a new pair.
    /// </summary>
    private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        DateTime now = DateTime.Now;
        TimeSpan timeSinceLastClick = now - _lastClickTime;
        _lastClickTime = now;

        if (timeSinceLastClick.TotalMilliseconds <= System.Windows.Forms.SystemInformation.DoubleClickTime)
        {
            var vm = this.DataContext as MainWindowViewModel;

            if (vm is not null && vm.TitleBarCommand.CanExecute("MAXIMIZE"))
            {
                vm.TitleBarCommand.Execute("MAXIMIZE");
            }
            _lastClickTime = DateTime.MinValue;
            return;
        }

        if (e.ChangedButton == MouseButton.Left)
        {
            var window = Window.GetWindow(this);
            window?.DragMove();
        }
    }
    #endregion
}
