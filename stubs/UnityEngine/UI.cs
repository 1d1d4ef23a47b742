// Stand-in for the Unity engine's UI and event types (UnityEngine.UI, UnityEngine.Events): texts,
// images, buttons and toggles hold their values; UnityEvent keeps and invokes its listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (var listener in listeners.ToArray()) listener();
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        /// <summary>
        /// Gives null whenever the transform is a plain Transform, while in Unity a Graphic always
        /// sits on a RectTransform.
        /// </summary>
        public RectTransform rectTransform => transform as RectTransform;
    }

    public sealed class Text : Graphic
    {
        public string text = string.Empty;
    }

    public sealed class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public sealed class Button : Behaviour
    {
        [Serializable]
        public sealed class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public Image image => GetComponent<Image>();
    }

    public sealed class Toggle : Behaviour
    {
        public bool isOn;
    }

    public sealed class ContentSizeFitter : Behaviour
    {
        /// <summary>
        /// Does nothing here, unlike Unity, where it resizes the RectTransform width to fit its
        /// content.
        /// </summary>
        public void SetLayoutHorizontal() { }
    }
}

namespace UnityEngine.Video
{
    /// <summary>Plays nothing: holds the url and whether it is playing.</summary>
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler loopPointReached;

        public string url;

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }
}
