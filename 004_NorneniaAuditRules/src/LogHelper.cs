using System;
using System.Threading;
using log4net;

namespace Nornenia.Audit
{
    /// <summary>
    /// log4net calls whose message is built only when its level is enabled. The *Thread forms put
    /// the name of the calling thread before the message.
    /// </summary>
    public static class LogHelper
    {
        public static void MyDebug(ILog logger, Func<string> message)
        {
            if (logger.IsDebugEnabled)
                logger.Debug(message());
        }

        public static void MyDebugThread(ILog logger, Func<string> message)
        {
            if (logger.IsDebugEnabled)
                logger.Debug(WithThread(message));
        }

        public static void MyError(ILog logger, Func<string> message)
        {
            if (logger.IsErrorEnabled)
                logger.Error(message());
        }

        public static void MyErrorThread(ILog logger, Func<string> message, Exception ex)
        {
            if (logger.IsErrorEnabled)
                logger.Error(WithThread(message), ex);
        }

        public static void MyFatalThread(ILog logger, Func<string> message, Exception ex)
        {
            if (logger.IsFatalEnabled)
                logger.Fatal(WithThread(message), ex);
        }

        private static string WithThread(Func<string> message)
        {
            return string.Format("[{0}] {1}", Thread.CurrentThread.Name ?? Thread.CurrentThread.ManagedThreadId.ToString(), message());
        }
    }
}
