/*
 * Pulses a material's emission along a GlowSettings curve. Glow restarts the timer and captures
 * the current color. Each frame, the emission color is that color scaled by the curve at timer /
 * emissionTime times emissionRate, converted to gamma space.
 */
using UnityEngine;

[RequireComponent (typeof (MeshRenderer))]
public class GlowActivator : MonoBehaviour
{
    [SerializeField]
    private GlowSettings settings;
    
    private MeshRenderer mr;

    private Color baseColor;

    /// <summary>
    /// Starts at 100, so before any Glow the curve is sampled far past its end.
    /// </summary>
    private float timer = 100;

    public void Glow()
    {
        timer = 0;
        baseColor = mr.material.color;
    }
    
    // Start is called before the first frame update
    void Start()
    {
        mr = GetComponent<MeshRenderer>();
        baseColor = mr.material.color;
    }

    // Update is called once per frame
    void Update()
    {
        float emissionT = timer/settings.emissionTime;
        float emissionRateMod = settings.emissionCurve.Evaluate(emissionT)*settings.emissionRate;

        // With emissionRate 2 and a curve value of 0.5, the scale is 1, and LinearToGammaSpace(1)
        // is 1, so the emission equals the base color.
        Color emissionColorBase = baseColor*Mathf.LinearToGammaSpace(emissionRateMod);
        mr.material.SetColor("_EmissionColor", emissionColorBase);
        timer += Time.deltaTime;
    }
}
