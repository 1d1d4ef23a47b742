/*
 * Serialized database row for one achievement, holding an enum name, a string id, a goal count and
 * a sprite, each exposed read-only.
 */
using Common.Achievements;
using ValviLix.UnityDatabase.Records;
using System;
using UnityEngine;

namespace Data.Records
{
	[Serializable]
	public sealed class AchievementRecord : BaseRecord
	{
		[SerializeField]
		private AchievementsNames   achievementsName;

		/// <summary>
		/// Defaults to an empty string rather than null when no value is serialized.
		/// </summary>
		[SerializeField]
		private string				achievementId = string.Empty;

		/// <summary>
		/// Has no setter, so it is filled only through Unity serialization.
		/// </summary>
		[SerializeField]
		private int					goalReports;

		[SerializeField]
		private Sprite               achievementSprite;

		public AchievementsNames AchievementsName
		{
			get { return achievementsName; }
		}

		public string AchievementId
		{
			get { return achievementId; }
		}

		public int GoalReports
		{
			get { return goalReports; }
		}

		public Sprite AchievementSprite
		{
			get { return achievementSprite; }
		}
	}
}
