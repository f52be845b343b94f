/*
 * Carries the timestamp of an interaction with an external component to handlers.
 */
using System;

namespace Brivevex.EventHandler
{
    public class ExternalComponentInteractiveEventArgs : EventArgs
    {
        public long interactiveTimestamp { get; set; }
    }
}
