/*
 * Component holding a sequence's auto-play frames and a runtime flag for whether publishing was
 * requested. SetAutoPlayFrames stores the list it is given rather than a copy. Only the frame list
 * is serialized.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using Match = System.Text.RegularExpressions.Match;

namespace Vallerio.SpaceMaker.Authoring
{
    public class AutoPlayLayer : MonoBehaviour
    {
        [field: SerializeField] public List<AutoPlayFrame> playFrames { get; private set; }
        public bool isRequestPublish { get; private set; } = false;

        public void SetAutoPlayFrames(List<AutoPlayFrame> playFrames)
        {
            this.playFrames = playFrames;
        }

        public void SetRequestPublished(bool isPublished)
        {
            this.isRequestPublish = isPublished;
        }
    }
}
