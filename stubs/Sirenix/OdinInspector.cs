// Stand-in for Odin Inspector (Sirenix): editor attributes, plain attributes here.
using System;

namespace Sirenix.OdinInspector
{
    public enum InfoMessageType { None, Info, Warning, Error }
    public enum TitleAlignments { Left, Centered, Right, Split }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class InfoBoxAttribute : Attribute
    {
        /// <summary>
        /// The arguments are ignored here, whereas Odin keeps the message and type to draw a box in
        /// the inspector.
        /// </summary>
        public InfoBoxAttribute(string message, InfoMessageType infoMessageType = InfoMessageType.Info) { }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class TitleAttribute : Attribute
    {
        public TitleAttribute(string title, string subtitle = null, TitleAlignments titleAlignment = TitleAlignments.Left, bool horizontalLine = true, bool bold = true) { }
    }
}
