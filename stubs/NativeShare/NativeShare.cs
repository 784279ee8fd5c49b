// Stand-in for the NativeShare plug-in: prints and records what the share sheet would share.
using System;

public static class NativeShare
{
    public static string LastShared { get; private set; }

    public static void ShareMultiple(string body, string[] filePaths, string url, string subject, string mimeType, bool chooser, string chooserText)
    {
        LastShared = "Share: " + subject + " | " + body + " | " + url + " | " + string.Join(", ", filePaths) + " (" + mimeType + ")";
        Console.WriteLine(LastShared);
    }
}
