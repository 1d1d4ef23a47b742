/*
 * Plays and stops an AudioSource clip. Unless turned off in the inspector, it mutes the clip
 * whenever the application sound setting is off. Settings come from the container's
 * ApplicationManager when one is registered, and otherwise from a new default ApplicationSettings.
 * The subscription that watches IsSoundsOn is kept in a field and disposed on destroy.
 */
using ColorSpin.Application;
using Container;
using System;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Common.Effects
{
    [RequireComponent(typeof(AudioSource))]
    public sealed class SoundEffect : Effect
    {
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private bool useApplicationSettings = true;

        private float startVolume;
        private IDisposable disposable;

        private ApplicationSettings applicationSettings;

        private void Awake()
        {
            if (!useApplicationSettings)
            {
                // With settings ignored, the volume is never changed and no subscription is
                // created.
                return;
            }

            if (ContainerManager.Contains<ApplicationManager>())
            {
                applicationSettings = ContainerManager.Get<ApplicationManager>().ApplicationSettings;
            }
            else
            {
                applicationSettings = new ApplicationSettings();
            }

            // The inspector volume is captured as the reference level, so switching sound off and
            // back on restores it rather than forcing full volume.
            startVolume = audioSource.volume;
            disposable = applicationSettings
                .ObserveEveryValueChanged(s => s.IsSoundsOn)
                .Subscribe(_ => OnVolumeChanged());
            
            base.transform.ObserveEveryValueChanged(p => p.position.x).Subscribe(_ => { });
            // Applies the current setting immediately rather than waiting for a change
            // notification.
            OnVolumeChanged();
        }

        private void OnDestroy()
        {
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        /// <summary>
        /// Reads the clip length, so an AudioClip must be assigned before Duration is used.
        /// </summary>
        public override float Duration => audioSource.clip.length;

        public override void Play()
        {
            audioSource.Play();
        }

        public override void Stop()
        {
            audioSource.Stop();
        }

        private void OnVolumeChanged()
        {
            // Sound on keeps startVolume and sound off gives 0. For example, a start volume of 0.6
            // stays 0.6 or becomes 0.
            audioSource.volume = startVolume * (!applicationSettings.IsSoundsOn ? 0f : 1f);
        }
    }
}
