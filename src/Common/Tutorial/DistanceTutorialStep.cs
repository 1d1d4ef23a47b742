/*
 * Tutorial step tagged Distance whose Init subscribes to nothing, so nothing within it ever
 * completes the step.
 */
namespace Common.Tutorial
{
	public sealed class DistanceTutorialStep : TutorialStep
	{
		public DistanceTutorialStep() : base()
		{
			tutorialStep = TutorialSteps.Distance;
		}

		public override void Init()
		{
		}

		public override void Deinit()
		{
		}
	}
}
