/*
 * Base for tutorial steps: subclasses set the step value, subscribe in Init and call
 * OnStepComplete, which runs Deinit, raises StepCompleted and then drops all handlers.
 */
using System;

namespace Common.Tutorial
{
	public abstract class TutorialStep
	{
		protected TutorialSteps tutorialStep;

		public event Action<TutorialSteps> StepCompleted = delegate(TutorialSteps steps) { };

		public abstract void Init();


		public abstract void Deinit();


		protected void OnStepComplete()
		{
			Deinit();
			StepCompleted(tutorialStep);
			// Resetting the event means that a second completion notifies no one.
			StepCompleted = delegate(TutorialSteps steps) { };
		}
	}
}
