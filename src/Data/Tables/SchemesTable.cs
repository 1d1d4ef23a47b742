/*
 * Database table holding color scheme records; it declares no members of its own.
 */
using Data.Records;
using ValviLix.UnityDatabase.Tables;

namespace Data.Tables
{
	public sealed class SchemesTable : BaseTable<SchemeRecord> { }
}
