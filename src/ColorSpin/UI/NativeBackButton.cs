/*
 * Holds a UnityEvent that is set in the Inspector; nothing in this class invokes it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ColorSpin.UI
{
    public sealed class NativeBackButton : MonoBehaviour
    {
        #region Fields
        [SerializeField]
        UnityEvent onClick;
        #endregion

    }
}
