/*
 * Turns the attached collider into a trigger and republishes its enter and exit contacts as
 * SomethingEnter and SomethingExit with the other object's transform. This happens only while the
 * component is between Init and Deinit.
 */
using System;
using Container;
using UnityEngine;

namespace Common.Components
{
    [RequireComponent(typeof(Collider))]
    public sealed class ColliderTrigger : MonoBehaviour
    {
        [SerializeField]
        private bool inited;
        [SerializeField]
        private Collider colliderTrigger;

        public event Action<Transform> SomethingEnter = a => {};
        public event Action<Transform> SomethingExit = a => {};

        private void Awake()
        {
            if (colliderTrigger == null)
            {
                colliderTrigger = GetComponent<Collider>();
            }
            // Forced on so that Unity delivers OnTriggerEnter and OnTriggerExit rather than
            // collision callbacks.
            colliderTrigger.isTrigger = true;
        }

        public void Init()
        {
            inited = true;
        }

        public void Deinit()
        {
            inited = false;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (!inited)
            {
                return;
            }
            SomethingEnter(other.transform);
        }

        private void OnTriggerExit(Collider other)
        {
            if (!inited)
            {
                return;
            }
            SomethingExit(other.transform);
        }
    }
}
