using MotorSimulator.Configs;
using System.IO;
using Xunit;

namespace MotorSimulator.Tests;

public class ConfigTests
{
    [Fact]
    public void Save_IsReadBackByLoad_AndNoFileGivesDefaults()
    {
        // The program's view model creates the folder; the file lies under the working directory.
        Directory.CreateDirectory("Configs");
        File.Delete("Configs/Config.json");

        var defaults = Config.Load();
        Assert.Equal("COM1", defaults.App.Port);
        Assert.Equal(115200, defaults.App.BaudRate);
        Assert.Equal(0, defaults.App.Pos.Width);

        var config = new Config();
        config.App.Port = "/dev/ttyUSB3";
        config.App.BaudRate = 9600;
        config.App.Pos.Left = 12;
        config.App.Pos.Top = 34;
        config.App.Pos.Width = 800;
        config.App.Pos.Height = 600;
        config.Save();

        var loaded = Config.Load();
        Assert.Equal("/dev/ttyUSB3", loaded.App.Port);
        Assert.Equal(9600, loaded.App.BaudRate);
        Assert.Equal((12d, 34d, 800d, 600d), (loaded.App.Pos.Left, loaded.App.Pos.Top, loaded.App.Pos.Width, loaded.App.Pos.Height));
        File.Delete("Configs/Config.json");
    }
}
