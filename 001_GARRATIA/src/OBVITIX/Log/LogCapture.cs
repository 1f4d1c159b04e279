/*
 * Buffers log entries in memory and passes them to a LogWriter in one batch. LogCaptureItem stamps
 * each entry with the local time of its creation, plus level, user, type name and method name.
 * LogCapture collects entries through log or addItem, and flush or Dispose hands the list to
 * WriteCaptured. Only code in this assembly can create a LogCapture, because its constructor is
 * internal.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using OBVITIX.Auth;

namespace OBVITIX.Log
{
    public class LogCaptureItem
    {
        public DateTime capturedTime;
        public LogLevel level;
        public string userId;
        public string moduleName;
        public string methodName;
        public object message;

        public LogCaptureItem()
        {
            capturedTime = DateTime.Now;
            level = LogLevel.NONE;
            userId = "";
            moduleName = "";
            methodName = "";
            message = "";
        }

        public LogCaptureItem(LogLevel level, string userId, string moduleName, string methodName, object message)
        {
            capturedTime = DateTime.Now;
            this.level = level;
            this.userId = userId;
            this.moduleName = moduleName;
            this.methodName = methodName;
            this.message = message;
        }
    }

    public class LogCapture : IDisposable
    {
        internal LogWriter writer;
        private List<LogCaptureItem> capturedItems;
        internal LogCapture(LogWriter writer)
        {
            this.writer = writer;
            this.capturedItems = new List<LogCaptureItem>();
        }

        public void log(LogLevel level, MethodBase method, object message)
        {
            // Uses the declaring type's simple name, without its namespace. The user id comes from
            // a provider built by AuthProviderFactory on every call, and it is empty when nobody
            // is signed in.
            capturedItems.Add(new LogCaptureItem(level, GetCurrentUserId(), method.DeclaringType.Name, method.Name, message));
        }

        public void log(LogLevel level, IUser user, MethodBase method, object message)
        {
            capturedItems.Add(new LogCaptureItem(level, GetUserId(user), method.DeclaringType.Name, method.Name, message));
        }

        public void addItem(LogCaptureItem item)
        {
            capturedItems.Add(item);
        }

        public void flush()
        {
            // The same list object is cleared right after WriteCaptured returns, so a writer that
            // keeps a reference to it finds it empty.
            writer.WriteCaptured(capturedItems);
            capturedItems.Clear();
        }

        internal string GetCurrentUserId()
        {
            AuthProvider authProvider = AuthProviderFactory.GetInstance();
            if (authProvider.IsAuthenticated())
            {
                return authProvider.GetIdentity().User.Id;
            }
            else
            {
                return "";
            }
        }

        internal string GetUserId(IUser user)
        {
            if (user == null)
            {
                return "";
            }
            else
            {
                return user.Id;
            }
        }

        #region IDisposable メンバ

        public void Dispose()
        {
            // Skipping the flush when nothing is buffered means the writer is never called with an
            // empty list from here.
            if (capturedItems.Count > 0)
            {
                flush();
            }
            this.writer = null;
        }

        #endregion
    }
}
