/*
 * Database table holding endless mode level records; it declares no members of its own.
 */
using Data.Records;
using ValviLix.UnityDatabase.Tables;

namespace Data.Tables
{
	public sealed class EndlessModeLevelsTable : BaseTable<EndlessModeLevelRecord> { }
}
