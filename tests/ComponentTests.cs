/*
 * Tests the Common movement components and triggers one at a time, on objects built in a fresh
 * game and moved forward in fixed 0.02-second frames. Make builds an object and runs one frame
 * before the test uses it. Joystick puts an InputManager with the virtual joystick strategy in the
 * container for the stick-driven components, and Dispose resets the axes it sets to zero.
 * Controller and Model are small fakes for the acceleration and damage managers. Controller's
 * speed is whatever it was last told, and Model loses the damage it is given from 100 health.
 */
using System;
using Common.AccelerationSystem;
using Common.Components;
using Common.Control;
using Common.Control.Strategy;
using Common.DamageSystem;
using Container;
using Example;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

namespace Tests
{
    /// <summary>The Common movement components and triggers, through their own public calls.</summary>
    public sealed class ComponentTests : IDisposable
    {
        private const float Frame = 0.02f;

        public ComponentTests()
        {
            TestGame.Fresh();
        }

        public void Dispose()
        {
            foreach (var axis in new[] { InputManager.LEFT_HORIZONTAL_AXIS_NAME, InputManager.LEFT_VERTICAL_AXIS_NAME,
                InputManager.RIGHT_HORIZONTAL_AXIS_NAME, InputManager.RIGHT_VERTICAL_AXIS_NAME })
            {
                CrossPlatformInputManager.SetAxis(axis, 0f);
            }
            TestGame.AssertNoExceptions();
        }

        private static GameObject Make(string name, params Type[] components)
        {
            var gameObject = new GameObject(name, components);
            EngineHost.Frame(Frame);
            return gameObject;
        }

        private static void Joystick()
        {
            var input = new InputManager();
            input.ApplyStrategy(new VirtualJoystickStrategy());
            ContainerManager.Add(input);
        }

        private static void Run(float seconds) => EngineHost.Run(seconds, Frame);

        private sealed class Controller : IAccelerationController
        {
            public float Speed;
            public void Accelerate(float targetSpeed) => Speed = targetSpeed;
            /// <summary>
            /// Each read builds a new model from the current Speed, so the managers see the latest
            /// value.
            /// </summary>
            public IAccelerationModel AccelerationModel => new AccelerationModel(Speed);
        }

        private sealed class Model : IDestroyableModel, IDestroyableController
        {
            public event Action HealthChanged = () => { };
            public event Action Destroyed = () => { };
            public bool Enemy { get; set; }
            public float Health { get; set; } = 100f;
            public void TakeDamage(float damage)
            {
                Health -= damage;
                HealthChanged();
            }
            public void Revive() => Health = 100f;
            public IDestroyableModel DestroyableModel => this;
            public void Dispose() { }
        }

        [Fact]
        public void MovingFollowsTheLeftStickAndAutoMovingGoesOnItsOwn()
        {
            Joystick();
            var move = Make("Mover").AddComponent<MoveComponent>();
            move.Init(new AccelerationModel(2f), Vector2.zero);
            CrossPlatformInputManager.SetAxis(InputManager.LEFT_VERTICAL_AXIS_NAME, 1f);
            Run(1f);
            // At speed 2 with the left stick pushed fully forward, one second moves the object 2
            // units along z; after Deinit a further second leaves it there.
            Assert.Equal(2f, move.transform.position.z, 1);
            move.Deinit();
            Run(1f);
            Assert.Equal(2f, move.transform.position.z, 1);

            var auto = Make("Auto").AddComponent<AutoMoveComponent>();
            auto.Init(new AccelerationModel(3f), new Vector2(0, 1));
            Run(1f);
            // AutoMoveComponent needs no stick: speed 3 along (0, 1) gives 3 units of z in one
            // second, so the direction's y maps to world z.
            Assert.Equal(3f, auto.transform.position.z, 1);
        }

        [Fact]
        public void RotatingTurnsTowardTheRightStickAtItsRateAndTheLimitedOneOnlyWhileMoving()
        {
            Joystick();
            var rotate = Make("Rotor").AddComponent<RotateComponent>();
            rotate.Init(90f);
            CrossPlatformInputManager.SetAxis(InputManager.RIGHT_HORIZONTAL_AXIS_NAME, 1f);
            Run(0.5f);
            // At 90 degrees a second, half a second turns 45 degrees toward the stick's right.
            // Another full second stops at 90, where forward matches the stick, rather than going
            // on to 180.
            Assert.Equal(45f, Vector3.Angle(Vector3.forward, rotate.transform.forward), 0);
            Run(1f);
            Assert.Equal(90f, Vector3.Angle(Vector3.forward, rotate.transform.forward), 0);

            var limited = Make("Limited").AddComponent<LimitedRotateComponent>();
            limited.Init(90f);
            Run(0.5f);
            // The limited rotator stays put while only the right stick is pushed; once the left
            // stick also moves, it turns at the same 90 degrees a second, 45 in half a second.
            Assert.Equal(0f, Vector3.Angle(Vector3.forward, limited.transform.forward), 0);
            CrossPlatformInputManager.SetAxis(InputManager.LEFT_VERTICAL_AXIS_NAME, 1f);
            Run(0.5f);
            Assert.Equal(45f, Vector3.Angle(Vector3.forward, limited.transform.forward), 0);
        }

        [Fact]
        public void FollowersTrackTheirTargets()
        {
            var target = Make("Target");
            var simple = Make("Simple").AddComponent<SimpleFollowComponent>();
            simple.Init(target.transform, null);
            var complex = Make("Complex").AddComponent<ComplexFollowComponent>();
            complex.Init(target.transform, 1f, 90f);
            var tail = Make("Tail").AddComponent<TailComponent>();
            tail.Init(target.transform, 0.1f);

            target.transform.position = new Vector3(5, 0, 0);
            Run(Frame);
            Assert.Equal(new Vector3(5, 0, 0), simple.transform.position);
            // After one frame the simple follower is already on the target, while the tail, with
            // its 0.1 delay, has not moved; 0.1 seconds later it has caught up.
            Assert.Equal(Vector3.zero, tail.transform.position);
            Run(0.1f);
            Assert.Equal(new Vector3(5, 0, 0), tail.transform.position);

            Run(1f);
            // ComplexFollowComponent, at speed 1 and 90 degrees a second, moves toward the target
            // and ends up facing it within 2 degrees.
            Assert.True(complex.transform.position.x > 0.3f);
            Assert.True(Vector3.Angle(complex.transform.forward, target.transform.position - complex.transform.position) < 2f);
        }

        [Fact]
        public void TrailDriftAndTiltReactToTheTargetTurning()
        {
            var car = Make("Car");
            var trail = Make("Trail").AddComponent<TrailComponent>();
            trail.transform.SetParent(car.transform);
            trail.Init(car.transform);
            // Wire.Go and Add build the tilt and drift objects, with Add given field names paired
            // with values; the drift object is activated only after its wheel effects are set.
            var tilt = Wire.Go("Tilt", car.transform).AddComponent<TiltOnRotationComponent>();
            var wheels = Make("Wheels", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            var driftObject = Wire.Go("Drift");
            var drift = driftObject.Add<DriftComponent>("leftWheelEffect", wheels, "rightWheelEffect", wheels);
            driftObject.SetActive(true);
            drift.Init(car.transform, new AccelerationModel(1f));

            // Twenty frames of 5 degrees each turn the car 100 degrees in 0.4 seconds. During that
            // turn the trail rises, the wheel particles emit and the tilt child leans. After a
            // second without turning, the trail settles back and emission stops.
            for (int i = 0; i < 20; i++)
            {
                car.transform.Rotate(new Vector3(0, 5, 0));
                Run(Frame);
            }
            Assert.True(trail.transform.localPosition.y > 0.1f);
            Assert.True(wheels.emission.enabled);
            Assert.NotEqual(0f, tilt.transform.localEulerAngles.y);
            Run(1f);
            Assert.True(trail.transform.localPosition.y < 0.01f);
            Assert.False(wheels.emission.enabled);
        }

        [Fact]
        public void FuelRunsOutAndAccelerationReachesItsTarget()
        {
            var tank = Make("Tank").AddComponent<GasTankComponent>();
            bool ranOut = false;
            tank.FuelRunOut += () => ranOut = true;
            tank.Init(1f);
            Run(0.9f);
            Assert.False(ranOut);
            Run(0.2f);
            // With 1 second of fuel, the run-out event has not fired at 0.9 seconds and has fired
            // by 1.1.
            Assert.True(ranOut);

            var acceleration = Make("Engine").AddComponent<AccelerationComponent>();
            float speed = 0f;
            int completed = 0;
            acceleration.SpeedChanged += s => speed = s;
            acceleration.AccelerationComplete += () => completed++;
            acceleration.Init(0f, 10f, 1f);
            Run(0.5f);
            // From 0 to 10 over 1 second the speed passes 5 at half time, and AccelerationComplete
            // fires once when 10 is reached. The same happens downward from 10 to 4, passing 7.
            Assert.Equal(5f, speed, 0);
            Assert.Equal(0, completed);
            Run(0.6f);
            Assert.Equal(10f, speed);
            Assert.Equal(1, completed);

            acceleration.Init(10f, 4f, 1f);
            Run(0.5f);
            Assert.Equal(7f, speed, 0);
            Assert.Equal(1, completed);
            Run(0.6f);
            Assert.Equal(4f, speed);
            Assert.Equal(2, completed);

            var body = Make("Body", typeof(Rigidbody)).AddComponent<DirectedForceComponent>();
            body.Init(new AccelerationModel(4f), Vector3.right);
            Run(Frame);
            // One frame sets the body's velocity to the direction times the speed, (1, 0, 0) × 4;
            // Deinit sets it back to zero at once.
            Assert.Equal(new Vector3(4, 0, 0), body.GetComponent<Rigidbody>().velocity);
            body.Deinit();
            Assert.Equal(Vector3.zero, body.GetComponent<Rigidbody>().velocity);
        }

        [Fact]
        public void TriggersActOnlyOnWhatTheyAreSetFor()
        {
            var other = Make("Other", typeof(Collider));
            var collider = other.GetComponent<Collider>();

            var trigger = Make("Trigger", typeof(Collider)).AddComponent<ColliderTrigger>();
            int entered = 0;
            trigger.SomethingEnter += t => entered++;
            EngineHost.Send(trigger.gameObject, "OnTriggerEnter", collider);
            trigger.Init();
            EngineHost.Send(trigger.gameObject, "OnTriggerEnter", collider);
            // The enter sent before Init is ignored, so only the second is counted, and Init turns
            // the collider into a trigger.
            Assert.Equal(1, entered);
            Assert.True(trigger.GetComponent<Collider>().isTrigger);

            var target = Make("Target").AddComponent<TargetTrigger>();
            int detected = 0;
            target.Init(other.transform, () => detected++);
            EngineHost.Send(target.gameObject, "OnTriggerEnter", Make("Stranger", typeof(Collider)).GetComponent<Collider>());
            EngineHost.Send(target.gameObject, "OnTriggerEnter", collider);
            // TargetTrigger fires only for the transform given to Init; the stranger's collider is
            // passed over.
            Assert.Equal(1, detected);

            var wall = Make("Wall").AddComponent<WallComponent>();
            other.transform.rotation = Quaternion.LookRotation(Vector3.left);
            EngineHost.Send(wall.gameObject, "OnTriggerEnter", collider);
            // The object that entered the wall while facing left still faces left afterward.
            Assert.True(Vector3.Angle(other.transform.forward, Vector3.left) < 0.1f);

            var accelerations = new AccelerationManager();
            ContainerManager.Add(accelerations);
            var controller = new Controller { Speed = 10f };
            accelerations.RegisterAccelerationController(controller, other.transform);
            var slow = Make("Slow").AddComponent<DecelerationTrigger>();
            slow.Init(0.5f);
            EngineHost.Send(slow.gameObject, "OnTriggerEnter", collider);
            // The deceleration trigger at 0.5 halves the registered controller's speed from 10 to
            // 5; Accelerate with 1 then brings it to 10.
            Assert.Equal(5f, controller.Speed);
            accelerations.Accelerate(other.transform, 1f);
            Assert.Equal(10f, controller.Speed);
            var replacement = new Controller { Speed = 3f };
            accelerations.RegisterAccelerationController(replacement, other.transform);
            accelerations.DeregisterAccelerationController(controller);
            accelerations.Accelerate(other.transform, 1f);
            Assert.Equal(10f, controller.Speed);
            // After the replacement is registered for the same transform and the first controller
            // is deregistered, only the replacement is accelerated, from 3 to 6; once it too is
            // deregistered, Accelerate changes nothing.
            Assert.Equal(6f, replacement.Speed);
            accelerations.DeregisterAccelerationController(replacement);
            accelerations.Accelerate(other.transform, 1f);
            Assert.Equal(6f, replacement.Speed);
        }

        [Fact]
        public void DamageGoesOnlyToTheOtherSideScaledByTheSourceSpeed()
        {
            var destroyables = new DestroyableManager();
            ContainerManager.Add(destroyables);
            var accelerations = new AccelerationManager();
            ContainerManager.Add(accelerations);
            var victim = Make("Victim", typeof(Collider));
            var model = new Model { Enemy = true };
            destroyables.RegisterDestroyableController(model, victim.transform);

            var damage = Make("Damage", typeof(Collider)).AddComponent<DamageTrigger>();
            Transform damaged = null;
            damage.Init(10f, true, t => damaged = t);
            EngineHost.Send(damage.gameObject, "OnTriggerEnter", victim.GetComponent<Collider>());
            Assert.Equal(100f, model.Health);
            // A source set with true does nothing to a model whose Enemy is true: health stays 100
            // and no callback runs.
            Assert.Null(damaged);

            damage.Init(10f, false, t => damaged = t);
            accelerations.RegisterAccelerationController(new Controller { Speed = 2f }, damage.transform);
            EngineHost.Send(damage.gameObject, "OnTriggerEnter", victim.GetComponent<Collider>());
            // Set with false, the same source deals 10 scaled by the speed 2 of the controller
            // registered on it, taking health from 100 to 80, and it reports the victim's
            // transform.
            Assert.Equal(80f, model.Health);
            Assert.Same(victim.transform, damaged);

            destroyables.DeregisterDestroyableController(model);
            // Deregistering the model also drops its transform from the manager.
            Assert.False(destroyables.IsRegistered(victim.transform));
        }

        [Fact]
        public void TheTextureSwapsAfterEachDelay()
        {
            var swapObject = Wire.Go("Swap", null, typeof(MeshRenderer));
            var textures = new[] { new Texture { name = "a" }, new Texture { name = "b" } };
            swapObject.Add<RendrerTextureSwapComponent>("meshRenderer", swapObject.GetComponent<MeshRenderer>(), "source", textures, "swapDelay", 0.5f);
            swapObject.SetActive(true);
            var material = swapObject.GetComponent<MeshRenderer>().material;
            Run(0.6f);
            Assert.Equal("b", material.mainTexture.name);
            Run(0.5f);
            // With a 0.5-second delay the texture is b by 0.6 seconds and back to a by 1.1,
            // wrapping to the first again.
            Assert.Equal("a", material.mainTexture.name);
        }
    }
}
