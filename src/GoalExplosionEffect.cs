/*
 * Fuse starts a jelly wobble from a source point and arms a timer. Once more than explosionDelay
 * seconds have passed, Update calls Explode once. Explode spawns explosion particles that use this
 * mesh as their emitter and material, and spawns pond particles tinted by the material color. It
 * then hides the renderer and any 2D collider and destroys the parent, or this object when there
 * is no parent, after destroyDelay. Start must run before Fuse, because Start looks up the jelly
 * component and the renderer.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class GoalExplosionEffect : MonoBehaviour
{
    [SerializeField]
    private ExplosionSettings settings;
    
    private bool isOn;

    private float timer;

    private JellyMeshEffect jellyMeshEffect;
    private MeshRenderer meshRenderer;
    
    // Start is called before the first frame update
    void Start()
    {
        jellyMeshEffect = GetComponent<JellyMeshEffect>();
        meshRenderer = GetComponent<MeshRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!isOn) return;
        
        timer += Time.deltaTime;
        // isOn is cleared right after, so each Fuse gives exactly one Explode.
        if (timer > settings.explosionDelay)
        {
            Explode();
            isOn = false;
        }
    }

    public void Fuse(Vector3 source, float sourceSize = 0f)
    {
        isOn = true;
        if (jellyMeshEffect != null)
        {
            // Without explosion jelly settings, the wobble uses the jelly component's own first
            // settings entry.
            if (settings.jellyExplosionSettings == null)
            {
                jellyMeshEffect.Disturb(source, sourceSize);
            }
            else
            {
                jellyMeshEffect.Disturb(source, settings.jellyExplosionSettings, sourceSize);
            }
        }
    }

    public void TestFuse()
    {
        Fuse(Vector3.zero);
    }

    private void Explode()
    {
        // The whole parent is the target of the delayed destroy, so a goal piece under a parent
        // removes the whole group.
        Transform wholeParent = transform.parent == null ? transform : transform.parent;

        if (settings.goalExplosionPrefab != null)
        {
            GameObject explosion = Instantiate(settings.goalExplosionPrefab, transform.position, 
                Quaternion.Euler(transform.eulerAngles), transform);
            ParticleSystem ps = explosion.GetComponent<ParticleSystem>();
            ParticleSystem[] psC = explosion.GetComponentsInChildren<ParticleSystem>();
            
            // Only the root particle system gets this mesh's material.
            Renderer rnd = ps.GetComponent<Renderer>();
            rnd.material = meshRenderer.material;

            for (int i = 0; i < psC.Length; i++)
            {
                // Particle modules are views into their system, so setting properties on these
                // local copies changes the particle system.
                ParticleSystem.ShapeModule shape = psC[i].shape;
                shape.meshRenderer = meshRenderer;
                ParticleSystem.VelocityOverLifetimeModule velocityOverLifetime = psC[i].velocityOverLifetime;
                // Rotates each velocity multiplier by the local rotation. For example, (0, 1, 0)
                // under a 90° z rotation becomes (-1, 0, 0).
                Vector3 newDir = Quaternion.Euler(transform.localEulerAngles) *
                                   new Vector3(velocityOverLifetime.xMultiplier, velocityOverLifetime.yMultiplier,
                                       velocityOverLifetime.zMultiplier);
                velocityOverLifetime.xMultiplier = newDir.x;
                velocityOverLifetime.yMultiplier = newDir.y;
                velocityOverLifetime.zMultiplier = newDir.z;
            }
        }

        if (settings.goalPondsPrefab != null)
        {
            GameObject pond = Instantiate(settings.goalPondsPrefab, transform.position, Quaternion.Euler(wholeParent.eulerAngles), wholeParent);

            foreach (ParticleSystem ps in pond.GetComponentsInChildren<ParticleSystem>())
            {
                ParticleSystem.MainModule main = ps.main;
                // Multiplies the start color by the material color, so a white start color under a
                // red material gives red particles.
                main.startColor = main.startColor.color * meshRenderer.material.color;
            }
        }

        meshRenderer.enabled = false;
        Collider2D col = GetComponent<Collider2D>();
        if (col != null)
        {
            col.enabled = false;
        }
        // The destroy is delayed, so the spawned child particles can play before they are removed
        // with the parent.
        Destroy(wholeParent.gameObject, settings.destroyDelay);
    }
}
