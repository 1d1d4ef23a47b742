// Part of the example, which plays the engine's part: starts the game as the engine would (scenes,
// prefabs, first scene), delivers what the physics engine would (the trigger messages of the ball in
// flight), and prints what is on screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Game
    {
        public const float FrameTime = 1f / 30f;

        /// <summary>Registers prefabs and scenes and loads the first scene.</summary>
        public static void Start()
        {
            Scenes.Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene(ColorSpin.Application.ApplicationScenes.ApplicationInstaller.ToString());
            EngineHost.Frame(FrameTime);
        }

        public static void Wait(float seconds) => EngineHost.Run(seconds, FrameTime);

        public static string SceneName => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        public static GameObject Find(string name) => EngineHost.ActiveObjects().FirstOrDefault(g => g.name == name);

        /// <summary>Invokes the button's onClick, as a click on it does; false when no such active button.</summary>
        public static bool Click(string name)
        {
            var button = Find(name)?.GetComponent<Button>();
            if (button == null || !button.enabled) return false;
            button.onClick.Invoke();
            return true;
        }

        /// <summary>A tap in the lower part of the screen, where taps launch the ball.</summary>
        public static void Tap()
        {
            EngineHost.Tap(new Vector2(Screen.width / 2f, Screen.height * 0.25f));
            EngineHost.Frame(FrameTime);
        }

        private static Gameplay Gameplay => Find("Gameplay")?.GetComponent<Gameplay>();

        /// <summary>The launched ball still flying: a child of the gameplay object with its collider on.</summary>
        public static GameObject BallInFlight()
        {
            var gameplay = Gameplay;
            if (gameplay == null) return null;
            return gameplay.GetComponentsInChildren<CircleCollider2D>()
                .Where(c => c.enabled && c.transform.parent == gameplay.transform && c.GetComponent<Rigidbody2D>() != null)
                .Select(c => c.gameObject).LastOrDefault();
        }

        /// <summary>The goals of the current segment, in the order they were placed.</summary>
        public static List<Goal> Goals()
        {
            var panels = Find("Panels");
            return panels == null ? new List<Goal>() : panels.GetComponentsInChildren<Goal>().Where(g => g.transform.parent != null && g.GetComponent<Collider2D>()?.enabled != false).ToList();
        }

        /// <summary>Lets the ball fly out of the painter ring and delivers the ring's exit message; returns the colour id it took.</summary>
        public static string Ring()
        {
            var ball = BallInFlight();
            var painter = Find("Painter");
            if (ball == null || painter == null) return null;
            for (int i = 0; i < 30 && (ball.transform.position - painter.transform.position).magnitude < Scenes.PainterRadius; i++)
            {
                EngineHost.Frame(FrameTime);
            }
            EngineHost.Send(painter, "OnTriggerExit2D", ball.GetComponent<Collider2D>());
            return ball.tag;
        }

        /// <summary>Delivers the ball's entry into the goal at the index; false when there is no such goal or ball.</summary>
        public static bool Hit(int index)
        {
            var ball = BallInFlight();
            var goals = Goals();
            if (ball == null || index < 0 || index >= goals.Count) return false;
            // A goal of one hit keeps its collider while it explodes; a panel goal leaves the panels when destroyed.
            if (ball.tag == goals[index].tag && goals[index].GetComponent<PanelDrawer>() == null) exploding.Add(goals[index]);
            EngineHost.Send(goals[index].gameObject, "OnTriggerEnter2D", ball.GetComponent<Collider2D>());
            return true;
        }

        private static readonly HashSet<Goal> exploding = new HashSet<Goal>();

        /// <summary>Delivers the ball leaving the play area.</summary>
        public static bool Edge()
        {
            var ball = BallInFlight();
            if (ball == null) return false;
            EngineHost.Send(Gameplay.gameObject, "OnTriggerExit2D", ball.GetComponent<Collider2D>());
            return true;
        }

        /// <summary>One shot as a player makes it: tap, the ball takes a colour at the ring, then hits the
        /// first goal of that colour, or leaves the play area when there is none.</summary>
        public static bool Shoot()
        {
            Tap();
            var color = Ring();
            if (color == null) return false;
            var goals = Goals();
            exploding.RemoveWhere(g => g == null);
            int index = goals.FindIndex(g => g.tag == color && !exploding.Contains(g));
            bool hit = index >= 0 && Hit(index);
            if (!hit) Edge();
            EngineHost.Frame(FrameTime);
            return hit;
        }

        /// <summary>The active texts and images, one a line, indented by depth.</summary>
        public static string PrintScreen()
        {
            var lines = new List<string> { "[scene " + SceneName + "]" };
            foreach (var root in EngineHost.ActiveObjects().Where(g => g.transform.parent == null))
            {
                Print(root.transform, 0, lines);
            }
            return string.Join(Environment.NewLine, lines);
        }

        private static void Print(Transform t, int depth, List<string> lines)
        {
            if (!t.gameObject.activeSelf) return;
            var text = t.GetComponent<Text>();
            var image = t.GetComponent<Image>();
            var pad = new string(' ', depth * 2);
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) lines.Add(pad + t.gameObject.name + ": \"" + text.text + "\"");
            else if (t.GetComponent<Button>() != null) lines.Add(pad + "[" + t.gameObject.name + "]");
            else if (image != null && image.enabled) lines.Add(pad + t.gameObject.name + " (image " + image.sprite?.name + ", fill " + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) + ")");
            else if (t.GetComponent<Goal>() != null) lines.Add(pad + "goal colour " + t.gameObject.tag);
            foreach (var child in t.children()) Print(child, depth + 1, lines);
        }

        private static IEnumerable<Transform> children(this Transform t) => Enumerable.Range(0, t.childCount).Select(t.GetChild);
    }
}
