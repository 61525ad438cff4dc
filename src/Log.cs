using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// 로그 클래스
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Runs once on first use of Log; it creates the Settings folder if needed and adds only
        /// the file appender.
        /// </summary>
        static Log()
        {
            logAppenders = new List<ILogAppender>();

            var directory = ClassStatic.APP_DATA_PATH + "\\Settings";
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);

            logAppenders.Add(new FileLogAppender(directory + "\\log.txt"));

        }

        /// <summary>
        /// 에러 로그
        /// </summary>
        /// <param name="format">대상 문자열</param>
        /// <param name="args">대상 문자열에 있는 {0} 에 들어갈 진짜 문자열</param>
        public static void Error(string format, params object[] args)
        {
            LogLine(LogLevel.Error, format, args);
        }

        /// <summary>
        /// 치명적 에러 로그
        /// </summary>
        /// <param name="format">대상 문자열</param>
        /// <param name="args">대상 문자열에 있는 {0} 에 들어갈 진짜 문자열</param>
        public static void Fault(string format, params object[] args)
        {
            LogLine(LogLevel.Fault, format, args);
        }

        /// <summary>
        /// 기본 로그
        /// </summary>
        /// <param name="format">대상 문자열</param>
        /// <param name="args">대상 문자열에 있는 {0} 에 들어갈 진짜 문자열</param>
        public static void Trace(string format, params object[] args)
        {
            LogLine(LogLevel.Trace, format, args);
        }

        public static void Exception(Exception ex)
        {
            Error("{0}", ex.GetExceptionText());
        }

        /// <summary>
        /// The message is formatted once and the same text is passed to every appender in the order
        /// they were added.
        /// </summary>
        public static void LogLine(LogLevel logLevel, string format, params object[] args)
        {
            // Text with literal braces throws a FormatException here, which is why Exception
            // passes its text as an argument to "{0}".
            var message = string.Format(format, args);

            foreach (var logAppender in logAppenders)
                logAppender.LogLine(logLevel, message);
        }

        /// <summary>
        /// 경고 로그
        /// </summary>
        /// <param name="format">대상 문자열</param>
        /// <param name="args">대상 문자열에 있는 {0} 에 들어갈 진짜 문자열</param>
        public static void Warn(string format, params object[] args)
        {
            LogLine(LogLevel.Warn, format, args);
        }

        static List<ILogAppender> logAppenders;
    }

    public static class ExceptionExtension
    {
        /// <summary>
        /// Recurses through inner exceptions, writing type, message and stack for each level,
        /// outermost first.
        /// </summary>
        public static string GetExceptionText(this Exception ex)
        {
            var builder = new StringBuilder();
            builder.AppendLine(string.Format("type    = {0}", ex.GetType().Name));
            builder.AppendLine(string.Format("message = {0}", ex.Message));
            builder.AppendLine(string.Format("Stack   = {0}", ex.StackTrace));

            if (ex.InnerException != null)
                builder.AppendLine(ex.InnerException.GetExceptionText());

            return builder.ToString();
        }

        /// <summary>
        /// Writes only the messages, one per line, from the outer exception down to the innermost.
        /// </summary>
        public static string GetSimpleExceptionText(this Exception ex)
        {
            var builder = new StringBuilder();

            builder.AppendLine(ex.Message);

            if (ex.InnerException != null)
                builder.AppendLine(ex.InnerException.GetSimpleExceptionText());

            return builder.ToString();
        }
    }
}
