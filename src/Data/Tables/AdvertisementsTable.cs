/*
 * Database table holding advertisement records; it declares no members of its own.
 */
using ValviLix.UnityDatabase.Tables;

using Data.Records;

namespace Data.Tables
{
	public sealed class AdvertisementsTable : BaseTable<AdvertisementRecord> { }
}
