// Stand-in for Unity Analytics: prints and records each custom event.
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static readonly List<string> events = new List<string>();

        public static void CustomEvent(string customEventName)
        {
            events.Add(customEventName);
            Console.WriteLine("Analytics: " + customEventName);
        }
    }
}
