using System;
using System.Linq;
using Container;
using UnityEngine;

namespace Common.GUI
{
    /// <summary>
    /// Sits on the UI root and adds itself to the container when it wakes; shows the viewer under it
    /// whose target type matches what is displayed.
    /// </summary>
    public sealed class Displayer : MonoBehaviour, IDisplayer
    {
        public event Action<object, IViewerTarget, Type> DisplayTargetViewer = (t, v, type) => { };

        public event Action<Type> DisplayViewer = type => { };

        public event Action<Type> Hided = type => { };

        public event Action<object> TargetHided = target => { };

        private void Awake()
        {
            ContainerManager.AddOrReplace<IDisplayer>(this);
        }

        public void Display<T>(T target)
        {
            ShowTarget(typeof(T), target, null);
        }

        public void DisplayViewerWithTarget<T>(IViewerTarget target)
        {
            ShowTarget(target.TargetType, target.Target, target);
        }

        public void Display(Type viewerType)
        {
            foreach (var viewer in GetComponentsInChildren<IViewer>(true).Where(viewerType.IsInstanceOfType))
            {
                viewer.Show();
            }
            DisplayViewer(viewerType);
        }

        public void Hide(Type viewerType)
        {
            foreach (var viewer in GetComponentsInChildren<ITargetViewer>(true).Where(viewerType.IsInstanceOfType))
            {
                viewer.Hide();
            }
            foreach (var viewer in GetComponentsInChildren<IViewer>(true).Where(viewerType.IsInstanceOfType))
            {
                viewer.Hide();
            }
            Hided(viewerType);
        }

        public void Hide(object target)
        {
            var targetType = target.GetType();
            foreach (var viewer in GetComponentsInChildren<ITargetViewer>(true).Where(v => v.TargetType.IsAssignableFrom(targetType)))
            {
                viewer.Hide();
            }
            TargetHided(target);
        }

        private void ShowTarget(Type targetType, object target, IViewerTarget viewerTarget)
        {
            var viewer = GetComponentsInChildren<ITargetViewer>(true).FirstOrDefault(v => v.TargetType == targetType)
                ?? GetComponentsInChildren<ITargetViewer>(true).FirstOrDefault(v => v.TargetType.IsAssignableFrom(targetType));
            if (viewer == null)
            {
                Debug.LogError(string.Format("No viewer for {0} under {1}.", targetType, name));
                return;
            }
            viewer.Show(target);
            DisplayTargetViewer(target, viewerTarget, targetType);
        }

        Type IContainerItem.ItemType
        {
            get { return typeof(IDisplayer); }
        }

        void IDisposable.Dispose()
        {
        }
    }
}
