using MotorSimulator.Managers;
using System.IO;
using System.Linq;
using Xunit;

namespace MotorSimulator.Tests;

public class FileManagerTests
{
    [Fact]
    public void ReadFile_SplitsIntoNameAndZeroFilledChunks()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        var path = Path.Combine(dir, "a.bin");
        var data = Enumerable.Range(1, 250).Select(i => (byte)i).ToArray();
        File.WriteAllBytes(path, data);
        var fileManager = new FileManager();

        Assert.Equal(4, fileManager.ReadFile(path));

        var name = fileManager.GetChunk(0);
        Assert.Equal(5, name.ActualSize);
        Assert.Equal("a.bin"u8.ToArray().Concat(new byte[95]), name.Buffer);
        Assert.Equal(new[] { 100, 100, 50 }, fileManager.Chunks.Skip(1).Select(c => c.ActualSize));
        Assert.Equal(data.Concat(new byte[50]), fileManager.Chunks.Skip(1).SelectMany(c => c.Buffer));
        Assert.True(fileManager.IsLastChunk(3));
        Assert.False(fileManager.IsLastChunk(2));
    }

    [Fact]
    public void ReadFile_LongNameOrMissingFile_GivesNoChunks()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        var longName = Path.Combine(dir, new string('가', 34) + ".bin"); // 106 UTF-8 bytes
        File.WriteAllBytes(longName, new byte[10]);
        var logger = new ListLogger();
        var fileManager = new FileManager();
        fileManager.SetLogger(logger);

        Assert.Equal(0, fileManager.ReadFile(longName));
        Assert.Equal(0, fileManager.ReadFile(Path.Combine(dir, "missing.bin")));
        Assert.Contains(logger.Lines, l => l.Contains("missing.bin"));
    }
}
