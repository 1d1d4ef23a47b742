/*
 * Tutorial step that completes on the first CarUpgrade global event. Init adds the listener, and
 * Deinit, called from the base OnStepComplete, removes it so that later upgrades are ignored.
 */
using Common.EventsSystem;
using ColorSpin.Application;

namespace Common.Tutorial
{
	public sealed class UpgradeTutorialStep : TutorialStep
	{
		public UpgradeTutorialStep() : base()
		{
			tutorialStep = TutorialSteps.Upgrade;
		}

		public override void Init()
		{
			EventHolder<GlobalEvents>.Dispatcher.AddListener(GlobalEvents.CarUpgrade, OnUpgradeDetected);
		}

		public override void Deinit()
		{
			EventHolder<GlobalEvents>.Dispatcher.RemoveListener(GlobalEvents.CarUpgrade, OnUpgradeDetected);
		}

		private void OnUpgradeDetected()
		{
			OnStepComplete();
		}
	}
}
