// Stand-in for Unity Remote Settings: the values come from the settings file the game ships
// (Resources/RemoteSettings.json, one field a key), or from RemoteSettings.json in the data folder
// where a test puts the server's answer; no server is asked, so Updated never fires.
using System;
using System.Text.Json;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        public static event UpdatedEventHandler Updated;

        static JsonElement Values
        {
            get
            {
                string served = System.IO.Path.Combine(Application.persistentDataPath, "RemoteSettings.json");
                TextAsset file = Resources.Load<TextAsset>("RemoteSettings");
                string json = System.IO.File.Exists(served) ? System.IO.File.ReadAllText(served) : file == null ? "{}" : file.text;
                return JsonDocument.Parse(json).RootElement;
            }
        }

        public static bool HasKey(string key) { return Values.TryGetProperty(key, out _); }
        public static bool GetBool(string key) { return Values.TryGetProperty(key, out JsonElement v) && v.ValueKind == JsonValueKind.True; }
        public static string GetString(string key) { return Values.TryGetProperty(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : ""; }
    }
}
