/*
 * Backs the main window: it exposes bound text, log and dropped-file collections plus commands,
 * and routes file and string actions to the singleton SerialManager, which it resolves from the
 * service provider each time one is needed. LazyInitialize, called once the window has loaded,
 * wires the manager's logger and received-string event and opens the port; Close shuts the port.
 * The class also acts as the manager's ILogger with a bounded, timestamped log, and drives a timed
 * toast and the title-bar buttons.
 */
using MotorSimulator.Configs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MotorSimulator.Helpers;
using MotorSimulator.Logs;
using MotorSimulator.Managers;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Extensions.DependencyInjection;

namespace MotorSimulator.ViewModels;

internal class MainWindowViewModel : ObservableObject, ILogger
{
    #region Fields
    // 프로그램 체계 UI
    private string _maximizeIconIndex = "1";
    private string _recvString;
    private string _title;
    private string _info;
    private ObservableCollection<string> _droppedFiles;
    private ObservableCollection<string> _logs;

    /// <summary>
    /// The container supplies itself here, so managers are fetched on demand rather than injected.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;
    private readonly object _logLock = new object();
    #endregion

    #region Properties
    public string RecvString { get => _recvString; set => SetProperty(ref _recvString, value); }
    public string Title { get => _title; set => SetProperty(ref _title, value); }
    public string Info { get => _info; set => SetProperty(ref _info, value); }
    public ObservableCollection<string> DroppedFiles { get => _droppedFiles; set => SetProperty(ref _droppedFiles, value); }
    public ObservableCollection<string> Logs { get => _logs; set => SetProperty(ref _logs, value); }

    public IRelayCommand FileCommand { get; set; }
    public IRelayCommand CopyStringCommand { get; set; }
    public IRelayCommand SendStringCommand { get; set; }
    public IRelayCommand ClearStringCommand { get; set; }
    #endregion

    #region Methods

    #region File
    /// <summary>
    /// Matching ignores case; any value other than send or stop does nothing.
    /// </summary>
    private void FileCommand_Function(string para)
    {
        switch (para.ToLower())
        {
            case "send":
                SendFile();
                break;
            case "stop":
                StopSendFile();
                break;
        }
    }

    /// <summary>
    /// Only the first dropped path is handed to the serial manager; with no dropped file, a toast
    /// appears for 2400 ms instead.
    /// </summary>
    private void SendFile()
    {
        var serialManager = _serviceProvider.GetRequiredService<SerialManager>();

        if (DroppedFiles.Count > 0)
        {
            string file = DroppedFiles[0];

            serialManager.Send(file);
        }
        else
        {
            ShowMessage("No file", 2400);
        }
    }

    private void StopSendFile()
    {
        var serialManager = _serviceProvider.GetRequiredService<SerialManager>();

        serialManager.Stop();
    }
    #endregion

    #region String
    private void SendStringCommand_Function(RichTextBox rtb)
    {
        if (rtb == null) return;

        // 1) 내부 문자열 읽기
        TextRange range = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);

        // 2) 암호화
        int keyIndex = new Random().Next(0, 10);
        // Random.Next(0, 10) excludes its upper bound, so the key index is 0 to 9; the text is
        // AES-encrypted with that index first, and the result is then passed through TripleDES.
        var encryptedString = TripleDESEncryptionHelper.Encrypt(AesEncryptionHelper.Encrypt(range.Text, keyIndex));
        Log(string.Format("[S] Key: {0}, Length: {1}", keyIndex, encryptedString.Length));

        // 3) 전송
        var serialManager = _serviceProvider.GetRequiredService<SerialManager>();
        // The key index is sent along with the ciphertext, because the random choice is kept
        // nowhere else.
        serialManager.SendString(encryptedString, keyIndex);
    }

    /// <summary>
    /// Copies the plain text of the editor, not the received string, to the clipboard.
    /// </summary>
    public void CopyStringCommand_Function(RichTextBox richTextBox)
    {
        if (richTextBox == null) return;

        TextRange range = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
        Clipboard.SetText(range.Text);
    }

    /// <summary>
    /// Clears the received-text property; the RichTextBox argument is only checked for null.
    /// </summary>
    public void ClearStringCommand_Function(RichTextBox richTextBox)
    {
        if (richTextBox == null) return;

        RecvString = "";
    }
    #endregion

    #endregion

    #region Constructor
    public MainWindowViewModel(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;

        // The folders are created relative to the current working directory, and CreateDirectory
        // does nothing when they already exist.
        CreateEssentialFolders();

        // 기본 UI 초기화
        Title = "MotorSimulator";

        Logs = new ObservableCollection<string>();
        DroppedFiles = new ObservableCollection<string>();

        _appMessageTimer = new DispatcherTimer();
        _appMessageTimer.Interval = TimeSpan.FromMilliseconds(Tick_100);
        _appMessageTimer.Tick += AppMessageTimer_Tick;

        TitleBarCommand = new RelayCommand<string>(TitleBarCommand_Function);
        FileCommand = new RelayCommand<string>(FileCommand_Function);
        SendStringCommand = new RelayCommand<RichTextBox>(SendStringCommand_Function);
        CopyStringCommand = new RelayCommand<RichTextBox>(CopyStringCommand_Function);
        ClearStringCommand = new RelayCommand<RichTextBox>(ClearStringCommand_Function);
    }

    private void CreateEssentialFolders()
    {
        Directory.CreateDirectory("Configs");
        Directory.CreateDirectory("Backups");
    }

    /// <summary>
    /// Runs after construction so that the manager gets this view model as its logger before the
    /// port opens; any exception is shown as a toast.
    /// </summary>
    public void LazyInitialize()
    {
        try
        {
            var serialManager = _serviceProvider.GetRequiredService<SerialManager>();
            serialManager.SetLogger(this);
            // Received text replaces RecvString as a whole rather than being appended to it.
            serialManager.StringReceived += s => RecvString = s;

            if (serialManager.Open())
                Info = $"{Config.Inst.App.Port} / {Config.Inst.App.BaudRate} open success";
            else
                Info = $"{Config.Inst.App.Port} / {Config.Inst.App.BaudRate} open failed";
            Log(Info);
        }
        catch (Exception ex)
        {
            ShowMessage(ex.Message);
        }
    }

    public void Close()
    {
        _serviceProvider.GetRequiredService<SerialManager>().Close();
    }
    #endregion

    #region MainWindow_Core
    /// <summary>
    /// Formats a time-of-day stamp down to milliseconds, then adds the line on the UI thread
    /// through Dispatcher.Invoke, so it can be called from other threads and blocks until the add
    /// completes. Only the last 100 lines are kept: adding a 101st entry removes the oldest.
    /// </summary>
    public void Log(string msg)
    {
        var time = DateTime.Now;
        string timeStr = $"{time.Hour:D2}:{time.Minute:D2}:{time.Second:D2}.{time.Millisecond:D3}";
        string fullMsg = $"[{timeStr}] {msg}";

        Application.Current.Dispatcher.Invoke(() =>
        {
            lock (_logLock)
            {
                Logs.Add(fullMsg);

                if (Logs.Count > 100)
                {
                    Logs.RemoveAt(0);
                }
            }
        });
    }

    public string MaximizeIconIndex
    {
        get => _maximizeIconIndex;
        set => SetProperty(ref _maximizeIconIndex, value);
    }

    private ICommand titleBarCommand;
    public ICommand TitleBarCommand
    {
        get => titleBarCommand;
        set => titleBarCommand = value;
    }

    /// <summary>
    /// The window-state commands act on Application.Current.MainWindow; matching ignores case, so
    /// the window's MAXIMIZE call reaches the maximize branch.
    /// </summary>
    private void TitleBarCommand_Function(string para)
    {
        switch (para.ToLower())
        {
            case "minimize":
                Application.Current.MainWindow.Show(); // 강제로 보이기
                Application.Current.MainWindow.WindowState = WindowState.Minimized;
                break;

            case "maximize":
                // MaximizeIconIndex doubles as the toggle state: 1 means normal, so the next press
                // maximizes and sets 2, and a press at 2 restores normal.
                if (MaximizeIconIndex == "1")
                {
                    MaximizeIconIndex = "2";
                    Application.Current.MainWindow.Show(); // 강제로 보이기
                    Application.Current.MainWindow.WindowState = WindowState.Maximized;
                }
                else
                {
                    MaximizeIconIndex = "1";
                    Application.Current.MainWindow.Show(); // 강제로 보이기
                    Application.Current.MainWindow.WindowState = WindowState.Normal;
                }
                break;

            // Shutdown runs only after the user confirms with Yes.
            case "close":
                if (MessageBox.Show(
                    "MotorSimulator 프로그램을 종료하시겠습니까?",
                    Title,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Application.Current.Shutdown();
                }
                break;
        }
    }
    #endregion

    #region Toast Message
    private DispatcherTimer _appMessageTimer;
    private string _appMessage;
    private Visibility _appMessageVisibility = Visibility.Collapsed;
    private const int Tick_100 = 100; // 100ms
    private int _curTick = 0;
    private int _maxTick = 0;

    public string AppMessage { get => _appMessage; set => SetProperty(ref _appMessage, value); }
    public Visibility AppMessageVisibility { get => _appMessageVisibility; set => SetProperty(ref _appMessageVisibility, value); }

    /// <summary>
    /// Counts elapsed time in 100 ms steps and hides the toast once the count reaches the TTL.
    /// Example: a ttl of 2400 needs 24 ticks to reach 2400, and the 25th tick hides the toast,
    /// about 2.5 seconds after it appeared.
    /// </summary>
    private void AppMessageTimer_Tick(object sender, EventArgs e)
    {
        if (_maxTick <= _curTick)
        {
            AppMessageVisibility = Visibility.Collapsed;
            _curTick = 0;

            this._appMessageTimer.Stop();
        }
        else
            _curTick += Tick_100;
    }

    /// <summary>
    /// Calling again while a toast is visible replaces its text and restarts the count with the new
    /// TTL.
    /// </summary>
    public void ShowMessage(string msg, int ttl = 2400)
    {
        AppMessage = msg;
        AppMessageVisibility = Visibility.Visible;
        _curTick = 0;
        _maxTick = ttl;

        _appMessageTimer.Start();
    }
    #endregion
}
