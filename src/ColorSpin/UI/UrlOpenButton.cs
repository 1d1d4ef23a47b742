/*
 * Opens the serialized url with Application.OpenURL when Open is called, and does nothing when the
 * url is null or empty.
 */
using UnityEngine;

namespace ColorSpin.UI
{
    public sealed class UrlOpenButton : MonoBehaviour
    {
        [SerializeField] private string url;

        public void Open()
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            UnityEngine.Application.OpenURL(url);
        }
    }
}
