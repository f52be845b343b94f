/*
 * Carries a QR content string and its type to event handlers.
 */
using System;

namespace Brivevex.EventHandler
{
    public class DynamicQRContentEventArgs : EventArgs
    {
        public string content { get; set; }
        public string type { get; set; }
    }
}
