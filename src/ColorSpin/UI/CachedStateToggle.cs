/*
 * Saves a UI Toggle's on/off state in PlayerPrefs under a configured key and mirrors that state on
 * optional active and inactive icons. OnEnable restores the saved state, and OnStateChanged writes
 * the toggle's current state back. Either icon may be left unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ColorSpin.UI
{
    public sealed class CachedStateToggle : MonoBehaviour
    {
        [SerializeField]
        private string key;
        [SerializeField]
        private Toggle toggle;

        [SerializeField]
        private GameObject activeIcon;
        [SerializeField]
        private GameObject inactiveIcon;


        private void OnEnable()
        {
            // When the key has never been saved, the default of 1 makes the toggle start on. Any
            // stored value other than 1 reads as off.
            toggle.isOn = PlayerPrefs.GetInt(key, 1) == 1;
            if (activeIcon != null)
            {
                this.activeIcon.SetActive(toggle.isOn);
            }
            if (inactiveIcon != null)
            {
                this.inactiveIcon.SetActive(!toggle.isOn);
            }
        }

        public void OnStateChanged()
        {
            PlayerPrefs.SetInt(this.key, this.toggle.isOn ? 1 : 0);
            if (activeIcon != null)
            {
                this.activeIcon.SetActive(toggle.isOn);
            }
            if (inactiveIcon != null)
            {
                this.inactiveIcon.SetActive(!toggle.isOn);
            }
        }
    }
}
