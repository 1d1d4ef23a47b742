// Part of the example, which plays the engine's part: the prefabs the game instantiates, laid out
// as the editor would hold them. Art is blank placeholders.
using System.Collections.Generic;
using Common.Effects;
using Common.Tutorial;
using ColorSpin.UI;
using UnityEngine;
using static Example.Wire;

namespace Example
{
    /// <summary>
    /// Builds each prefab as a fresh object graph and registers it with EngineHost under a name.
    /// Scenes.BuildLevel later fetches Ball, PanelGoal and the effect prefabs by those same names.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>The ids the game plays through the effects system.</summary>
        public static readonly string[] EffectIds =
            { "Shoot", "PanelHide", "PanelCreate", "BossLevelStart", "TargetExplosion", "LevelComplete", "BallStuck" };

        /// <summary>
        /// Each goal's Body sits this far along x from its root's origin, so the body is offset
        /// from the point where the root is placed.
        /// </summary>
        public const float GoalRadius = 3.5f;

        /// <summary>Registers every prefab under the name the game's data and scenes use.</summary>
        public static void Register()
        {
            EngineHost.RegisterAsset("Ball", Ball());
            // Registers Goal1 to Goal3. Form 1 gets a cube body of size 0.6, form 2 an 18-sided
            // cone of bottom radius 0.35, and form 3 a 6-sided cone of bottom radius 0.45.
            for (int i = 1; i <= 3; i++) EngineHost.RegisterAsset("Goal" + i, Goal("Goal" + i, i));
            EngineHost.RegisterAsset("PanelGoal", PanelGoal());
            EngineHost.RegisterAsset("TutorialStepView", TutorialStep());
            // Each effect is registered as its id followed by "Effect", for example "ShootEffect".
            // BuildLevel uses the same rule when it fills the effects system.
            foreach (var id in EffectIds) EngineHost.RegisterAsset(id + "Effect", Effect(id));
        }

        /// <summary>
        /// Returns a new settings instance on every call, so each jelly effect gets two entries of
        /// its own rather than shared ones.
        /// </summary>
        public static JellySettings Jelly()
        {
            var jelly = ScriptableObject.CreateInstance<JellySettings>();
            jelly.amplitudeCurve = Curve(0, 0, 0.5f, 1, 1, 0);
            jelly.frequencyCurve = Curve(0, 1, 1, 1);
            jelly.distortionRate = 0.2f;
            return jelly;
        }

        /// <summary>
        /// Returns a new instance per call; BuildLevel asks for one for each of the three painter
        /// glows.
        /// </summary>
        public static GlowSettings Glow()
        {
            var glow = ScriptableObject.CreateInstance<GlowSettings>();
            glow.emissionCurve = Curve(0, 1, 1, 0);
            glow.emissionTime = 0.5f;
            return glow;
        }

        /// <summary>
        /// The ball has the Rigidbody2D and CircleCollider2D that Game.BallInFlight looks for, and
        /// is tagged "Ball". Its Trail child starts with the trail disabled.
        /// </summary>
        private static GameObject Ball()
        {
            var ball = Go("Ball", null, typeof(MeshFilter), typeof(MeshRenderer), typeof(Rigidbody2D), typeof(CircleCollider2D));
            ball.tag = "Ball";
            ball.Add<MissEffect>("sizeCurve", Curve(0, 1, 1, 0), "destroyDelay", 1f);
            var trail = Go("Trail", ball.transform).AddComponent<TrailRenderer>();
            trail.enabled = false;
            return ball;
        }

        /// <summary>
        /// Builds one goal as an empty root with a Body child, where form picks the body's mesh
        /// drawer. Any form other than 1 or 2 draws the 6-sided cone.
        /// </summary>
        private static GameObject Goal(string name, int form)
        {
            var root = Go(name);
            var body = Go("Body", root.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(CircleCollider2D));
            body.transform.localPosition = new Vector3(GoalRadius, 0, 0);
            var filter = body.GetComponent<MeshFilter>();
            if (form == 1) body.Add<CubeDrawer>("meshFilter", filter, "size", 0.6f);
            else body.Add<ConeDrawer>("meshFilter", filter, "height", 0.8f, "bottomRadius", form == 2 ? 0.35f : 0.45f, "nbSides", form == 2 ? 18 : 6);
            // The Goal sits on Body, which has a parent, so Game.Goals counts it. Its collider is
            // the CircleCollider2D added with the body.
            body.Add<Goal>("meshRenderer", body.GetComponent<MeshRenderer>());
            body.Add<JellyMeshEffect>("settingsList", new List<JellySettings> { Jelly(), Jelly() });
            // The explosion settings keep their default values.
            var explosion = ScriptableObject.CreateInstance<ExplosionSettings>();
            body.Add<GoalExplosionEffect>("settings", explosion);
            return root;
        }

        /// <summary>
        /// Unlike the numbered goals, this Goal is on a Panel that carries a PanelDrawer, so
        /// Game.Hit never adds it to its exploding set.
        /// </summary>
        private static GameObject PanelGoal()
        {
            var root = Go("PanelGoal");
            var panel = Go("Panel", root.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(PolygonCollider2D));
            panel.Add<PanelDrawer>("radiusIn", 3f, "radiusOut", 4f, "polygonCollider", panel.GetComponent<PolygonCollider2D>(), "configurateCollider", true);
            panel.Add<Goal>("meshRenderer", panel.GetComponent<MeshRenderer>());
            panel.Add<JellyMeshEffect>("settingsList", new List<JellySettings> { Jelly(), Jelly() });
            // The progress view gets one Item as its template and is told not to hide on awake.
            var progress = Go("GoalProgress", panel.transform);
            var item = Go("Item", progress.transform, typeof(SpriteRenderer));
            var itemView = item.Add<GoalProgressItemView>();
            itemView.itemSprite = item.GetComponent<SpriteRenderer>();
            progress.Add<GoalProgressView>("progressViewTemplate", itemView, "hideOnAwake", false);
            return root;
        }

        private static GameObject TutorialStep()
        {
            var view = Go("TutorialStepView", null, typeof(RectTransform));
            Text("Hint", view.transform, "Move the stick");
            view.Add<TutorialStepView>();
            return view;
        }

        /// <summary>
        /// Builds an effect as a CompositeEffect over a SoundEffect whose blank 0.3 s clip is named
        /// after the id. Only TargetExplosion adds a particle system effect, with a 0.3 s duration
        /// and a 0.2 s start lifetime.
        /// </summary>
        private static GameObject Effect(string id)
        {
            var root = Go(id + "Effect");
            var sound = Go("Sound", root.transform, typeof(AudioSource));
            var source = sound.GetComponent<AudioSource>();
            source.clip = new AudioClip { name = id, length = 0.3f };
            var effects = new List<Effect> { sound.Add<SoundEffect>("audioSource", source) };
            if (id == "TargetExplosion")
            {
                var particles = Go("Particles", root.transform, typeof(ParticleSystem));
                particles.GetComponent<ParticleSystem>().duration = 0.3f;
                particles.GetComponent<ParticleSystem>().startLifetime = 0.2f;
                effects.Add(particles.Add<ParticleSystemEffect>("effect", particles.GetComponent<ParticleSystem>()));
            }
            root.Add<CompositeEffect>("effects", effects);
            return root;
        }
    }
}
