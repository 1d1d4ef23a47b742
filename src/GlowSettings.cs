/*
 * Asset with the curve, rate and duration that GlowActivator uses to shape its emission pulse.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GlowConfig", menuName = "VFX/GlowConfig", order = 1)]
public class GlowSettings : ScriptableObject
{
    public AnimationCurve emissionCurve;
    
    public float emissionRate = 1;

    public float emissionTime = 1;
}
