/*
 * Checks BatchProcess.Start with a subclass that sums its input. Start runs Initialize, Main and
 * Terminate in that order, and the status and message that Main sets stay readable afterward.
 */
using System.Collections.Generic;
using OBVITIX.Batch;
using Xunit;

namespace Tests.Core
{
    public class BatchTest
    {
        private class CountBatch : BatchProcess
        {
            public List<string> Steps = new List<string>();
            public int[] Input;
            public int Total;
            protected override void Initialize() { Steps.Add("Initialize"); Total = 0; }
            protected override void Main()
            {
                Steps.Add("Main");
                foreach (int n in Input)
                {
                    // A negative number stops Main with status 1. Terminate still runs, as the
                    // second run shows.
                    if (n < 0) { lastStatus = 1; lastMessage = "negative: " + n; return; }
                    Total += n;
                }
                lastMessage = "total " + Total;
            }
            protected override void Terminate() { Steps.Add("Terminate"); }
        }

        [Fact]
        public void StartRunsStagesAndKeepsStatus()
        {
            CountBatch b = new CountBatch { Input = new[] { 3, 4, 5 } };
            Assert.Equal(BatchProcess.STATUS_NORMAL, b.LastStatus);
            b.Start();
            Assert.Equal(new[] { "Initialize", "Main", "Terminate" }, b.Steps);
            Assert.Equal(BatchProcess.STATUS_NORMAL, b.LastStatus);
            // The three inputs add up: 3 + 4 + 5 = 12.
            Assert.Equal("total 12", b.LastMessage);

            b = new CountBatch { Input = new[] { 3, -1 } };
            b.Start();
            Assert.Equal(new[] { "Initialize", "Main", "Terminate" }, b.Steps);
            // Main's early return left status 1 instead of STATUS_NORMAL.
            Assert.Equal(1, b.LastStatus);
            Assert.Equal("negative: -1", b.LastMessage);
        }
    }
}
