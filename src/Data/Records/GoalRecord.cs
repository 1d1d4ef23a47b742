/*
 * Serialized row that pairs a goal id string with a prefab, both read-only from code.
 */
using ValviLix.UnityDatabase.Records;
using System;
using UnityEngine;

namespace Data.Records
{
	[Serializable]
	public sealed class GoalRecord : BaseRecord
	{
		[SerializeField]
		private string      goalId;

		[SerializeField]
		private GameObject  goalPrefab;

		public string GoalId
		{
			get { return goalId; }
		}

		public GameObject GoalPrefab
		{
			get { return goalPrefab; }
		}
	}
}
