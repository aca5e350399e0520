/*
 * Builds the dependency-injection container at startup and shows the main window from it. The file
 * and serial managers, the main view model and the window are all singletons, and the window
 * factory sets the window's DataContext to the shared view model.
 */
using MotorSimulator.Managers;
using MotorSimulator.ViewModels;
using MotorSimulator.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.VisualBasic.ApplicationServices;
using System;
using System.Windows;

namespace MotorSimulator;

/// <summary>
/// App.xaml에 대한 상호 작용 논리
/// </summary>
public partial class App : System.Windows.Application
{
    #region Fields
    internal static bool Sudo = false;
    #endregion

    #region Properties
    public static new App Current => (App)System.Windows.Application.Current;
    public IServiceProvider Services { get; private set; }
    #endregion

    #region Constructor
    private IServiceProvider ConfigureServices()
    {
        var services = new ServiceCollection();

        services.AddSingleton<FileManager>();
        services.AddSingleton<SerialManager>();

        services.AddSingleton<MainWindowViewModel>();
        // The window is created through this factory so that its bindings use the same view model
        // instance that every other resolve returns.
        services.AddSingleton<MainWindow>(s => new MainWindow { DataContext = s.GetRequiredService<MainWindowViewModel>() });

        return services.BuildServiceProvider();
    }

    public App()
    {
        try
        {
            Services = ConfigureServices();

            var mainWindow = Services.GetRequiredService<MainWindow>();
            mainWindow.Show();
        }
        catch(Exception ex)
        {
            // Failures are only written to the console.
            Console.WriteLine(ex.Message);
        }

    }
    #endregion
}
