namespace MotorSimulator.Logs;

/// <summary>
/// Takes the log lines of the managers; the main view model shows them.
/// </summary>
public interface ILogger
{
    void Log(string msg);
}
