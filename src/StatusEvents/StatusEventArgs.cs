/*
 * Carries one boolean device status to handlers, such as the ones HidReader forwards through
 * StatusChanged.
 */
using System;
using System.Runtime.CompilerServices;

namespace StatusEvents
{
    internal class StatusEventArgs : EventArgs
    {
        public bool Status;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StatusEventArgs(bool status)
        {
            Status = status;
        }
    }
}
