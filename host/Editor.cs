using System;
using System.IO;
using System.Reflection;
using StandIn;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The Unity Editor's part for the level tool WordEditor: gives the file to its TextAsset
    /// fields, sets its language and runs the method. Application.dataPath is the working folder.
    /// </summary>
    public static class Editor
    {
        public static void Run(string method, string file, string language, string data)
        {
            Player.Start(data);
            var editor = new GameObject("WordEditor").AddComponent<WordEditor>();
            var asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
            editor.wordList = editor.wordSource = editor.jsonLevels = asset;
            if (language != null) editor.language = (WordEditor.Language)Enum.Parse(typeof(WordEditor.Language), language);
            typeof(WordEditor).GetMethod(method, Type.EmptyTypes).Invoke(editor, null);
        }
    }
}
