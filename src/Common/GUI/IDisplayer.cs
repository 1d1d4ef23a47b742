/*
 * A disposable GUI container item that shows and hides viewers, chosen either by viewer type or by
 * target object. It exposes events for displays and hides of either kind.
 */
using System;
using Container;

namespace Common.GUI
{
    public interface IDisplayer : IContainerItem, IDisposable
    {
        event Action<object, IViewerTarget, Type> DisplayTargetViewer;

        event Action<Type> DisplayViewer;

        event Action<Type> Hided;

        event Action<object> TargetHided;

        void Display<T>(T target);

        void DisplayViewerWithTarget<T>(IViewerTarget target);

        void Display(Type viewerType);

        void Hide(Type viewerType);

        void Hide(object target);
    }
}
