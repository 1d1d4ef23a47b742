/*
 * Asset of the prefabs, the jelly settings and the timings that GoalExplosionEffect uses for its
 * fuse, its explosion and its cleanup.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ExplosionConfig", menuName = "VFX/ExplosionConfig", order = 1)]
public class ExplosionSettings : ScriptableObject
{
    public GameObject goalExplosionPrefab;

    public GameObject goalPondsPrefab;

    public JellySettings jellyExplosionSettings;

    public float explosionDelay = 0.2f;

    public float destroyDelay = 2f;
}
