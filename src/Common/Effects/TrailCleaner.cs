/*
 * Clears the trail's stored points each time the object is enabled, so a reactivated object starts
 * with an empty trail.
 */
using UnityEngine;

namespace Common.Effects
{
    [RequireComponent(typeof(TrailRenderer))]
    public sealed class TrailCleaner : MonoBehaviour
    {
        [SerializeField] private TrailRenderer trailRenderer;

        private void OnEnable()
        {
            trailRenderer.Clear();
        }
    }
}
