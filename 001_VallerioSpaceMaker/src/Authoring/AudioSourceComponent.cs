/*
 * Holds a copy of an AudioSource's playback, mixing and 3D distance settings so they can be
 * serialized and reapplied. Build reads each property from a live source after the base class has
 * captured its enabled state. Solve assigns them back in the same order after restoring that
 * state. Process is the entry point when applying to a GameObject: it gets or adds an AudioSource
 * and runs Solve on it.
 */
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class AudioSourceComponent : BehaviourComponent
    {
        public override ComponentType ComponentType { get; } = ComponentType.AudioSource;
        public bool mute;
        public bool bypassEffects;
        public bool bypassListenerEffects;
        public bool bypassReverbZones;
        public bool playOnAwake;
        public bool loop;
        public int priority;
        public float volume;
        public float pitch;
        public float panStereo;
        public float spatialBlend;
        public float reverbZoneMix;
        public float dopplerLevel;
        public float spread;
        public AudioRolloffMode rolloffMode;
        public float minDistance;
        public float maxDistance;

        /// <summary>
        /// Solve runs only when the helper hands back a live AudioSource, whether it was already on
        /// the object or newly added.
        /// </summary>
        public override void Process(GameObject gameObject)
        {
            var audioSource = gameObject.TryGetOrAddComponent<AudioSource>();
            if (audioSource)
            {
                Solve(audioSource);
            }
        }

        /// <summary>
        /// Returns this so a caller can create, fill and use the component in one expression; only
        /// the fields listed here and the base enable flag are captured.
        /// </summary>
        internal AudioSourceComponent Build(AudioSource audioSource)
        {
            base.Build(audioSource);
            
            mute = audioSource.mute;
            bypassEffects = audioSource.bypassEffects;
            bypassListenerEffects = audioSource.bypassListenerEffects;
            bypassReverbZones = audioSource.bypassReverbZones;
            playOnAwake = audioSource.playOnAwake;
            loop = audioSource.loop;
            priority = audioSource.priority;
            volume = audioSource.volume;
            pitch = audioSource.pitch;
            panStereo = audioSource.panStereo;
            spatialBlend = audioSource.spatialBlend;
            reverbZoneMix = audioSource.reverbZoneMix;
            dopplerLevel = audioSource.dopplerLevel;
            spread = audioSource.spread;
            rolloffMode = audioSource.rolloffMode;
            minDistance = audioSource.minDistance;
            maxDistance = audioSource.maxDistance;
            
            return this;
        }
        
        /// <summary>
        /// The clip and output routing are not part of this copy; only these fields are
        /// overwritten, so the rest of the target source keeps its current values.
        /// </summary>
        internal void Solve(AudioSource audioSource)
        {
            base.Solve(audioSource);

            audioSource.mute = mute;
            audioSource.bypassEffects = bypassEffects;
            audioSource.bypassListenerEffects = bypassListenerEffects;
            audioSource.bypassReverbZones = bypassReverbZones;
            audioSource.playOnAwake = playOnAwake;
            audioSource.loop = loop;
            audioSource.priority = priority;
            audioSource.volume = volume;
            audioSource.pitch = pitch;
            audioSource.panStereo = panStereo;
            audioSource.spatialBlend = spatialBlend;
            audioSource.reverbZoneMix = reverbZoneMix;
            audioSource.dopplerLevel = dopplerLevel;
            audioSource.spread = spread;
            audioSource.rolloffMode = rolloffMode;
            audioSource.minDistance = minDistance;
            audioSource.maxDistance = maxDistance;
        }
    }
}
