/*
 * Wraps one static Serilog logger that every instance shares. The constructor is private, so
 * GetLogger<T> is the only public way to get an instance. All level methods funnel into Write,
 * which formats the text itself and hands Serilog a finished string.
 */
using System;
using Serilog;
using Serilog.Events;

namespace SharedResources
{
    /// <summary>
    /// The project's logger: hands every call on to Serilog. Formats are positional ({0}); a message
    /// without arguments is logged as it is, and a trailing exception argument is logged as the exception.
    /// </summary>
    public class VelrirexLogger
    {
        /// <summary>
        /// MinimumLevel.Debug filters out Verbose events, and standardErrorFromLevel Verbose sends
        /// every event that is written to standard error.
        /// </summary>
        private static readonly ILogger Root = new LoggerConfiguration().MinimumLevel.Debug()
            .WriteTo.Console(standardErrorFromLevel: LogEventLevel.Verbose).CreateLogger();

        private readonly ILogger _logger;

        private VelrirexLogger(ILogger logger)
        {
            _logger = logger;
        }

        public static VelrirexLogger GetLogger<T>()
        {
            // Each call builds a new wrapper. All wrappers share Root and differ only in the
            // SourceContext that ForContext<T> adds.
            return new VelrirexLogger(Root.ForContext<T>());
        }

        private void Write(LogEventLevel level, Exception exception, string message, object[] args)
        {
            // A trailing Exception argument becomes the exception only when none was passed. For
            // example, Error("{0} failed", "job", ex) logs "job failed" with ex attached.
            if (args != null && args.Length > 0 && exception == null && args[args.Length - 1] is Exception last)
            {
                exception = last;
                Array.Resize(ref args, args.Length - 1);
            }

            // With no arguments the message is not parsed, so braces stay literal. With arguments,
            // a placeholder beyond them, such as {1} with one argument, throws FormatException.
            var text = args == null || args.Length == 0 ? message : string.Format(message ?? string.Empty, args);
            // The :l format renders the string without quotes, and user text never becomes a
            // Serilog template.
            _logger.Write(level, exception, "{Message:l}", text);
        }

        /// <summary>
        /// Verbose calls fall below Root's Debug minimum, so nothing is written.
        /// </summary>
        public void Verbose(string message, params object[] args) => Write(LogEventLevel.Verbose, null, message, args);

        public void Debug(string message, params object[] args) => Write(LogEventLevel.Debug, null, message, args);

        public void Info(string message, params object[] args) => Write(LogEventLevel.Information, null, message, args);

        public void Info(Exception exception, string message, params object[] args) => Write(LogEventLevel.Information, exception, message, args);

        public void Information(string message, params object[] args) => Write(LogEventLevel.Information, null, message, args);

        public void Warn(string message, params object[] args) => Write(LogEventLevel.Warning, null, message, args);

        public void Warning(string message, params object[] args) => Write(LogEventLevel.Warning, null, message, args);

        /// <summary>
        /// The exception message is the text and no arguments are passed, so any braces in it are
        /// kept as they are.
        /// </summary>
        public void Error(Exception exception) => Write(LogEventLevel.Error, exception, exception?.Message, null);

        public void Error(Exception exception, string message, params object[] args) => Write(LogEventLevel.Error, exception, message, args);

        public void Error(string message, params object[] args) => Write(LogEventLevel.Error, null, message, args);

        public void ErrorFormat(string message, params object[] args) => Write(LogEventLevel.Error, null, message, args);

        public void Fatal(string message, params object[] args) => Write(LogEventLevel.Fatal, null, message, args);
    }
}
