/*
 * A LogWriter whose initialization, single writes and captured batches all do nothing, so anything
 * sent to it is discarded.
 */
using System.Collections.Generic;

namespace OBVITIX.Log
{
    public class NullLogWriter : LogWriter
    {
        public override void Init(string configString)
        {
        }

        public override void Write(LogLevel level, string userId, string moduleName, string methodName, string message)
        {
        }

        public override void WriteCaptured(IEnumerable<LogCaptureItem> items)
        {
        }
    }
}
