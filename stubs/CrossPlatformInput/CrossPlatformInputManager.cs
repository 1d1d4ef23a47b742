// Stand-in for Unity's Standard Assets cross-platform input (UnityStandardAssets.CrossPlatformInput):
// virtual axes and buttons that on-screen controls, or the host, set and the game reads.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly Dictionary<string, int> buttonsDown = new Dictionary<string, int>();

        public static float GetAxis(string name) => axes.TryGetValue(name, out var value) ? value : 0f;

        public static void SetAxis(string name, float value) => axes[name] = value;

        /// <summary>True in the one frame that first reads the button after it was set down.</summary>
        public static bool GetButtonDown(string name)
        {
            if (!buttonsDown.TryGetValue(name, out var frame)) return false;
            if (frame < 0) buttonsDown[name] = frame = Time.frameCount;
            return frame == Time.frameCount;
        }

        public static void SetButtonDown(string name) => buttonsDown[name] = -1;

        public static void SetButtonUp(string name) => buttonsDown.Remove(name);
    }
}
