// Stand-in for Unity Analytics: prints each custom event.
using System;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName)
        {
            Console.WriteLine("Analytics: " + customEventName);
        }
    }
}
