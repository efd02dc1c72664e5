/*
 * Stores the settings of an authored space on a component. SpaceLayer forwards each setter to its
 * SpaceLayerPreference, so a preference must be assigned, through SetStudioProjectPreference or
 * serialized data, before those calls. The preference identifies the space either by a string
 * spaceId or by a placeId/spotId pair, and tracks save and publish state along with a starting
 * viewpoint.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Vallerio.SpaceMaker.Authoring
{
    public class SpaceLayer : MonoBehaviour
    {
        [field: SerializeField] public SpaceLayerPreference spaceLayerPreference { get; private set; }

        public void SetStudioProjectPreference(SpaceLayerPreference projectMeta)
        {
            this.spaceLayerPreference = projectMeta;
        }

        public void SetSavedProject(DateTime savedTime)
        {
            spaceLayerPreference.SetSavedDate(savedTime);
        }

        public void SetPublishedSpacePlusId(string projectId)
        {
            spaceLayerPreference.SetPublishSpacePlusId(projectId);
        }

        public void SetStartPosition(string povName, Vector3 position, Quaternion quaternion)
        {
            spaceLayerPreference.SetStartPosition(povName, position, quaternion);
        }

        public void ClearPublishedInfo()
        {
            spaceLayerPreference.ClearPublishedInfo();
        }

        public void ClearSavedInfo()
        {
            spaceLayerPreference.ClearSavedInfo();
        }
    }

    [Serializable]
    public class SpaceLayerPreference
    {
        /// <summary>
        /// Example: savedSpaceId "s1" with spaceId "abc" gives "s1_abc". With spaceId null or
        /// empty, placeId 12 and spotId 3, it gives "s1_12_3".
        /// </summary>
        public string LocalFolderName
        {
            get
            {
                if (!string.IsNullOrEmpty(spaceId))
                {
                    // A null savedSpaceId, for example after ClearSavedInfo, concatenates as an
                    // empty string and gives "_abc".
                    return savedSpaceId + "_" + spaceId;
                }

                return $"{savedSpaceId}_{placeId}_{spotId}";
            }
        }

        [SerializeField, ReadOnly] public string spaceName;
        [SerializeField, ReadOnly] public string spaceId;
        [SerializeField, ReadOnly] public long placeId;
        [SerializeField, ReadOnly] public long spotId;
        [SerializeField, ReadOnly] public string publishSpacePlusId;
        [SerializeField, ReadOnly] public string savedSpaceId;
        [SerializeField, ReadOnly] public DateTime? savedDate;

        [SerializeField] public string startPOVName;
        [SerializeField] public Vector3 startPosition;
        [SerializeField] public Quaternion startRotation;

        public SpaceLayerPreference()
        {
        }

        public SpaceLayerPreference(string spaceId, string savedSpaceId, string spaceName)
        {
            this.spaceId = spaceId;
            this.savedSpaceId = savedSpaceId;
            this.spaceName = spaceName;
        }

        /// <summary>
        /// spaceId is set to null here so that LocalFolderName uses the place/spot form.
        /// </summary>
        public SpaceLayerPreference(long placeId, long spotId, string savedSpaceId, string spaceName)
        {
            this.placeId = placeId;
            this.spotId = spotId;
            this.savedSpaceId = savedSpaceId;
            this.spaceName = spaceName;
            spaceId = null;
        }

        public void SetSavedDate(DateTime time)
        {
            savedDate = time;
        }

        public void SetPublishSpacePlusId(string projectId)
        {
            this.publishSpacePlusId = projectId;
        }

        public void SetStartPosition(string povName, Vector3 position, Quaternion quaternion)
        {
            this.startPOVName = povName;
            this.startPosition = position;
            this.startRotation = quaternion;
        }

        /// <summary>
        /// Clears only the publish id; the saved id and date are left as they are.
        /// </summary>
        public void ClearPublishedInfo()
        {
            this.publishSpacePlusId = null;
        }

        /// <summary>
        /// Also changes LocalFolderName, whose prefix comes from savedSpaceId.
        /// </summary>
        public void ClearSavedInfo()
        {
            this.savedSpaceId = null;
            this.savedDate = null;
        }
    }
}
