using UnityEngine;

namespace Common.GUI
{
    /// <summary>
    /// A view without a target: Show activates it, Hide deactivates it. It hides itself at Awake
    /// when HideOnAwake, unless it is being shown.
    /// </summary>
    public abstract class BaseViewer : MonoBehaviour, IViewer
    {
        [SerializeField]
        private bool hideOnAwake = true;

        private bool isShown;

        public bool HideOnAwake
        {
            get { return hideOnAwake; }
        }

        protected virtual void Awake()
        {
            if (hideOnAwake && !isShown)
            {
                gameObject.SetActive(false);
            }
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void Show()
        {
            isShown = true;
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            isShown = false;
            gameObject.SetActive(false);
        }
    }
}
