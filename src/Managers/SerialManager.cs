using MotorSimulator.Configs;
using MotorSimulator.Helpers;
using MotorSimulator.Logs;
using MotorSimulator.Manager;
using System;
using System.IO.Ports;
using System.Text;
using System.Threading.Tasks;
using static MotorSimulator.Defines.Def.String;

namespace MotorSimulator.Managers;

/// <summary>
/// The serial line to the host. Every frame is an ASCII header line and then its payload:
/// "STR,keyIndex,length\n" and the encrypted string, or "FILE,index,count,actualSize\n" and the
/// chunk's 100 bytes.
/// </summary>
class SerialManager
{
    #region Fields
    private ILogger? _logger;
    private readonly FileManager _fileManager;
    private readonly SerialPort _serialPort = new SerialPort();
    private readonly RecvStringManager _recvStringManager = new RecvStringManager();
    private readonly object _writeLock = new object();
    private Task _sendTask = Task.CompletedTask;
    private volatile bool _stopSend;
    #endregion

    #region Events
    /// <summary>
    /// Raised on the port's thread with each received string, decrypted.
    /// </summary>
    public event Action<string>? StringReceived;
    #endregion

    #region Constructor
    public SerialManager(FileManager fileManager)
    {
        _fileManager = fileManager;
        _serialPort.DataReceived += SerialPort_DataReceived;
    }
    #endregion

    #region Methods
    /// <summary>
    /// The FileManager logs through the same logger.
    /// </summary>
    public void SetLogger(ILogger logger)
    {
        _logger = logger;
        _fileManager.SetLogger(logger);
    }

    private void Log(string msg)
    {
        if (_logger is null)
            return;

        _logger.Log(msg);
    }

    /// <summary>
    /// Opens Config.Inst.App.Port at Config.Inst.App.BaudRate; on failure logs why and returns
    /// false.
    /// </summary>
    public bool Open()
    {
        try
        {
            _serialPort.PortName = Config.Inst.App.Port;
            _serialPort.BaudRate = Config.Inst.App.BaudRate;
            _serialPort.Open();
            return true;
        }
        catch (Exception ex)
        {
            Log(ex.Message);
            return false;
        }
    }

    public void Close()
    {
        Stop();
        _serialPort.Close();
    }

    /// <summary>
    /// Reads the file into chunks and sends them on a background loop, chunk 0 (the name) first.
    /// A send still running is left to finish, and this one is dropped.
    /// </summary>
    public void Send(string path)
    {
        if (!_sendTask.IsCompleted)
        {
            Log("File send already running");
            return;
        }

        int count = _fileManager.ReadFile(path);
        if (count == 0)
        {
            Log($"File not sent, 0 chunks: {path}");
            return;
        }

        _stopSend = false;
        _sendTask = Task.Run(() => SendChunks(count));
    }

    private void SendChunks(int count)
    {
        Log($"File send start: {count} chunks");
        try
        {
            for (int idx = 0; ; idx++)
            {
                if (_stopSend)
                {
                    Log($"File send stopped: {idx} of {count} chunks sent");
                    return;
                }

                var chunk = _fileManager.GetChunk(idx);
                WriteFrame($"FILE,{idx},{count},{chunk.ActualSize}\n", chunk.Buffer);

                if (_fileManager.IsLastChunk(idx))
                    break;
            }
            Log($"File send end: {count} chunks sent");
        }
        catch (Exception ex)
        {
            Log($"File send failed: {ex.Message}");
        }
    }

    /// <summary>
    /// The running file send ends before its next chunk.
    /// </summary>
    public void Stop()
    {
        _stopSend = true;
    }

    /// <summary>
    /// Sends the encrypted text, which is Base64 and so plain ASCII, as one frame.
    /// </summary>
    public void SendString(string text, int keyIndex)
    {
        try
        {
            byte[] payload = Encoding.ASCII.GetBytes(text);
            WriteFrame($"STR,{keyIndex},{payload.Length}\n", payload);
        }
        catch (Exception ex)
        {
            Log(ex.Message);
        }
    }

    /// <summary>
    /// One Write under one lock, so frames from the file loop and from SendString never mix.
    /// </summary>
    private void WriteFrame(string header, byte[] payload)
    {
        byte[] headerBytes = Encoding.ASCII.GetBytes(header);
        byte[] frame = new byte[headerBytes.Length + payload.Length];
        headerBytes.CopyTo(frame, 0);
        payload.CopyTo(frame, headerBytes.Length);

        lock (_writeLock)
        {
            _serialPort.Write(frame, 0, frame.Length);
        }
    }

    /// <summary>
    /// The bytes come in pieces of any size; one lock keeps reading and parsing in order.
    /// </summary>
    private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
    {
        lock (_recvStringManager)
        {
            byte[] data = new byte[_serialPort.BytesToRead];
            int size = _serialPort.Read(data, 0, data.Length);

            for (int i = 0; i < size;)
            {
                if (_recvStringManager.WaitMode == WaitMode.Header)
                {
                    char c = (char)data[i++];
                    if (c == '\n')
                        ReadHeader();
                    else
                        _recvStringManager.HeaderString += c;
                }
                else
                {
                    int n = Math.Min(_recvStringManager.RemainSize, size - i);
                    Array.Copy(data, i, _recvStringManager.Buffer, _recvStringManager.Offset, n);
                    _recvStringManager.Offset += n;
                    i += n;

                    if (_recvStringManager.IsCompleted)
                        ReceiveString();
                }
            }
        }
    }

    /// <summary>
    /// "STR,keyIndex,length" starts waiting for the data; any other line is passed over.
    /// </summary>
    private void ReadHeader()
    {
        var parts = _recvStringManager.HeaderString.Split(',');
        _recvStringManager.HeaderString = string.Empty;

        if (parts.Length != 3 || parts[0] != "STR"
            || !int.TryParse(parts[1], out _recvStringManager.KeyIndex)
            || !int.TryParse(parts[2], out _recvStringManager.Length)
            || _recvStringManager.Length <= 0)
            return;

        _recvStringManager.Reset();
        _recvStringManager.WaitMode = WaitMode.Data;
    }

    private void ReceiveString()
    {
        _recvStringManager.WaitMode = WaitMode.Header;
        try
        {
            string text = AesEncryptionHelper.Decrypt(TripleDESEncryptionHelper.Decrypt(_recvStringManager.GetString()), _recvStringManager.KeyIndex);
            Log(string.Format("[R] Key: {0}, Length: {1}", _recvStringManager.KeyIndex, _recvStringManager.Length));
            StringReceived?.Invoke(text);
        }
        catch (Exception ex)
        {
            Log($"Received string not decrypted: {ex.Message}");
        }
    }
    #endregion
}
