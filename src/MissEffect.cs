/*
 * Makes a 2D physics object look as if it drops out of play. Fall disables its collider, reverses
 * its velocity and scales it by bounce, and schedules destruction after destroyDelay. The
 * coroutine meanwhile moves the object along world z at a growing speed and shrinks it along a
 * curve.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(CircleCollider2D))]
public class MissEffect : MonoBehaviour
{
    [SerializeField] private float startZvelocity = 0f;
    [SerializeField] private float gForce = 10f;
    [SerializeField] private AnimationCurve sizeCurve;
    [SerializeField] [Range(0f, 1f)] private float bounce = 1;
    [SerializeField] private float destroyDelay = 2f;

    public void Fall()
    {
        GetComponent<Collider2D>().enabled = false;
        // For example, bounce 0.5 turns a velocity of (4,0) into (-2,0), and bounce 1 gives a full
        // reversal at the same speed.
        GetComponent<Rigidbody2D>().velocity *= -1f * bounce;
        StartCoroutine(FallOff());
        Destroy(gameObject, destroyDelay);
    }

    IEnumerator FallOff()
    {
        TrailRenderer trail = GetComponentInChildren<TrailRenderer>();
        if (trail != null)
        {
            trail.enabled = false;
        }

        float timer = 0;
        float zVelocity = startZvelocity;
        Vector3 startSize = transform.localScale;
        // The loop runs for destroyDelay, the same delay passed to Destroy, and the coroutine ends
        // when the object is destroyed.
        while (timer < destroyDelay)
        {
            //apply velocity
            zVelocity += gForce * Time.deltaTime;
            // zVelocity grows by gForce per second of frame time and is added to the position once
            // per frame.
            transform.position += Vector3.forward * zVelocity;

            //size
            float t = sizeCurve.Evaluate(timer / destroyDelay);
            // The curve is sampled over normalized time 0..1, and its value scales the object from
            // zero to its starting scale; for example, 0.5 gives half the starting size.
            transform.localScale = Vector3.Lerp(Vector3.zero, startSize, t);

            timer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }
}
