/*
 * Holds the chosen file path and the last computed hash as process-wide strings, both starting
 * null, so the form's UI thread and its background worker can pass them to each other.
 */
using System.Runtime.CompilerServices;

namespace GarratiaWinForms
{
    public static class GlobalClass
    {

        private static string _globalPath = null;
        public static string GlobalPath
        {
            // Synchronized on a static accessor locks the type itself, so all four accessors share
            // one lock.
            [MethodImpl(MethodImplOptions.Synchronized)]
            get { return _globalPath; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _globalPath = value; }
        }

        private static string _globalHash = null;
        public static string GlobalHash
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get { return _globalHash; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _globalHash = value; }
        }
    }
}
