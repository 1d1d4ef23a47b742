/*
 * Turns the object about the world up axis toward a 2D input direction, capped at turnRate degrees
 * per second and optionally scaled by an acceleration model's speed. Init subscribes one handler
 * to the right-manipulator direction, and the left and right buttons (main and alternate) feed a
 * sideways direction into that same handler. Deinit, also run from OnDestroy, removes every
 * subscription.
 */
using Common.AccelerationSystem;
using Common.Control;
using Container;
using UnityEngine;

namespace Common.Components
{
	public class RotateComponent : MonoBehaviour
	{
		[SerializeField]
		protected float turnRate;
		/// <summary>
		/// Stays null when only the one-argument Init is used, and then the turn cap is not scaled
		/// by speed.
		/// </summary>
		private IAccelerationModel accelerationModel;
        
		private void OnDestroy()
		{
			Deinit();
		}

		public virtual void Init(float turnRate)
		{
			this.turnRate = turnRate;

			if (ContainerManager.Contains<InputManager>())
			{
				// Each handler is removed before it is added, so calling Init again does not
				// subscribe it twice.
				ContainerManager.Get<InputManager>()
					.GetStrategy()
					.RightManipulatorDirectionChanged -= OnRightManipulatorDirectionChanged;

				ContainerManager.Get<InputManager>().GetStrategy().LeftButtonDown -= OnLeftButtonDown;
				ContainerManager.Get<InputManager>().GetStrategy().RightButtonDown -= OnRightButtonDown;
				ContainerManager.Get<InputManager>().GetStrategy().AltLeftButtonDown -= OnLeftButtonDown;
				ContainerManager.Get<InputManager>().GetStrategy().AltRightButtonDown -= OnRightButtonDown;

				ContainerManager.Get<InputManager>()
					.GetStrategy()
					.RightManipulatorDirectionChanged += OnRightManipulatorDirectionChanged;

				ContainerManager.Get<InputManager>().GetStrategy().LeftButtonDown += OnLeftButtonDown;
				ContainerManager.Get<InputManager>().GetStrategy().RightButtonDown += OnRightButtonDown;
				ContainerManager.Get<InputManager>().GetStrategy().AltLeftButtonDown += OnLeftButtonDown;
				ContainerManager.Get<InputManager>().GetStrategy().AltRightButtonDown += OnRightButtonDown;
			}
		}

		public virtual void Init(float turnRate, IAccelerationModel accelerationModel)
		{
			this.accelerationModel = accelerationModel;

			Init(turnRate);
		}

		public virtual void Deinit()
		{
			if (ContainerManager.Contains<InputManager>())
			{
				ContainerManager.Get<InputManager>()
					.GetStrategy()
					.RightManipulatorDirectionChanged -= OnRightManipulatorDirectionChanged;

				ContainerManager.Get<InputManager>().GetStrategy().LeftButtonDown -= OnLeftButtonDown;
				ContainerManager.Get<InputManager>().GetStrategy().RightButtonDown -= OnRightButtonDown;
				ContainerManager.Get<InputManager>().GetStrategy().AltLeftButtonDown -= OnLeftButtonDown;
				ContainerManager.Get<InputManager>().GetStrategy().AltRightButtonDown -= OnRightButtonDown;
			}
		}

		protected virtual void OnRightManipulatorDirectionChanged(Vector2 direction)
		{
		    if (direction == Vector2.zero)
		        return;
            
			// The input is read as an x/z heading on the ground plane.
			var from = new Vector3(direction.x, 0, direction.y);
			var maxDegreesDelta = turnRate * Time.deltaTime;

			if (accelerationModel != null)
			{
				maxDegreesDelta *= accelerationModel.CurrentSpeed;
			}

			// Vector3.Angle is unsigned, at most 180, and is clamped to the cap; turnRate 90,
			// deltaTime 0.02 and speed 2 give a cap of 3.6 degrees this frame.
			var angle = Vector3.Angle(from, transform.forward);

			if (angle > maxDegreesDelta)
			{
				angle = maxDegreesDelta;
			}

			// A positive cross-product y means the heading lies to the left of forward, so the
			// turn is made negative to rotate left.
			if (Vector3.Cross(from, transform.forward).y > 0)
			{
				angle *= -1;
			}

			transform.Rotate(Vector3.up*angle);
		}

		protected virtual void OnLeftButtonDown()
		{
			// -transform.right flattened to x/z points to the object's left, so each left-button
			// event turns it one capped step left.
			var direction = -transform.right;
			OnRightManipulatorDirectionChanged(new Vector2(direction.x, direction.z));
		}

		protected virtual void OnRightButtonDown()
		{
			var direction = transform.right;
			OnRightManipulatorDirectionChanged(new Vector2(direction.x, direction.z));
		}
	}
}
