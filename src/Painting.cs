/*
 * Colors the ring of painting panels and repaints balls that leave its trigger. Init splits the
 * circle among the given colors and tints each active panel and glow. OnTriggerExit2D then maps a
 * ball's exit angle to one of those colors and sets the ball's tag, material and, optionally,
 * trail to it; Goal later compares that tag with its own. Exits are ignored until Init has run.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Extensions;
using Data.Records;
using UnityEngine;

/// <summary>
/// Represents MonoBehavior component for paining panels.
/// </summary>
public class Painting : MonoBehaviour
{
    [SerializeField]
    private MeshRenderer[] renderers;

    [SerializeField]
    private PanelDrawer[] panelDrawers;

    [SerializeField]
    private MeshRenderer[] glowRenderers;

    [SerializeField]
    private CircleDrawer[] glowDrawers;

    [SerializeField]
    private GlowActivator[] glowActivators;

    [SerializeField]
    private float glowLineSideGap;

    [SerializeField]
    private bool trailPainting = true;

    private ColorData[] colorsData;

    /// <summary>
    /// Distance in degrees between the painting panels.
    /// </summary>
    private const float PANELS_SPACE = 10f;

    public void Init(IEnumerable<ColorData> colorsData)
    {
        this.colorsData = colorsData.ToArray();
        // Panels share what remains after a 10° gap per color: 3 colors give (360 − 30) / 3 = 110°
        // each.
        float panelSize = (360f - PANELS_SPACE * this.colorsData.Length) / this.colorsData.Length;
        if (this.colorsData.Length == 1)
        {
            panelSize = 360f;
        }

        // Drawers beyond the color count are deactivated, and with no colors all of them are.
        // glowDrawers must be at least as long as panelDrawers, and renderers and glowRenderers at
        // least as long as the color list.
        for (int i = 0; i < panelDrawers.Length; i++)
        {
            var color = i >= this.colorsData.Length ? null : this.colorsData[i];
            var panel = panelDrawers[i];
            var glowCircle = glowDrawers[i];
            panel.gameObject.SetActive(color != null);
            glowCircle.gameObject.SetActive(color != null);
            if (color == null)
            {
                continue;
            }

            var renderer = renderers[i];
            var glowRenderer = glowRenderers[i];

            // Panels start at 5°: at 110° each they span 5–115, 125–235 and 245–355, leaving 10°
            // gaps, including the one across 0°.
            float currentAngle = 5f + (PANELS_SPACE + panelSize) * i;
            panel.Init(currentAngle, currentAngle + panelSize);
            // Glow lines are inset by glowLineSideGap on each side unless the panel covers the
            // full circle.
            float gap = panelSize != 360f ? glowLineSideGap : 0f;
            glowCircle.Init(currentAngle + gap, currentAngle + panelSize - gap);

            renderer.material.SetColor("_Color", color.Color);
            glowRenderer.material.SetColor("_Color", color.Color);
            // LinearToGammaSpace(0) is 0, so the emission color is zeroed.
            glowRenderer.material.SetColor("_EmissionColor", color.Color * Mathf.LinearToGammaSpace(0f));
        }
    }

    /// <summary>
    /// <see cref="MonoBehaviour"/>
    /// </summary>
    private void OnTriggerExit2D(Collider2D collision)
    {
        if(colorsData == null || !colorsData.Any())
        {
            return;
        }

        Vector3 shift = collision.transform.position - transform.position;
        // The exit point's angle is measured from the component's right axis around its forward
        // axis; negative values are shifted by 360 so the result lies in 0–360.
        float angle = Vector3.SignedAngle(transform.right, shift, transform.forward);
        if(angle < 0f)
        {
            angle += 360f;
        }

        // Zones are equal slices from 0°: with 3 colors the keys are 0, 120 and 240, and an exit
        // at 150° picks the zone starting at 120, the second color. Integer division rounds down,
        // so 7 colors give 51° zones. An angle of exactly 0 matches no key, and the ball is left
        // unpainted.
        int zoneSize = 360 / colorsData.Length;
        var zones = colorsData.ToDictionary(
            k => colorsData.IndexOf(k) * zoneSize, 
            c => c);
        var color = zones.LastOrDefault(c => c.Key < angle).Value;

        if(color == null)
        {
            return;
        }
        int colorIndex = colorsData.IndexOf(color);
        // glowActivators is indexed by color position, so it needs an entry for every color.
        glowActivators[colorIndex].Glow();
        collision.tag = color.ColorId;
        // Assumes the ball has a MeshRenderer in its children.
        var renderer = collision.gameObject.GetComponentInChildren<MeshRenderer>();
        renderer.material.SetColor("_Color", color.Color);
        renderer.material.SetColor("_EmissionColor", color.Color * Mathf.LinearToGammaSpace(0f));
        GlowActivator highlighter = collision.gameObject.GetComponentInChildren<GlowActivator>();
        if(highlighter != null)
        {
            highlighter.Glow();
        }

        if (trailPainting)
        {
            TrailRenderer trailRenderer = collision.gameObject.GetComponentInChildren<TrailRenderer>();
            if (trailRenderer != null)
            {
                trailRenderer.material.SetColor("_TintColor", color.Color);
            }
        }
    }

}
