/*
 * Moves the object along its own forward axis from the input manager's left-manipulator direction,
 * scaled by the acceleration model's current speed and frame time. Init stores the model and
 * subscribes to the strategy current at that moment. Deinit, also run from OnDestroy,
 * unsubscribes.
 */
using Common.AccelerationSystem;
using Common.Control;
using Container;
using UnityEngine;

namespace Common.Components
{
	public class MoveComponent : MonoBehaviour
	{
		protected IAccelerationModel accelerationModel;

		private void OnDestroy()
		{
			Deinit();
		}

		public virtual void Init(IAccelerationModel accelerationModel, Vector2 dirction)
		{
			this.accelerationModel = accelerationModel;

			if (ContainerManager.Contains<InputManager>())
			{
				// Removing before adding keeps repeated Init calls from subscribing the handler
				// twice.
				ContainerManager.Get<InputManager>()
					.GetStrategy()
					.LeftManipulatorDirectionChanged -= OnLeftManipulatorDirectionChanged;

				ContainerManager.Get<InputManager>()
					.GetStrategy()
					.LeftManipulatorDirectionChanged += OnLeftManipulatorDirectionChanged;
			}
		}

		public virtual void Deinit()
		{
			if (ContainerManager.Contains<InputManager>())
			{
				ContainerManager.Get<InputManager>()
					.GetStrategy()
					.LeftManipulatorDirectionChanged -= OnLeftManipulatorDirectionChanged;
			}
		}

		protected virtual void OnLeftManipulatorDirectionChanged(Vector2 direction)
		{
			// Only direction.y drives motion and x is ignored; e.g. y = 1, speed 5 and deltaTime
			// 0.02 give 0.1 units forward this frame, while a negative y moves backward.
			var movement = Vector3.forward * direction.y * accelerationModel.CurrentSpeed * Time.deltaTime;
			transform.Translate(movement, Space.Self);
		}
	}
}
