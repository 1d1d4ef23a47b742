/*
 * A viewer that is shown for a target object of a given type.
 */
using System;
using UnityEngine;

namespace Common.GUI
{
    public interface ITargetViewer
    {
        Type TargetType { get; }

        bool HideOnAwake { get; }

        void Show(object target);

        void Hide();
    }
}
