/*
 * Process-wide registry that links video components so one can tell all the others it started
 * playing. Each registered component's callback is stored under the component's hash code,
 * together with a subscription that removes the entry when the component is destroyed. Notify
 * calls every callback with the sender's hash and drops any entry whose callback throws.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Vallerio.SpaceMaker.Authoring
{
    public class StreamVideoWatcher
    {
        public static readonly StreamVideoWatcher Instance = new StreamVideoWatcher();

        readonly Dictionary<int, UnityAction<int>> players = new Dictionary<int, UnityAction<int>>();
        readonly Dictionary<int, IDisposable> disposables = new Dictionary<int, IDisposable>();

        /// <summary>
        /// Runs when the runtime loads. It clears entries and disposes subscriptions left over from
        /// earlier runs.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        public static void OnLoadMethodCheckSheetRepo()
        {
            Instance.Reset();
        }

        private StreamVideoWatcher()
        {
        }

        public bool TryAddObserver(UnityEngine.Component key, UnityAction<int> value)
        {
            if (!key)
            {
                return false;
            }

            // TryAdd returns false for a key that is already registered, so a second registration
            // neither replaces the callback nor adds another subscription.
            if (players.TryAdd(key.GetHashCode(), value))
            {
                var disposable = key.OnDestroyAsObservable()
                    .Subscribe(unit => { OnDestroyFromKey(key.GetHashCode()); });

                disposables.Add(key.GetHashCode(), disposable);
                return true;
            }

            return false;
        }

        public void Remove(UnityEngine.Component key)
        {
            if (!key)
            {
                return;
            }

            players.Remove(key.GetHashCode());
            disposables.Remove(key.GetHashCode());
        }

        public void Notify(UnityEngine.Component component)
        {
            // Failed keys are collected and removed after the loop, because changing a Dictionary
            // during foreach throws.
            var removingKeys = new List<int>();
            foreach (var item in players)
            {
                try
                {
                    item.Value.Invoke(component.GetHashCode());
                }
                catch (Exception)
                {
                    removingKeys.Add(item.Key);
                }
            }

            foreach (var removeKey in removingKeys)
            {
                OnDestroyFromKey(removeKey);
            }
        }

        public void OnDestroyFromKey(int key)
        {
            if (disposables.Remove(key, out var disposable))
            {
                disposable.Dispose();
            }

            players.Remove(key);
        }

        public void Reset()
        {
            players.Clear();
            foreach (var disposable in disposables.Values)
            {
                disposable.Dispose();
            }

            disposables.Clear();
        }
    }
}
