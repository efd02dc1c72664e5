/*
 * Holds the data for one frame of an auto-play sequence: a position, a list of rotations with a
 * rotation duration, a transition mode and a wait before the next frame, plus a name, description
 * and thumbnail. The public fields are serialized and stored with the frame. The remote thumbnail
 * URI and the loaded texture sit in private fields without SerializeField, so Unity does not
 * serialize them and they must be set again at runtime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    [Serializable]
    public class AutoPlayFrame
    {
        /// <summary>
        /// Position of the frame in its sequence. It changes only through ChangeIndex, so callers
        /// must renumber frames themselves after they reorder them.
        /// </summary>
        [SerializeField, ReadOnly] public int index;
        [SerializeField, ReadOnly] public string frameName;
        [SerializeField, ReadOnly] public string frameDescription;
        [SerializeField, ReadOnly] public string thumbNailPath;
        [SerializeField, ReadOnly] public bool isPublish;
        [SerializeField, ReadOnly] public Vector3 framePosition;
        [SerializeField, ReadOnly] public float rotationDuration;
        [SerializeField, ReadOnly] public List<Quaternion> quaternions;
        [SerializeField, ReadOnly] public AutoPlayFrameTransitionMode transitionMode;
        [SerializeField, ReadOnly] public float waitUntilNextTime;

        public string RemoteThumbnailUri => remoteThumbnailUri;
        public Texture2D ThumbnailTexture => thumbnailTexture;

        private string remoteThumbnailUri;
        private Texture2D thumbnailTexture;

        public AutoPlayFrame()
        {
        }

        /// <summary>
        /// Leaves index at 0, the thumbnail path empty and isPublish false. The rotation list is
        /// kept by reference, so later edits to the caller's list also show up here.
        /// </summary>
        public AutoPlayFrame(string name, string description, Vector3 framePosition, float rotationDuration,
            List<Quaternion> quaternions, AutoPlayFrameTransitionMode transitionMode,
            float waitUntilNextTime)
        {
            frameName = name;
            frameDescription = description;
            this.framePosition = framePosition;
            this.rotationDuration = rotationDuration;
            this.quaternions = quaternions;
            this.transitionMode = transitionMode;
            this.waitUntilNextTime = waitUntilNextTime;
        }

        public void ChangeIndex(int newIndex)
        {
            index = newIndex;
        }

        public void ChangeAutoPlayFrameTransitionMode(AutoPlayFrameTransitionMode mode)
        {
            transitionMode = mode;
        }

        public void SetThumbnailLocalPath(string localPath)
        {
            thumbNailPath = localPath;
        }

        /// <summary>
        /// Writes the same thumbNailPath field that SetThumbnailLocalPath uses and also marks the
        /// frame published. Setting a local path afterwards does not reset isPublish.
        /// </summary>
        public void SetThumbnailRemotePath(string remotePath)
        {
            thumbNailPath = remotePath;
            isPublish = true;
        }

        /// <summary>
        /// The URI and the texture are runtime-only values and are not saved with the frame.
        /// </summary>
        public void SetThumbnailUri(string uri)
        {
            remoteThumbnailUri = uri;
        }

        public void SethumbnailTexture(Texture2D thumbnailTexture)
        {
            this.thumbnailTexture = thumbnailTexture;
        }
    }
}
