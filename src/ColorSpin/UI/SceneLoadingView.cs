/*
 * Loading-screen viewer over an AsyncOperation that the dependency container can hold, reporting
 * SceneLoadingView as its item type.
 */
using System;
using ColorSpin.Application.Services;
using Common.GUI;
using Container;
using UnityEngine;
using UnityEngine.UI;
using IDisposable = System.IDisposable;
using Object = UnityEngine.Object;

namespace ColorSpin.UI
{
    public sealed class SceneLoadingView : BaseTargetViewer<AsyncOperation>, IContainerItem, IDisposable
    {
        [SerializeField] private Image loadingBackground;
        [SerializeField] private float animtionDuration = 1;

        Type IContainerItem.ItemType => typeof(SceneLoadingView);
        /// <summary>
        /// Dispose has an empty body, so disposing this view through the container releases
        /// nothing.
        /// </summary>
        void IDisposable.Dispose() { }
    }
}
