// Stand-in for the place/map SDK: the camera tour through auto-play frames (the camera moves over the Host frames).
using System;
using System.Collections;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

namespace VallerioXR.Extension
{
    public enum TransitionMode
    {
        Keep,
        Initialize,
    }

    public interface ISequenceProperty
    {
        int Index { get; }
        string FrameName { get; }
        string FrameDescription { get; }
        string ThumbNailPath { get; }
        Vector3 FramePosition { get; }
        float RotationDuration { get; }
        List<Quaternion> Quaternions { get; }
        TransitionMode TransitionMode { get; }
        float Delay { get; }
    }

    // On the map camera. Each frame of the tour: move to its position, turn through its rotations, wait its delay.
    public class SequenceAnimation : MonoBehaviour
    {
        private const float MoveDuration = 1f;
        private List<ISequenceProperty> frames = new List<ISequenceProperty>();
        private Coroutine playing;
        private ISequenceProperty current;

        public UnityEvent<ISequenceProperty> SequenceStart = new UnityEvent<ISequenceProperty>();
        public UnityEvent<ISequenceProperty> SequenceStop = new UnityEvent<ISequenceProperty>();
        public UnityEvent<ISequenceProperty> SequencePause = new UnityEvent<ISequenceProperty>();
        public UnityEvent<ISequenceProperty> SequenceResume = new UnityEvent<ISequenceProperty>();

        public string MapKey { get; private set; }
        public string UniqueNameKey { get; private set; }
        public bool IsPlaying => playing != null;

        public void Config(string mapKey, string uniqueNameKey, List<ISequenceProperty> frames, Action onConfigured)
        {
            MapKey = mapKey;
            UniqueNameKey = uniqueNameKey;
            this.frames = frames ?? new List<ISequenceProperty>();
            onConfigured?.Invoke();
        }

        // Plays from the configured frame with the given frame's index (null: from the first).
        public void StepProcess(ISequenceProperty from)
        {
            if (playing != null)
                StopCoroutine(playing);
            var start = from == null ? 0 : Math.Max(0, frames.FindIndex(f => f.Index == from.Index));
            playing = start < frames.Count ? StartCoroutine(Play(start)) : null;
        }

        public async UniTask ReqStopSequence()
        {
            if (playing != null)
            {
                StopCoroutine(playing);
                playing = null;
                SequenceStop.Invoke(current);
            }
            await UniTask.Yield();
        }

        private IEnumerator Play(int start)
        {
            current = frames[start];
            SequenceStart.Invoke(current);
            for (int i = start; i < frames.Count; i++)
            {
                current = frames[i];
                var origin = transform.position;
                for (float t = 0f; t < MoveDuration; t += Time.deltaTime)
                {
                    transform.position = Vector3.Lerp(origin, current.FramePosition, t / MoveDuration);
                    yield return null;
                }
                transform.position = current.FramePosition;
                var rotations = current.Quaternions ?? new List<Quaternion>();
                if (current.TransitionMode == TransitionMode.Initialize && rotations.Count > 0)
                    transform.rotation = rotations[0];
                var turn = rotations.Count > 0 ? current.RotationDuration / rotations.Count : 0f;
                foreach (var rotation in rotations)
                {
                    var from = transform.rotation;
                    for (float t = 0f; t < turn; t += Time.deltaTime)
                    {
                        transform.rotation = Quaternion.Lerp(from, rotation, t / turn);
                        yield return null;
                    }
                    transform.rotation = rotation;
                }
                for (float t = 0f; t < current.Delay; t += Time.deltaTime)
                    yield return null;
            }
            playing = null;
            SequenceStop.Invoke(current);
        }
    }
}
