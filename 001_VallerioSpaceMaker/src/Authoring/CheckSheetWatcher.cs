/*
 * Holds a single process-wide registry of check sheet identities keyed by their id. It is exposed
 * read-only as a reactive dictionary so that observers see each change. Items add and remove
 * themselves, and Reset clears the registry when the runtime loads.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;


namespace Vallerio.SpaceMaker.Authoring
{
    public class CheckSheetWatcher
    {
        public static readonly CheckSheetWatcher Instance = new CheckSheetWatcher();

        private readonly ReactiveDictionary<long, ICheckSheetIdentity> identities =
            new ReactiveDictionary<long, ICheckSheetIdentity>();

        public IReadOnlyReactiveDictionary<long, ICheckSheetIdentity> Identities
        {
            get { return identities; }
        }

        /// <summary>
        /// Unity calls this when the runtime loads, so the static Instance starts empty.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        public static void OnLoadMethodCheckSheetRepo()
        {
            Instance.Reset();
        }

        private CheckSheetWatcher()
        {
        }

        /// <summary>
        /// A repeated id replaces the stored identity, so the last one added wins.
        /// </summary>
        public void TryAdd(ICheckSheetIdentity identity)
        {
            bool success = identities.TryAdd(identity.GetIdentity(), identity);

            if (success == false)
            {
                identities[identity.GetIdentity()] = identity;
            }
        }

        public void Remove(ICheckSheetIdentity identity)
        {
            identities.Remove(identity.GetIdentity());
        }

        public void Reset()
        {
            identities.Clear();
        }
    }
}
