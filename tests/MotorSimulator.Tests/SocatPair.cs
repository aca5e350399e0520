using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace MotorSimulator.Tests;

/// <summary>
/// A virtual null-modem cable: socat links two pseudo-terminals, PortA and PortB, in a temp folder.
/// </summary>
internal sealed class SocatPair : IDisposable
{
    private readonly Process _socat;

    public string PortA { get; }
    public string PortB { get; }

    public SocatPair()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        PortA = Path.Combine(dir, "ttyA");
        PortB = Path.Combine(dir, "ttyB");
        _socat = Process.Start("socat", $"pty,raw,echo=0,link={PortA} pty,raw,echo=0,link={PortB}");

        for (int i = 0; i < 100 && !(File.Exists(PortA) && File.Exists(PortB)); i++)
            Thread.Sleep(50);
    }

    /// <summary>
    /// Opens the other end as the device does, with a read timeout.
    /// </summary>
    public static SerialPort OpenDevice(string port)
    {
        var device = new SerialPort(port, 115200) { ReadTimeout = 2000 };
        device.Open();
        return device;
    }

    /// <summary>
    /// Reads one frame: the header line's fields and the payload whose size the header gives
    /// (100 bytes for a file chunk).
    /// </summary>
    public static (string[] Header, byte[] Payload) ReadFrame(SerialPort device)
    {
        var header = new StringBuilder();
        for (int b; (b = device.ReadByte()) != '\n';)
            header.Append((char)b);

        var fields = header.ToString().Split(',');
        var payload = new byte[fields[0] == "FILE" ? 100 : int.Parse(fields[2])];
        for (int offset = 0; offset < payload.Length;)
            offset += device.Read(payload, offset, payload.Length - offset);
        return (fields, payload);
    }

    public void Dispose()
    {
        _socat.Kill();
        _socat.WaitForExit();
    }
}
