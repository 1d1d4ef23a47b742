/*
 * Instantiates the view prefab stored in the first TutorialStepRecord whose step matches, so each
 * step needs a record in the tutorial steps table for this to produce a view.
 */
using Data.Records;
using ValviLix.UnityDatabase;
using System.Linq;
using UnityEngine;

namespace Common.Tutorial
{
	public static class TutorialStepsFactory
	{
		public static TutorialStepView Create(TutorialSteps tutorialStep)
		{
			TutorialStepRecord stepRecord = Database.RuntimeInstance.GetTable<TutorialStepRecord>().Records.FirstOrDefault(r => r.TutorialStep == tutorialStep);
			return Object.Instantiate(stepRecord.TutorialStepView);
		}
	}
}
