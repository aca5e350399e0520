using MotorSimulator.Logs;
using System.Collections.Concurrent;

namespace MotorSimulator.Tests;

/// <summary>
/// Keeps what the managers log, for the tests to look at.
/// </summary>
internal class ListLogger : ILogger
{
    public ConcurrentQueue<string> Lines { get; } = new ConcurrentQueue<string>();

    public void Log(string msg) => Lines.Enqueue(msg);
}
