/*
 * Forwards text written to System.Diagnostics trace output to the callback given at construction,
 * adding the platform newline for WriteLine.
 */
using System;
using System.Diagnostics;

namespace Ixtelin.GameCaster
{
    public class DelegateTraceListener : TraceListener
    {
        private Action<string> writeAction;

        public DelegateTraceListener(Action<string> writeAction)
        {
            this.writeAction = writeAction;
        }

        public override void Write(string message)
        {
            writeAction(message);
        }

        public override void WriteLine(string message)
        {
            writeAction(message + Environment.NewLine);
        }
    }
}
