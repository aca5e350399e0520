using MotorSimulator.Configs;
using MotorSimulator.Helpers;
using MotorSimulator.Managers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace MotorSimulator.Tests;

/// <summary>
/// The program's serial line over a socat pair; Config.Inst.App.Port points at one end.
/// </summary>
public class SerialManagerTests
{
    private static SerialManager OpenManager(string port, ListLogger logger)
    {
        var serialManager = new SerialManager(new FileManager());
        serialManager.SetLogger(logger);
        Config.Inst.App.Port = port;
        Assert.True(serialManager.Open());
        return serialManager;
    }

    [Fact]
    public void Open_MissingPortFails_WithTheReasonLogged()
    {
        var logger = new ListLogger();
        var serialManager = new SerialManager(new FileManager());
        serialManager.SetLogger(logger);
        Config.Inst.App.Port = Path.Combine(Path.GetTempPath(), "no-such-tty");

        Assert.False(serialManager.Open());
        Assert.Single(logger.Lines);
    }

    [Fact]
    public void Send_WritesNameThenChunks_AsFrames()
    {
        using var pair = new SocatPair();
        using var device = SocatPair.OpenDevice(pair.PortB);
        var serialManager = OpenManager(pair.PortA, new ListLogger());
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "a.bin");
        var data = Enumerable.Range(0, 250).Select(i => (byte)(i * 7)).ToArray();
        File.WriteAllBytes(path, data);

        serialManager.Send(path);

        var frames = Enumerable.Range(0, 4).Select(_ => SocatPair.ReadFrame(device)).ToList();
        Assert.Equal(new[] { "FILE", "0", "4", "5" }, frames[0].Header);
        Assert.Equal("a.bin", Encoding.UTF8.GetString(frames[0].Payload, 0, 5));
        Assert.Equal(data, frames.Skip(1).SelectMany(f => f.Payload.Take(int.Parse(f.Header[3]))));
        serialManager.Close();
    }

    [Fact]
    public void Stop_EndsTheSendBeforeAllChunks()
    {
        using var pair = new SocatPair();
        var logger = new ListLogger();
        var serialManager = OpenManager(pair.PortA, logger);
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "big.bin");
        File.WriteAllBytes(path, new byte[300_000]);

        serialManager.Send(path);
        // The loop has started and is held up by the full line.
        Assert.True(SpinWait.SpinUntil(() => logger.Lines.Any(l => l.Contains("start")), 5000));
        Thread.Sleep(200);
        serialManager.Stop();

        using var device = SocatPair.OpenDevice(pair.PortB);
        device.ReadTimeout = 1000;
        int frames = 0;
        try
        {
            for (; ; frames++)
                SocatPair.ReadFrame(device);
        }
        catch (TimeoutException) { }

        Assert.InRange(frames, 1, 3_000);
        Assert.Contains(logger.Lines, l => l.Contains("stopped"));
        serialManager.Close();
    }

    [Fact]
    public void SendString_ArrivesDecrypted_InOrder()
    {
        using var pair = new SocatPair();
        var sender = OpenManager(pair.PortA, new ListLogger());
        var receiver = OpenManager(pair.PortB, new ListLogger());
        var received = new BlockingCollection<string>();
        receiver.StringReceived += received.Add;

        foreach (var text in new[] { "첫 번째\r\nfirst", "second" })
        {
            int keyIndex = new Random().Next(0, 10);
            sender.SendString(TripleDESEncryptionHelper.Encrypt(AesEncryptionHelper.Encrypt(text, keyIndex)), keyIndex);
        }

        Assert.True(received.TryTake(out var first, 5000));
        Assert.True(received.TryTake(out var second, 5000));
        Assert.Equal(("첫 번째\r\nfirst", "second"), (first, second));
        sender.Close();
        receiver.Close();
    }

    [Fact]
    public void Receive_PassesOverOtherLinesAndUndecryptableStrings()
    {
        using var pair = new SocatPair();
        using var device = SocatPair.OpenDevice(pair.PortB);
        var logger = new ListLogger();
        var receiver = OpenManager(pair.PortA, logger);
        var received = new BlockingCollection<string>();
        receiver.StringReceived += received.Add;

        var good = TripleDESEncryptionHelper.Encrypt(AesEncryptionHelper.Encrypt("ok", 2));
        var stream = Encoding.ASCII.GetBytes($"FILE,0,1,5\nSTR,2,4\nAAAASTR,2,{good.Length}\n{good}");
        foreach (var piece in stream.Chunk(7))
            device.Write(piece, 0, piece.Length);

        Assert.True(received.TryTake(out var text, 5000));
        Assert.Equal("ok", text);
        Assert.Contains(logger.Lines, l => l.StartsWith("Received string not decrypted"));
        Assert.Contains("[R] Key: 2, Length: " + good.Length, logger.Lines);
        receiver.Close();
    }
}
