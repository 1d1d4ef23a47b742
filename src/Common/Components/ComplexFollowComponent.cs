/*
 * Steers an object toward a target each frame. It first turns around the world up axis by at most
 * turnRate degrees per second, then moves along its own forward at speed. Init sets the target and
 * starts the loop; a null or destroyed target leaves the object in place.
 */
using System;
using UniRx;
using UnityEngine;

namespace Common.Components
{
    public class ComplexFollowComponent : MonoBehaviour
    {
        [SerializeField]
        private Transform target;
        [SerializeField]
        private float speed;
        [SerializeField]
        private float turnRate;

        private IDisposable updater;

        private void OnDestroy()
        {
            Deinit();
        }

        public virtual void Init(Transform target, float speed, float turnRate)
        {
            this.target = target;
            this.speed = speed;
            this.turnRate = turnRate;
            if (updater != null)
            {
                updater.Dispose();
            }

            updater = Observable.EveryGameObjectUpdate().Subscribe(_ => DoUpdate());
        }

        public virtual void Deinit()
        {
            if (updater != null)
            {
                updater.Dispose();
            }
        }

        private void DoUpdate()
        {
            if (target == null)
            {
                return;
            }
            Rotate();
            Move();
        }

        private void Rotate()
        {
            Vector3 targetDir = target.position - transform.position;
            // Largest turn allowed this frame: a turnRate of 90 with a 0.02 second frame allows
            // 1.8 degrees.
            float step = turnRate * Time.deltaTime;
            float angle = Vector3.Angle(targetDir, transform.forward);
            if (angle > step)
            {
                angle = step;
            }
            // A positive cross product y means the target lies to the left, so the turn is made
            // negative.
            if (Vector3.Cross(targetDir, transform.forward).y > 0)
            {
                angle *= -1;
            }
            transform.Rotate(Vector3.up * angle);
        }

        private void Move()
        {
            transform.Translate(Vector3.forward * speed * Time.deltaTime);
        }
    }
}
