/*
 * View for a tutorial step that hides itself when its target raises StepCompleted, and
 * unsubscribes from the target when hidden.
 */
using Common.GUI;

namespace Common.Tutorial
{
	public sealed class TutorialStepView : BaseTargetViewer<TutorialStep>
	{
		public override void Show(TutorialStep target)
		{
			base.Show(target);
			Target.StepCompleted += OnStepComplete;
		}

		public override void Hide()
		{
			// The null check lets Hide run when no target is set.
			if (Target != null)
			{
				Target.StepCompleted -= OnStepComplete;
			}
			base.Hide();
		}

		private void OnStepComplete(TutorialSteps tutorialStep)
		{
			Hide();
		}
	}
}
