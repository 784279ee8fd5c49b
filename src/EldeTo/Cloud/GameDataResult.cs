/*
 * Plain result holder for string game data keyed by string.
 */
using System.Collections.Generic;

namespace EldeTo.Cloud
{
    public class GameDataResult
    {
        public Dictionary<string, string> GameData;
    }
}
