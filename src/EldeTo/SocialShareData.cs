/*
 * ScriptableObject asset holding the text, picture and link fields for a share post. Data loads
 * the "GCSocialShare" asset from a Resources folder on every read and returns null if no such
 * asset exists.
 */
using UnityEngine;

namespace EldeTo
{
    public class SocialShareData : ScriptableObject
    {
        public static SocialShareData Data
        {
            get
            {
                return Resources.Load<SocialShareData>("GCSocialShare");
            }
        }

        public string AppId;
        public string title = string.Empty;
        public string description = string.Empty;
        public string caption = string.Empty;
        public string picture = string.Empty;
        public string link = string.Empty;
    }
}
