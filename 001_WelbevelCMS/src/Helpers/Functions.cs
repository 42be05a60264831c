/*
 * Three thin wrappers hand a message to an NLog logger at Info, Error or Warn level; the logger
 * names pick the NLog rules, so the NLog configuration decides where each message lands.
 */
using System.Web;

namespace Welbevel.CMS.Helpers
{
    public static class Functions
    {
        public static void SaveLogInfo(string message)
        {
            var nlogger = NLog.LogManager.GetLogger("databaseLoggerInfo");
            nlogger.Info(message);
        }
        public static void SaveLogError(string message)
        {
            var nlogger = NLog.LogManager.GetLogger("databaseLoggerError");
            nlogger.Error(message);
        }
        public static void SaveLogWarn(string  message)
        {
            var nlogger = NLog.LogManager.GetLogger("databaseLoggerWarn");
            nlogger.Warn(message);
        }
    }
}
