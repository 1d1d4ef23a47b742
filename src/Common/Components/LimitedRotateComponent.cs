/*
 * Makes right manipulator turning depend on the left manipulator. It remembers the latest left
 * direction from the InputManager strategy. In the right-direction handler, it drops input while
 * the left direction is zero and otherwise scales the horizontal part by the left vertical value.
 */
using Common.Control;
using UnityEngine;

namespace Common.Components
{
    public sealed class LimitedRotateComponent : RotateComponent
    {
        private Vector2 leftManipulatorDirection = Vector2.zero;

        private void OnDestroy()
        {
            Deinit();
        }

        public override void Init(float speed)
        {
            base.Init(speed);
            if (Container.ContainerManager.Contains<InputManager>())
            {
                // Removing the handler first keeps repeated Init calls from subscribing it twice.
                Container.ContainerManager.Get<InputManager>().GetStrategy().LeftManipulatorDirectionChanged -= OnLeftManipulatorDirectionChanged;
                Container.ContainerManager.Get<InputManager>().GetStrategy().LeftManipulatorDirectionChanged += OnLeftManipulatorDirectionChanged;
            }
        }

        public override void Deinit()
        {
            if (Container.ContainerManager.Contains<InputManager>())
            {
                Container.ContainerManager.Get<InputManager>().GetStrategy().LeftManipulatorDirectionChanged -= OnLeftManipulatorDirectionChanged;
            }
            base.Deinit();
        }

        protected override void OnRightManipulatorDirectionChanged(Vector2 direction)
        {
            if (leftManipulatorDirection == Vector2.zero)
            {
                return;
            }
            // A left y of 0.5 halves a right x of 1 to 0.5; a negative left y reverses the turn
            // direction.
            direction.x *= leftManipulatorDirection.y;
            base.OnRightManipulatorDirectionChanged(direction);
        }

        private void OnLeftManipulatorDirectionChanged(Vector2 direction)
        {
            leftManipulatorDirection = direction;
        }
    }
}
