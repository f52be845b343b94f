/*
 * Mirrors the Win32 LASTINPUTINFO layout: structure size plus tick count of the last input.
 */
using Microsoft.Web.WebView2.Core;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime;

namespace Brivevex.Helpers
{
    internal struct LASTINPUTINFO
    {
        public uint cbSize;
        public uint dwTime;
    }
}
