/*
 * Handles a ball entering a colored goal. A ball whose tag equals the goal's color id counts as a
 * hit, and any other ball counts as a miss. Both outcomes are reported to the scene object named
 * "Gameplay"; Hit is reported only once the goal's remaining hits reach zero. Init must run first,
 * because it sets the color, the matching tag and the hit count. Follow-up motion is scheduled one
 * frame-delta later and run with DOTween. Goals with a PanelDrawer fly away and deactivate, while
 * other goals only trigger their explosion effect here.
 */
using System;
using ColorSpin.Application;
using Common.Effects;
using Container;
using Data.Records;
using DG.Tweening;
using UniRx;
using UnityEngine;

/// <summary>
/// Goal.
/// </summary>
public class Goal : MonoBehaviour
{
    [SerializeField]
    private GameObject fxTopPrefab;

    [SerializeField]
    private GameObject fxBigPrefab;

    [SerializeField]
    private GameObject fxBottomPrefab;

    [SerializeField]
    private MeshRenderer meshRenderer;

    /// <summary>
    /// Target color data.
    /// </summary>
    public ColorData ColorData { get; private set; }

    /// <summary>
    /// Number of hits for destruction.
    /// </summary>
    private int hitsForDestruction;

    /// <summary>
    /// Callback on hit.
    /// </summary>
    private Action onHit;

    /// <summary>
    /// Initializing.
    /// </summary>
    public void Init(ColorData colorData, Action onHit = null, int hitsForDestruction = 1)
    {
        ColorData = colorData;
        this.onHit = onHit;
        // Compared with each ball's tag, which Painting sets to the ball's color id.
        tag = colorData.ColorId;
        this.hitsForDestruction = hitsForDestruction;

        // Reading .material gives this renderer its own material instance, so each goal is tinted
        // independently.
        meshRenderer.material.SetColor("_Color", colorData.Color);
    }

    /// <summary>
    /// <see cref="MonoBehaviour"/>
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Detached goals and balls that a goal has already processed are ignored, so each ball is
        // counted once.
        if(transform.parent == null || !collision.enabled)
        {
            return;
        }
        if (collision.tag == tag)
        {
            // Disabling the ball's collider first prevents a second trigger from this goal or any
            // other.
            collision.enabled = false;
            hitsForDestruction--;
            onHit?.Invoke();

            // The ball is stopped; from here on its movement comes from tweens.
            collision.gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            if (hitsForDestruction <= 0)
            {
                if (ContainerManager.Contains<EffectsSystem>())
                {
                    ContainerManager.Get<EffectsSystem>().Play("TargetExplosion");
                }

                // The gameplay is looked up by scene object name on each destruction, and Hit
                // receives this goal's GameObject.
                GameObject.Find("Gameplay").GetComponent<Gameplay>().Hit(gameObject);
                var panel = GetComponent<PanelDrawer>();
                if (panel == null)
                {
                    // Z is dropped so the radius is measured in the XY plane: a goal 3 units from
                    // the centre places the ball at 2.5, just inside it.
                    var flatPosition = transform.position;
                    flatPosition.z = 0f;
                    float radius = flatPosition.magnitude;
                    float desirableRadius = radius - 0.5f;
                    collision.transform.position = collision.transform.position.normalized * desirableRadius;
                    var explosionEffect = GetComponent<GoalExplosionEffect>();
                    if (explosionEffect != null)
                    {
                        explosionEffect.Fuse(collision.transform.position, 0.3f);
                    }
                    // After Time.deltaTime on a scheduler that ignores time scale, the ball slides
                    // out to the goal's radius and shrinks over 0.02 s, then is destroyed.
                    Scheduler.MainThreadIgnoreTimeScale.Schedule(Scheduler.MainThreadIgnoreTimeScale.Now.AddSeconds(Time.deltaTime), (_) =>
                    {
                        var targetPosition = collision.transform.position.normalized * transform.position.magnitude;
                        collision.transform.DOMove(targetPosition, 0.02f);
                        collision.transform.DOScale(Vector3.zero, 0.02f)
                            .OnComplete(() =>
                            {
                                UnityEngine.Object.Destroy(collision.gameObject);
                            });
                    });
                }
                else
                {
                    // Detaching makes the parent check above ignore this goal from now on, and
                    // frees it from its parent's transform.
                    this.transform.SetParent(null);
                    Scheduler.MainThreadIgnoreTimeScale.Schedule(Scheduler.MainThreadIgnoreTimeScale.Now.AddSeconds(Time.deltaTime), (_) =>
                    {
                        // Flies 5 units outward along the ball's direction over 0.5 s while
                        // shrinking over 2.5 s, then is deactivated rather than destroyed.
                        var targetPosition = this.transform.position + (collision.transform.position).normalized * 5f;
                        transform.DOMove(targetPosition, 0.5f);
                        transform.DOScale(Vector3.zero, 2.5f)
                            .OnComplete(() => 
                            {
                                gameObject.SetActive(false);
                            });
                    });
                    var jelly = GetComponent<JellyMeshEffect>();
                    if(jelly != null)
                    {
                        jelly.Disturb(collision.transform.position, 0.3f, 1);
                    }
                    Scheduler.MainThreadIgnoreTimeScale.Schedule(Scheduler.MainThreadIgnoreTimeScale.Now.AddSeconds(Time.deltaTime), (_) =>
                    {
                        // The ball is pushed 0.5 units past its current radius and removed.
                        var targetPosition = collision.transform.position.normalized * (collision.transform.position.magnitude + 0.5f);
                        collision.transform.DOMove(targetPosition, 0.02f);
                        collision.transform.DOScale(Vector3.zero, 0.02f)
                            .OnComplete(() =>
                            {
                                UnityEngine.Object.Destroy(collision.gameObject);
                            });
                    });
                }
            }
            else
            {
                // A goal that still needs hits absorbs the ball the same way but is not destroyed.
                Scheduler.MainThreadIgnoreTimeScale.Schedule(Scheduler.MainThreadIgnoreTimeScale.Now.AddSeconds(Time.deltaTime), (_) =>
                {
                    collision.transform.DOMove((collision.transform.position).normalized * (collision.transform.position.magnitude + 0.5f), 0.02f);
                    collision.transform.DOScale(Vector3.zero, 0.02f)
                        .OnComplete(() =>
                        {
                            UnityEngine.Object.Destroy(collision.gameObject);
                        });
                });
                var jelly = GetComponent<JellyMeshEffect>();
                if(jelly != null)
                {
                    jelly.Disturb(collision.transform.position, 0.3f, 1);
                }
            }
            // The glow plays on every matching hit, final or not.
            var highlighter = GetComponent<GlowActivator>();
            if(highlighter != null)
            {
                highlighter.Glow();
            }
        }
        else
        {
            // Miss path: the collider is disabled so each ball reports at most one miss.
            collision.enabled = false;
            GameObject.Find("Gameplay").GetComponent<Gameplay>().Miss();
            MissEffect missEffect = collision.GetComponent<MissEffect>();
            if(missEffect != null)
            {
                // A ball with MissEffect is placed inside the goal before falling: 0.5 units
                // inside a plain goal's radius, or 0.3 inside a panel's inner radius.
                float desirableRadius = 0f;
                var panel = GetComponent<PanelDrawer>();
                if (panel == null)
                {
                    var flatPosition = transform.position;
                    flatPosition.z = 0f;
                    float radius = flatPosition.magnitude;
                    desirableRadius = radius - 0.5f;
                }
                else
                {
                    float radius = panel.GetInnerRadius();
                    desirableRadius = radius - 0.3f;
                }
                collision.transform.position = collision.transform.position.normalized * desirableRadius;
                missEffect.Fall();
            }
            // The jelly is disturbed on misses too, with 0 as the last argument where hits pass 1.
            var jelly = GetComponent<JellyMeshEffect>();
            if(jelly != null)
            {
                jelly.Disturb(collision.transform.position, 0.3f, 0);
            }
        }
    }
}
