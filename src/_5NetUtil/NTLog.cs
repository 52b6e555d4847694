/*
 * Wraps log4net on this assembly's repository: Configure loads an XML file from the application
 * base directory, and each instance logs under its name at Debug or Error.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using log4net;
using log4net.Config;

namespace _5NetUtil
{
    public class NTLog
    {
        readonly ILog logger;

        public NTLog(string name)
        {
            logger = LogManager.GetLogger(Assembly.GetExecutingAssembly(), name);
        }

        public static void Configure(string path)
        {
            XmlConfigurator.Configure(LogManager.GetRepository(Assembly.GetExecutingAssembly()),
                new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path)));
        }

        public void Debug(string message)
        {
            logger.Debug(message);
        }

        public void Error(string message)
        {
            logger.Error(message);
        }

        /// <summary>
        /// CallerMemberName fills in the caller's name, so a bare call logs "Method " followed by
        /// that name.
        /// </summary>
        public void TraceMethod([CallerMemberName] string method = "")
        {
            logger.Debug("Method " + method);
        }

        public void TraceException(Exception ex)
        {
            // ex is passed along for its stack trace.
            logger.Error(ex.Message, ex);
        }
    }
}
