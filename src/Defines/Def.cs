namespace MotorSimulator.Defines;

/// <summary>
/// Definitions shared by the app, grouped by topic.
/// </summary>
public static class Def
{
    public static class String
    {
        /// <summary>
        /// What the string receiver waits for next: a header line, or the data it announced.
        /// </summary>
        public enum WaitMode
        {
            Header,
            Data,
        }
    }
}
