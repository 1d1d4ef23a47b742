using System;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace Common.Control.Strategy
{
	public sealed class VirtualJoystickStrategy : IControlStrategy
	{
		public event Action LeftButtonDown = delegate { };
		public event Action RightButtonDown = delegate { };
		public event Action AltLeftButtonDown = delegate { };
		public event Action AltRightButtonDown = delegate { };

		public event Action<Vector2> LeftManipulatorDirectionChanged = delegate { };
		public event Action<Vector2> RightManipulatorDirectionChanged = delegate { };

		void IControlStrategy.DoUpdate()
		{
			// Like the keyboard strategy, both sticks are reported every frame, zero included.
			LeftManipulatorDirectionChanged(new Vector2(
				CrossPlatformInputManager.GetAxis(InputManager.LEFT_HORIZONTAL_AXIS_NAME),
				CrossPlatformInputManager.GetAxis(InputManager.LEFT_VERTICAL_AXIS_NAME)));
			RightManipulatorDirectionChanged(new Vector2(
				CrossPlatformInputManager.GetAxis(InputManager.RIGHT_HORIZONTAL_AXIS_NAME),
				CrossPlatformInputManager.GetAxis(InputManager.RIGHT_VERTICAL_AXIS_NAME)));

			if (CrossPlatformInputManager.GetButtonDown(InputManager.LEFT_BUTTON_NAME))
				LeftButtonDown();
			if (CrossPlatformInputManager.GetButtonDown(InputManager.RIGHT_BUTTON_NAME))
				RightButtonDown();
			if (CrossPlatformInputManager.GetButtonDown(InputManager.ALT_LEFT_BUTTON_NAME))
				AltLeftButtonDown();
			if (CrossPlatformInputManager.GetButtonDown(InputManager.ALT_RIGHT_BUTTON_NAME))
				AltRightButtonDown();
		}

		void IDisposable.Dispose()
		{}
	}
}
