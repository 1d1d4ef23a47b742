/*
 * Turns keyboard and mouse state into control events on each update the InputManager drives. WASD
 * keys sum into one direction raised as the left-manipulator direction every frame, which is zero
 * when no key is held. The mouse position is raised as the right-manipulator direction.
 */
using System;
using UnityEngine;

namespace Common.Control.Strategy
{
	public sealed class KeyboardStrategy : IControlStrategy
	{
		public event Action LeftButtonDown = delegate { };
		public event Action RightButtonDown = delegate { };
		public event Action AltLeftButtonDown = delegate { };
		public event Action AltRightButtonDown = delegate { };

		public event Action<Vector2> LeftManipulatorDirectionChanged = delegate { };
		public event Action<Vector2> RightManipulatorDirectionChanged = delegate { };

		void IControlStrategy.DoUpdate()
		{
			var direction = Vector2.zero;
			// Opposite keys cancel, so D with A gives x = 0. W with D gives (1, 1), which is not
			// normalized.
			if (Input.GetKey(KeyCode.D))
				direction += Vector2.right;
			if (Input.GetKey(KeyCode.A))
				direction -= Vector2.right;
			if (Input.GetKey(KeyCode.W))
				direction += Vector2.up;
			if (Input.GetKey(KeyCode.S))
				direction -= Vector2.up;

			LeftManipulatorDirectionChanged(direction);

            RightManipulatorDirectionChanged(Input.mousePosition);
		}

		void IDisposable.Dispose()
		{}
	}
}
