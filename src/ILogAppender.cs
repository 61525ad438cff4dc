/*
 * Declares the contract for a sink that receives one log line with its level.
 */
namespace Super_Sequencer_Designer
{
    public interface ILogAppender
    {
        void LogLine(LogLevel logLevel, string message);
    }
}
