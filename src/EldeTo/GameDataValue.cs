/*
 * Serializable records for a keyed data entry whose value is kept as a string, alongside its type
 * and storage setting.
 */
using UnityEngine;
using System;

namespace EldeTo
{
	/// <summary>
	/// UserDataValue below has the same fields as this class.
	/// </summary>
	[Serializable]
	public class GameDataValue
	{
		public string Id;
		public int LocalId;
		public GameDataType Type;
		public DataStored Stored;
		public string Value;
	}

	[Serializable]
	public class UserDataValue
	{
		public string Id;
		public int LocalId;
		public GameDataType Type;
		public DataStored Stored;
		public string Value;
	}
}
