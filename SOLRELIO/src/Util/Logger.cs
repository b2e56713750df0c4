using System;
using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace SOLRELIO.Util
{
    /// <summary>
    /// ILogger on NLog: writes to a log file, with the levels and layout read from an NLog
    /// configuration file (logConfig.xml beside the DTM) when one is there.
    /// Also wraps an NLog.Logger of the NLog family as the project's ILogger.
    /// </summary>
    public class Logger : ILogger
    {
        private readonly NLog.Logger _Log;

        public Logger(string logFile, string logConfigPath, LogType logType)
        {
            LogFactory factory = new LogFactory();
            LoggingConfiguration config;
            if (!string.IsNullOrEmpty(logConfigPath) && File.Exists(logConfigPath))
            {
                config = new XmlLoggingConfiguration(logConfigPath, factory);
            }
            else
            {
                config = new LoggingConfiguration();
                config.AddRuleForAllLevels(new FileTarget("file") { FileName = "${var:logFile}" });
            }
            config.Variables["logFile"] = logFile;
            factory.Configuration = config;
            _Log = factory.GetLogger(Path.GetFileNameWithoutExtension(logFile));
        }

        public Logger(NLog.Logger logger)
        {
            _Log = logger;
        }

        public void Debug(string message) { _Log.Debug(message); }

        public void Info(string message) { _Log.Info(message); }

        public void Warning(string message) { _Log.Warn(message); }

        public void Error(string message) { _Log.Error(message); }

        public void Fatal(string message) { _Log.Fatal(message); }

        public void Exception(string message, Exception ex) { _Log.Error(ex, message); }

        public void EnterBlockMessage(string message) { _Log.Trace("Enter " + message); }

        public void LeaveBlockMessage(string message) { _Log.Trace("Leave " + message); }
    }
}
