// Stand-in for the phone's own state: GPS, what the OS showed outside the app, and where the app's files are.
using System;
using System.Collections.Generic;

namespace StandIn
{
    public static class PhoneState
    {
        /// <summary>The GPS position; null while GPS is off.</summary>
        public static (double Latitude, double Longitude)? Gps;

        internal static readonly List<string> Notes = new List<string>();

        /// <summary>Something shown by the OS outside the app: an opened URI, a share sheet, a settings screen.</summary>
        public static void Show(string note)
        {
            lock (Notes) Notes.Add(note);
        }

        /// <summary>The folder that holds the app's Resources/, Assets/ and Properties/AndroidManifest.xml.</summary>
        public static string AppFolder => AppContext.BaseDirectory;
    }
}
