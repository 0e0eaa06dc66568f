/*
 * Holds one shared Serilog logger that writes to daily rolling files under Logs, shared across
 * processes, plus a helper that logs an exception with its class and method.
 */
using System;
using Serilog;

namespace Jalrono.Common.Logging
{
    public static class SerilogLogging
    {
        public static readonly ILogger Logger = new LoggerConfiguration()
            .WriteTo.File("Logs/log-.txt", rollingInterval: RollingInterval.Day, shared: true)
            .CreateLogger();

        public static void LogException(string className, string methodName, Exception ex)
        {
            Logger.Error(ex, "{ClassName}.{MethodName} failed", className, methodName);
        }
    }
}
