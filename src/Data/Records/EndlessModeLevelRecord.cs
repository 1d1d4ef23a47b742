/*
 * Level record type for endless mode that adds nothing to LevelRecord and is stored in its own
 * table.
 */
using System;
using Level;
using Data.Records;

namespace Data.Records
{
	[Serializable]
	public sealed class EndlessModeLevelRecord : LevelRecord
	{
		public EndlessModeLevelRecord(int levelIndex, LevelParameters levelParameters) : base(levelIndex, levelParameters) { }
	}
}
