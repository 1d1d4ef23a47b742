/*
 * Starts tutorial steps and records their completion in the player account. CreateTutorialStep
 * skips a step that is already done, or any step when no ApplicationManager is registered, and in
 * either case calls onComplete at once. Otherwise it builds the matching step, shows its view,
 * initializes the step and logs a start event. When the step signals completion, OnStepComplete
 * marks the step done, saves the account, calls the stored callback and logs the completion. Only
 * one callback is held, so starting a newer step replaces the previous one.
 */
using System;
using Container;
using Data.Records;
using ValviLix.UnityDatabase;
using System.Linq;
using ColorSpin.Application;
using Analytic;

namespace Common.Tutorial
{
	public sealed class TutorialManager : IContainerItem
	{
		private System.Action onComplete;

		public bool CreateTutorialStep(TutorialSteps tutorialStep, System.Action onComplete = null)
		{
            // Both skip cases return false but still run the callback, so the caller continues as
            // if the step were done.
            if (!ContainerManager.Contains<ApplicationManager>() || (ContainerManager.Get<ApplicationManager>().PlayerAccount.IsTutorialStepCompleted(tutorialStep)))
            {
                if (onComplete != null)
                {
                    onComplete();
                }
				return false;
            }
			this.onComplete = onComplete;
            TutorialStep step = null;
            switch (tutorialStep)
            {
                case TutorialSteps.Input :
                    step = new InputTutorialStep();
                    break;
				case TutorialSteps.Upgrade:
					step = new UpgradeTutorialStep();
					break;
				case TutorialSteps.Distance:
					step = new DistanceTutorialStep();
					break;
            }
            if (step == null)
            {
                return false;
            }
			// The manager subscribes before the view, which subscribes in Show, so it is notified
			// first when the step completes.
			step.StepCompleted += OnStepComplete;
            // The view prefab comes from the TutorialStepRecord that matches this step.
            TutorialStepView view = TutorialStepsFactory.Create(tutorialStep);
            view.Show(step);
            step.Init();
            AnalyticsSender.LogEvent(string.Format("Tutorial {0} start", tutorialStep), AnalyticsParameters.LevelNumber.ToString(), tutorialStep.ToString());
            return true;
        }

        private void OnStepComplete(TutorialSteps tutorialStep)
        {            
            if (ContainerManager.Contains<ApplicationManager>())
            {
                ContainerManager.Get<ApplicationManager>().PlayerAccount.IncreaseTutorialStep(tutorialStep);
                // Saved right away, so a completed step stays completed in later sessions.
                ContainerManager.Get<ApplicationManager>().SavePlayerAccount();
            }
            if (onComplete != null)
            {
                onComplete();
            }
            AnalyticsSender.LogEvent(string.Format("Tutorial {0} complete", tutorialStep), AnalyticsParameters.LevelNumber.ToString(), tutorialStep.ToString());
        }

        #region IContainerItem

        Type IContainerItem.ItemType
        {
            get { return typeof(TutorialManager); }
        }

        void IDisposable.Dispose()
        {
        }

        #endregion
	}
}
