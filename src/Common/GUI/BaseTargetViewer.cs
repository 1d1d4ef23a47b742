using System;
using UnityEngine;

namespace Common.GUI
{
    /// <summary>
    /// A view of one target: Show keeps the target and activates the view, Hide clears it and
    /// deactivates the view. It hides itself at Awake when HideOnAwake, unless it is being shown.
    /// </summary>
    public abstract class BaseTargetViewer<T> : MonoBehaviour, ITargetViewer
    {
        [SerializeField]
        private bool hideOnAwake = true;

        private bool isShown;

        public T Target { get; private set; }

        public Type TargetType
        {
            get { return typeof(T); }
        }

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

        public virtual void Show(T target)
        {
            Target = target;
            isShown = true;
            gameObject.SetActive(true);
        }

        void ITargetViewer.Show(object target)
        {
            Show((T)target);
        }

        public virtual void Hide()
        {
            Target = default(T);
            isShown = false;
            gameObject.SetActive(false);
        }
    }
}
