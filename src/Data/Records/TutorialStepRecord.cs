/*
 * Serialized row that links a tutorial step value to its view prefab, which TutorialStepsFactory
 * finds by step and instantiates.
 */
using Common.Tutorial;
using ValviLix.UnityDatabase.Records;
using System;
using UnityEngine;

namespace Data.Records
{
	[Serializable]
	public sealed class TutorialStepRecord : BaseRecord
	{
		[SerializeField]
		private TutorialSteps		tutorialStep;

		[SerializeField]
		private TutorialStepView	tutorialStepView;

		public TutorialSteps TutorialStep
		{
			get { return tutorialStep; }
			// The step can be set from code, while the view prefab can only be read.
			set { tutorialStep = value; }
		}

		public TutorialStepView TutorialStepView
		{
			get { return tutorialStepView; }
		}
	}
}
