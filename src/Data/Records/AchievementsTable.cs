/*
 * Database table of achievement records that also carries one sprite, serialized on the table
 * itself rather than on each record.
 */
using ValviLix.UnityDatabase.Tables;

using Data.Records;
using UnityEngine;

namespace Data.Records
{
	public sealed class AchievementsTable : BaseTable<AchievementRecord>
	{
        /// <summary>
        /// Held once per table and exposed read-only through DefaultSprite.
        /// </summary>
        [SerializeField]
		private Sprite defaultSprite;

        public Sprite DefaultSprite
        {
            get
            {
                return this.defaultSprite;
            }
        }
    }
}
