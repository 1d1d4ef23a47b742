/*
 * Builds drawer and effect components on bare game objects and checks the meshes, colliders and
 * timed effects they produce. Serialized fields are set by name through the Wire and Add helpers.
 * Each test starts from a fresh game, and Dispose fails it on any logged exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The drawn meshes and the goal effects, through their own public calls.</summary>
    public sealed class MeshTests : IDisposable
    {
        public MeshTests()
        {
            TestGame.Fresh();
        }

        public void Dispose()
        {
            TestGame.AssertNoExceptions();
        }

        /// <summary>
        /// Fields are set by the layout callback before SetActive. One 0.02 s frame then runs, so
        /// the components are active and have had a frame before the test calls them.
        /// </summary>
        private static GameObject Make(string name, Action<GameObject> layout, params Type[] components)
        {
            var gameObject = Wire.Go(name, null, components);
            layout(gameObject);
            gameObject.SetActive(true);
            EngineHost.Frame(0.02f);
            return gameObject;
        }

        /// <summary>
        /// Distance from the z axis, ignoring depth.
        /// </summary>
        private static float Radius(Vector3 v) => new Vector2(v.x, v.y).magnitude;

        [Fact]
        public void APanelIsARingSectorOfItsAnglesWithItsOutlineAsCollider()
        {
            PanelDrawer panel = null;
            var go = Make("Panel", g => panel = g.Add<PanelDrawer>("radiusIn", 3f, "radiusOut", 4f, "thickness", 0.5f,
                "polygonCollider", g.GetComponent<PolygonCollider2D>(), "configurateCollider", true),
                typeof(MeshFilter), typeof(MeshRenderer), typeof(PolygonCollider2D));
            // The sector runs from 30 to 120 degrees between radii 3 and 4, so 4 faces of 5 points
            // plus 8 more give 28 vertices.
            panel.Init(30f, 120f);
            var mesh = go.GetComponent<MeshFilter>().mesh;

            // 90 degrees: 2 inner and 3 outer points per face.
            Assert.Equal(4 * (2 + 3) + 8, mesh.vertices.Length);
            // On the first face, vertices 0 and 1 are the inner points and 2 to 4 the outer ones.
            // Vertex 0 sits at 30 degrees and vertex 4 at 120.
            Assert.Equal(3f, Radius(mesh.vertices[0]), 3);
            Assert.Equal(30f, (float)Math.Atan2(mesh.vertices[0].y, mesh.vertices[0].x) * Mathf.Rad2Deg, 2);
            Assert.Equal(4f, Radius(mesh.vertices[2]), 3);
            Assert.Equal(120f, (float)Math.Atan2(mesh.vertices[4].y, mesh.vertices[4].x) * Mathf.Rad2Deg, 2);
            Assert.All(mesh.triangles, t => Assert.InRange(t, 0, mesh.vertices.Length - 1));

            var collider = go.GetComponent<PolygonCollider2D>();
            // One path a face of the solid panel; the first is the front face's outline.
            Assert.Equal(6, collider.pathCount);
            // Points is the first path only: the front outline with its 2 inner and 3 outer
            // points.
            Assert.Equal(2, collider.points.Count(p => Math.Abs(p.magnitude - 3f) < 1e-3f));
            Assert.Equal(3, collider.points.Count(p => Math.Abs(p.magnitude - 4f) < 1e-3f));
            Assert.Equal(3f, panel.GetInnerRadius());
        }

        [Fact]
        public void ACircleCoversItsArcBetweenItsRadii()
        {
            CircleDrawer circle = null;
            var go = Make("Circle", g => circle = g.Add<CircleDrawer>("meshFilter", g.GetComponent<MeshFilter>(), "radiusIn", 1f, "radiusOut", 2f),
                typeof(MeshFilter));
            // A 180-degree arc between radii 1 and 2 has 3 inner and 5 outer vertices. Inner
            // vertex 2 is the end at 180 degrees, hence x = -1. The mesh has 6 triangles, or 18
            // indices.
            circle.Init(0f, 180f);
            var vertices = go.GetComponent<MeshFilter>().mesh.vertices;

            Assert.Equal(3 + 5, vertices.Length);
            Assert.Equal(1f, Radius(vertices[0]), 3);
            Assert.Equal(-1f, vertices[2].x, 3);
            Assert.Equal(2f, Radius(vertices[7]), 3);
            Assert.Equal(6 * 3, go.GetComponent<MeshFilter>().mesh.triangles.Length);

            // Resizing rebuilds the mesh, so the last outer vertex moves out to the new radius 3.
            circle.ResizeCircle(1f, 3f, 360f);
            Assert.Equal(3f, Radius(go.GetComponent<MeshFilter>().mesh.vertices.Last()), 3);
        }

        [Fact]
        public void AConeAndACubeHaveTheirSizes()
        {
            var cone = Make("Cone", g => g.Add<ConeDrawer>("meshFilter", g.GetComponent<MeshFilter>(), "height", 2f, "bottomRadius", 0.5f, "nbSides", 6),
                typeof(MeshFilter)).GetComponent<MeshFilter>().mesh;
            // For 6 sides the expected count is 2 * 7 + 6 * 2 + 2 = 28 vertices. The top is at
            // height 2, the base points at y = 0 reach radius 0.5, and every vertex has a uv.
            Assert.Equal(2 * 7 + 6 * 2 + 2, cone.vertices.Length);
            Assert.Equal(2f, cone.vertices.Max(v => v.y), 3);
            Assert.Equal(0.5f, cone.vertices.Where(v => v.y == 0).Max(v => new Vector2(v.x, v.z).magnitude), 3);
            Assert.Equal(cone.vertices.Length, cone.uv.Length);

            var cube = Make("Cube", g => g.Add<CubeDrawer>("meshFilter", g.GetComponent<MeshFilter>(), "size", 2f),
                typeof(MeshFilter)).GetComponent<MeshFilter>().mesh;
            // 4 vertices and 2 triangles per face give 24 vertices and 36 indices. Size 2 puts
            // every vertex at 1 on its largest axis.
            Assert.Equal(24, cube.vertices.Length);
            Assert.Equal(36, cube.triangles.Length);
            Assert.All(cube.vertices, v => Assert.Equal(1f, Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z))), 3));
        }

        [Fact]
        public void AJellyWobblesThenSettlesAndAnExplosionHidesAndRemovesTheGoal()
        {
            // Register makes the Goal1 and Ball assets findable. The goal's mesh and effects are
            // on its first child.
            Prefabs.Register();
            var parent = Wire.Go("Parent");
            parent.SetActive(true);
            var goal = UnityEngine.Object.Instantiate((GameObject)EngineHost.FindAsset("Goal1"), parent.transform);
            EngineHost.Frame(0.02f);
            var body = goal.transform.GetChild(0).gameObject;
            var start = body.GetComponent<MeshFilter>().mesh.vertices.ToArray();

            // After fusing, the body is still drawn at 0.1 s. By 0.3 s its renderer and collider
            // are off, by 0.8 s the mesh has moved more than 0.05, and by 1.6 s it has settled
            // below 0.02.
            body.GetComponent<GoalExplosionEffect>().Fuse(body.transform.position);
            Game.Wait(0.1f);
            Assert.True(body.GetComponent<MeshRenderer>().enabled);
            Game.Wait(0.2f);
            Assert.False(body.GetComponent<MeshRenderer>().enabled);
            Assert.False(body.GetComponent<Collider2D>().enabled);
            Game.Wait(0.5f);
            Func<float> moved = () => start.Zip(body.GetComponent<MeshFilter>().mesh.vertices, (a, b) => (a - b).magnitude).Max();
            Assert.True(moved() > 0.05f);
            Game.Wait(0.8f);
            Assert.True(moved() < 0.02f);
            Game.Wait(1f);
            // Unity's overloaded == reports a destroyed object as null. By 2.6 s the goal is gone,
            // but its parent is kept.
            Assert.True(goal == null);
            Assert.NotNull(Game.Find("Parent"));

            var still = Prefabs.Jelly();
            still.distortionRate = 0f;
            var explosion = ScriptableObject.CreateInstance<ExplosionSettings>();
            explosion.jellyExplosionSettings = still;
            var stillGoal = UnityEngine.Object.Instantiate((GameObject)EngineHost.FindAsset("Goal1"), parent.transform);
            EngineHost.Frame(0.02f);
            var stillBody = stillGoal.transform.GetChild(0).gameObject;
            // The settings are swapped after the first frame and before Fuse. With a distortion
            // rate of 0, the mesh must not move at all.
            Wire.Set(stillBody.GetComponent<GoalExplosionEffect>(), "settings", explosion);
            start = stillBody.GetComponent<MeshFilter>().mesh.vertices.ToArray();
            stillBody.GetComponent<GoalExplosionEffect>().Fuse(stillBody.transform.position);
            Game.Wait(0.8f);
            Assert.Equal(start, stillBody.GetComponent<MeshFilter>().mesh.vertices);
        }

        [Fact]
        public void AGlowFlaresAndFades()
        {
            GlowActivator glow = null;
            var go = Make("Glow", g => glow = g.Add<GlowActivator>("settings", Prefabs.Glow()), typeof(MeshRenderer));
            var material = go.GetComponent<MeshRenderer>().material;
            material.color = new Color(1f, 0f, 0f);

            // On a red material, the emission's red channel rises above 0.9 within one frame and
            // falls to 0 by 0.6 s.
            glow.Glow();
            EngineHost.Frame(0.02f);
            Assert.True(material.GetColor("_EmissionColor").r > 0.9f);
            Game.Wait(0.6f);
            Assert.Equal(0f, material.GetColor("_EmissionColor").r);
        }

        [Fact]
        public void AMissedBallBouncesBackFallsAndIsRemoved()
        {
            Prefabs.Register();
            var ball = UnityEngine.Object.Instantiate((GameObject)EngineHost.FindAsset("Ball"));
            ball.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 10);
            var miss = ball.GetComponent<MissEffect>();

            // Fall disables the collider and reverses the ball's velocity from (0, 10) to (0,
            // -10). By 0.5 s the ball has moved back in depth and shrunk, and by 1.1 s it is
            // destroyed.
            miss.Fall();
            Assert.False(ball.GetComponent<Collider2D>().enabled);
            Assert.Equal(new Vector2(0, -10), ball.GetComponent<Rigidbody2D>().velocity);
            Game.Wait(0.5f);
            Assert.True(ball.transform.position.z > 0f);
            Assert.True(ball.transform.localScale.x < 1f);
            Game.Wait(0.6f);
            Assert.True(ball == null);
        }

        [Fact]
        public void ParticlesDeactivateOrDestroyThemselvesOnceDead()
        {
            // Both particle systems have finished by 2.5 s. The one set to OnlyDeactivate is only
            // deactivated and still exists, while the default one is destroyed.
            var keep = Make("Keep", g => g.Add<CFX_AutoDestructShuriken>("OnlyDeactivate", true), typeof(ParticleSystem));
            var drop = Make("Drop", g => g.AddComponent<CFX_AutoDestructShuriken>(), typeof(ParticleSystem));
            keep.GetComponent<ParticleSystem>().Play();
            drop.GetComponent<ParticleSystem>().Play();

            Game.Wait(1.5f);
            Assert.True(keep.activeSelf);
            Game.Wait(1f);
            Assert.False(keep.activeSelf);
            Assert.True(keep != null);
            Assert.True(drop == null);
        }
    }
}
