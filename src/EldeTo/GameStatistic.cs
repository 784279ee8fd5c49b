/*
 * A serializable statistic record holding an int value, a sprite and its storage setting.
 */
using UnityEngine;
using System;

namespace EldeTo
{
	[Serializable]
	public class GameStatistic
	{
		public string Id;
		public string Name;
		public int LocalId;
		public string DataId;
		public Sprite Sprite;
		public int Value;
		public DataStored Stored;
		public bool SwapValue;
	}
}
