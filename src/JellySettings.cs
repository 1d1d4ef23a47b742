/*
 * Asset of the curves and timings for JellyMeshEffect's wobble. The curves are sampled at elapsed
 * time divided by distortionTime, and the effect ends after distortionTime plus relaxTime.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "JellyConfig", menuName = "VFX/JellyConfig", order = 1)]
public class JellySettings : ScriptableObject
{
    public AnimationCurve amplitudeCurve;

    public AnimationCurve frequencyCurve;

    public float distortionRate = 1;

    public float frequency = 1;

    public float distortionTime = 1;

    public float relaxTime = 0.5f;

    public float propagationSpeed = 1;
}
