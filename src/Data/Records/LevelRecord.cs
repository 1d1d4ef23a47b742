/*
 * Serialized level row that holds an index and a set of parameters. The parameterless constructor
 * leaves both at their defaults, and the two-argument one sets them.
 */
using ValviLix.UnityDatabase.Records;
using Level;
using System;
using UnityEngine;

namespace Data.Records
{
	[Serializable]
	public class LevelRecord : BaseRecord
	{
		[SerializeField]
		private int						levelIndex;

		[SerializeField]
		private LevelParameters			levelParameters;

		

		public LevelRecord() { }

		public LevelRecord(int levelIndex, LevelParameters levelParameters)
		{
			this.levelIndex = levelIndex;
			this.levelParameters = levelParameters;
		}

		public LevelParameters LevelParameters
		{
			get { return levelParameters; }
			// The parameters can be replaced after construction, while the index stays fixed.
			set { levelParameters = value; }
		}

		public int LevelIndex
		{
			get { return levelIndex; }
		}
	}
}
