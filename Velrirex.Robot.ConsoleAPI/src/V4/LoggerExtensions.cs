/*
 * Supplies a delegate that adds a Serilog console logger to a Microsoft.Extensions.Logging
 * builder, plus an enricher that tags each log event with the managed thread id.
 */
using Microsoft.Extensions.Logging;
using Serilog;
using Serilog.Core;
using Serilog.Sinks.SystemConsole.Themes;
using System;
using System.Threading;

namespace Velrirex.Robot.Platform.FrameworkMigration.Logging
{
    internal static class LoggerExtensions
    {
        private static Serilog.ILogger GetLogger()
        {
            return new LoggerConfiguration()
                     .Enrich.With(new ThreadIdEnricher())
                     .Enrich.FromLogContext()
                     .WriteTo
                     .Console(outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}")
                     .CreateLogger();
        }

        /// <summary>
        /// Each call of this delegate builds a fresh Serilog logger through GetLogger.
        /// </summary>
        public static readonly Action<ILoggingBuilder> LoggingBuilder = p =>
        {
            p.AddSerilog(GetLogger());
        };
    }

    internal class ThreadIdEnricher : ILogEventEnricher
    {
        public void Enrich(Serilog.Events.LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            // AddPropertyIfAbsent leaves a ThreadId that is already set on the event unchanged.
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("ThreadId", Thread.CurrentThread.ManagedThreadId));
        }
    }
}
