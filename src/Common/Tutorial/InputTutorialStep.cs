/*
 * Tutorial step that completes on the first player input. Init subscribes to the direction and
 * button events of the current input strategy. Deinit, which the base class runs on completion,
 * unsubscribes and releases the two alternate buttons. If no InputManager is registered, Init
 * subscribes to nothing and the step cannot complete.
 */
using UnityEngine;
using Common.Control;
using Container;
using System;

namespace Common.Tutorial
{
	public sealed class InputTutorialStep : TutorialStep
	{
		public InputTutorialStep() : base()
		{
			tutorialStep = TutorialSteps.Input;
		}

		public override void Init()
		{
			if (ContainerManager.Contains<InputManager>())
			{
				// The strategy is fetched again on each line, so Deinit only detaches these
				// handlers if GetStrategy returns the same instance then.
				ContainerManager.Get<InputManager>().GetStrategy().LeftManipulatorDirectionChanged += OnInputDetected;
				ContainerManager.Get<InputManager>().GetStrategy().RightManipulatorDirectionChanged += OnInputDetected;
				ContainerManager.Get<InputManager>().GetStrategy().RightButtonDown += OnInputDetected;
				ContainerManager.Get<InputManager>().GetStrategy().LeftButtonDown += OnInputDetected;
			}
		}

		public override void Deinit()
		{
			if (ContainerManager.Contains<InputManager>())
			{
				ContainerManager.Get<InputManager>().GetStrategy().LeftManipulatorDirectionChanged -= OnInputDetected;
				ContainerManager.Get<InputManager>().GetStrategy().RightManipulatorDirectionChanged -= OnInputDetected;
				ContainerManager.Get<InputManager>().GetStrategy().RightButtonDown -= OnInputDetected;
				ContainerManager.Get<InputManager>().GetStrategy().LeftButtonDown -= OnInputDetected;
			}

			// The buttons are released even when no InputManager is registered, so neither stays
			// marked as held after the step ends.
			UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetButtonUp(InputManager.ALT_RIGHT_BUTTON_NAME);
			UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetButtonUp(InputManager.ALT_LEFT_BUTTON_NAME);
		}

		private void OnInputDetected(Vector2 direction)
		{
			// A zero vector, as when a stick returns to rest, does not count as input.
			if (direction != Vector2.zero)
			{
				OnStepComplete();
			}
		}

		private void OnInputDetected()
		{
			OnStepComplete();
		}
	}
}
