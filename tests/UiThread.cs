/*
 * Runs WinForms code on one long-lived STA thread fed by a blocking queue, and offers reflection
 * helpers for driving forms from tests. Run starts the thread on first use, queues the action and
 * blocks until it ends. PumpUntil and ClosingMessageBoxes work on the message loop of whichever
 * thread calls them, so they belong inside an action given to Run.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>Runs WinForms code on one STA thread and pumps its messages; closes message boxes and records their text.</summary>
    public static class UiThread
    {
        private static readonly System.Collections.Concurrent.BlockingCollection<Action> work = new System.Collections.Concurrent.BlockingCollection<Action>();
        private static Thread thread;

        /// <summary>Runs the action on the one UI thread of the test run (Mono's WinForms keeps to one thread).</summary>
        public static void Run(Action action)
        {
            lock (work)
            {
                if (thread == null)
                {
                    // The thread installs a WindowsFormsSynchronizationContext and then runs
                    // queued actions in order for the rest of the process. As a background thread,
                    // it does not keep the process alive.
                    thread = new Thread(() =>
                    {
                        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                        foreach (Action a in work.GetConsumingEnumerable()) a();
                    });
                    thread.IsBackground = true;
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                }
            }
            Exception error = null;
            var done = new ManualResetEvent(false);
            // The wrapper records the action's exception and always signals done. Run must not be
            // called from an action already on this thread, or that thread would wait for itself.
            work.Add(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
            done.WaitOne();
            // The new exception keeps the message and carries the original, with its stack trace,
            // as inner exception.
            if (error != null) throw new Exception(error.Message, error);
        }

        public static bool PumpUntil(Func<bool> done, int milliseconds = 10000)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            // Pumps the caller's message queue every 10 ms. The result is done() checked once
            // more, so a condition met at the deadline still counts.
            while (!done() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(10); }
            return done();
        }

        public static T Field<T>(object target, string name)
        {
            // Looks on the object's runtime type for an instance field, public or not, and casts
            // its value to T.
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        public static void Invoke(object target, string method)
        {
            // Calls a non-public instance handler with the target as sender and EventArgs.Empty,
            // so the method must take (object, EventArgs).
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { target, EventArgs.Empty });
        }

        /// <summary>Runs the action while a timer closes every message box it opens; returns the texts those boxes showed.</summary>
        public static string ClosingMessageBoxes(Action action)
        {
            var seen = new System.Text.StringBuilder();
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            // The WinForms timer ticks on the message loop of the thread running the action,
            // including while a modal box shows. Each tick closes at most one box, because closing
            // changes OpenForms during the loop.
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (f.GetType().Name != "MessageBoxForm") continue;
                    // Every non-public string field of the box is appended with a newline, so the
                    // result holds all the strings each box kept.
                    foreach (var fi in f.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                        if (fi.FieldType == typeof(string)) seen.Append(fi.GetValue(f)).Append('\n');
                    f.Close();
                    break;
                }
            };
            timer.Start();
            try { action(); } finally { timer.Stop(); timer.Dispose(); }
            return seen.ToString();
        }
    }
}
