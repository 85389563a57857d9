using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Runtime.CompilerServices;

namespace DeviceApp.Common
{
    /// <summary>
    /// ロガー
    /// </summary>
    public static class Logger
    {
        private static readonly string LOG_PREFIX_ERR;

        private static readonly string LOG_PREFIX_WRN;

        private static readonly string LOG_PREFIX_INF;

        private static readonly string LOG_PREFIX_DBG;

        static Logger()
        {
#if DEBUG
            LOG_PREFIX_ERR = "E/";
            LOG_PREFIX_WRN = "W/";
            LOG_PREFIX_INF = "I/";
            LOG_PREFIX_DBG = "D/";
#else
            LOG_PREFIX_ERR = "E/ControlApp ";
            LOG_PREFIX_WRN = "W/ControlApp ";
            LOG_PREFIX_INF = "I/ControlApp ";
            LOG_PREFIX_DBG = "D/ControlApp ";
#endif
        }

        public static string LogException(Exception exception)
        {
            if (exception == null)
            {
                return string.Empty;
            }

            string errorInfo = LOG_PREFIX_ERR + exception.Message + Environment.NewLine +
                               exception.StackTrace;
            Console.Error.WriteLine(errorInfo);

            var innerMessage = LogException(exception.InnerException);
            if (innerMessage != string.Empty)
            {
                errorInfo = errorInfo + Environment.NewLine + innerMessage;
            }

            return errorInfo;
        }

        public static string E(object obj, [CallerFilePath] string filePath = "", [CallerMemberName] string methodName = "", [CallerLineNumber] int lineNumber = 0)
        {
           return Print(LOG_PREFIX_ERR, obj.ToString() ?? "", filePath, methodName, lineNumber);
        }

        public static string W(string log, [CallerFilePath] string filePath = "", [CallerMemberName] string methodName = "", [CallerLineNumber] int lineNumber = 0)
        {
            return Print(LOG_PREFIX_WRN, log, filePath, methodName, lineNumber);
        }

        public static string I(string log, [CallerFilePath] string filePath = "", [CallerMemberName] string methodName = "", [CallerLineNumber] int lineNumber = 0)
        {
            return Print(LOG_PREFIX_INF, log, filePath, methodName, lineNumber);
        }

        public static string D(string log = "", [CallerFilePath] string filePath = "", [CallerMemberName] string methodName = "", [CallerLineNumber] int lineNumber = 0)
        {
            return Print(LOG_PREFIX_DBG, log, filePath, methodName, lineNumber);
        }

        private static string Print(string prefix, string log, string filePath, string methodName, int line)
        {
            var process = Process.GetCurrentProcess();
            var threadId = Thread.CurrentThread.ManagedThreadId;

            filePath = filePath.Replace('\\', Path.DirectorySeparatorChar);
            var className = Path.GetFileNameWithoutExtension(filePath);
            if (className.LastIndexOf('.') > 0)
            {
                // サブクラス、ジェネリック対策
                // "A.B" => "A"
                // "A.*`1" =>"A"
                // "A.B.*`1" => "A"
                className = className.Substring(0, className.LastIndexOf('.'));
            }

            var now = DateTime.Now.ToString("MM-dd HH:mm:ss.fff");

            var info = $"[@{className}#{methodName} {line}]";

            return $"{now} {prefix}({process.Id}:{threadId}) {log} {info}";
        }
    }
}
