/*
 * Holds the studio's current project session: its layer preference, fetched theme, project state
 * and the local folder paths that depend on them. Initialization must run before any path
 * property, since it captures Application.persistentDataPath and resets the session to New.
 * NewProject, LoadProject and LoadTheme then replace the preference, theme and state together. The
 * folder-path properties derive folder names from spaceLayerPreference and projectTheme, and
 * projectFolderPathOnProjectStatus picks the saved or the published folder by state. UserSpaceInfo
 * separately tracks a space's display fields and which of them still need uploading.
 */
using Vallerio.SpaceMaker.Authoring;
using System;
using System.Collections.Generic;
using System.IO;
using Unity.VisualScripting;
using UnityEngine;

namespace ContentStudio
{
    /// <summary>
    /// 유저의 스페이스 정보를 담은 구조체
    /// </summary>
    public struct UserSpaceInfo
    {
        public string imageUrl { get; private set; }
        public string spaceName { get; private set; }
        public string publisherName { get; private set; }
        public string description { get; private set; }

        public bool needToUploadThumbnail{ get; private set; }
        public bool needToUploadFetchTheme { get; private set; }

        /// <summary>
        /// Starts with both upload flags false; the local image path is stored in imageUrl.
        /// </summary>
        public UserSpaceInfo(string spaceName, string publisherName, string description, string imgLocalPath)
        {
            this.spaceName = spaceName;
            this.publisherName = publisherName;
            this.description = description;
            this.imageUrl = imgLocalPath;
            this.needToUploadThumbnail = false;
            this.needToUploadFetchTheme = false;
        }

        /// <summary>
        /// Points imageUrl at the new local file and marks the thumbnail for upload. Because this
        /// is a struct, the update methods change only the instance they run on; called on a copy,
        /// such as a value read from a property, the change is lost.
        /// </summary>
        public void UpdateNeedToUploadThumbnail(string imageLocalPath)
        {
            this.imageUrl = imageLocalPath;
            this.needToUploadThumbnail = true;
        }

        /// <summary>
        /// Replaces the three text fields and marks them for upload; the thumbnail flag is left as
        /// it is.
        /// </summary>
        public void UpdateneedToUploadFetchTheme(string spaceName, string publisherName, string description)
        {
            this.spaceName = spaceName;
            this.publisherName = publisherName;
            this.description = description;
            this.needToUploadFetchTheme = true;
        }

        /// <summary>
        /// Clears the text fields to null and resets both flags, keeping only the given image.
        /// </summary>
        public void Reset(string imageURl)
        {
            this.imageUrl = imageURl;
            this.spaceName = null;
            this.publisherName = null;
            this.description = null;
            this.needToUploadThumbnail = false;
            this.needToUploadFetchTheme = false;
        }
    }

    [CreateAssetMenu(fileName = "XRStudioSceneEnvSO", menuName = "ScriptableObjects/XRStudioSceneEnvSO", order = 2)]
    public class XRStudioSceneEnvSO : ScriptableObject
    {
        public enum ProjectState
        {
            New,
            Save,
            SavedPublish,
            Publish
        }

        [SerializeField]
        private string savedFolderName;
        [SerializeField]
        private string publicedTempFolderName;
        [SerializeField]
        private string tempResourceFolderName = "tempResource";

        /// <summary>
        /// Set only by Initialization. Until then it is null, and the path properties below throw
        /// because Path.Combine rejects null arguments.
        /// </summary>
        private string persistentDataPath;

        public string savedRootDirectoryPath { get => Path.Combine(persistentDataPath, savedFolderName); }
        public string publishedRootDirectoryPath { get => Path.Combine(persistentDataPath, publicedTempFolderName); }
        public string tempResourceFolderPath { get => Path.Combine(persistentDataPath, tempResourceFolderName); }

        /// <summary>
        /// Returns an empty string, not null, when there is no preference or its folder name is
        /// empty.
        /// </summary>
        public string savedProjectFolderPath
        {
            get
            {
                if (string.IsNullOrEmpty(SavedProjectFolderName) == false)
                {
                    return Path.Combine(savedRootDirectoryPath, SavedProjectFolderName);
                }

                return "";
            }
        }
        public string publisedProjectFolderPath
        {
            get
            {
                if (string.IsNullOrEmpty(PublishedProjectFolderName) == false)
                {
                    return Path.Combine(publishedRootDirectoryPath, PublishedProjectFolderName);
                }

                return "";
            }
        }

        /// <summary>
        /// Temporary item resources are kept per saved project, under the same folder name as
        /// savedProjectFolderPath.
        /// </summary>
        public string tempItemResourceFolderPath
        {
            get
            {
                if (string.IsNullOrEmpty(SavedProjectFolderName) == false)
                {
                    return Path.Combine(tempResourceFolderPath, SavedProjectFolderName);
                }

                return "";
            }
        }

        public string projectFolderPathOnProjectStatus
        {
            get
            {
                // Save and SavedPublish use the saved folder and Publish uses the published one.
                // New and any other state fall back to the saved folder.
                switch (currentState)
                {
                    case ProjectState.Save:
                    case ProjectState.SavedPublish:
                        return savedProjectFolderPath;
                    case ProjectState.Publish:
                        return publisedProjectFolderPath;
                }

                return savedProjectFolderPath;
            }
        }

        public List<string> localProjectIds { get; private set; } = new List<string>();

        public SpaceLayerPreference spaceLayerPreference { get; private set; }
        public SpacePlusResponse projectTheme { get; private set; }

        public string SpaceName { get => this.spaceLayerPreference?.spaceName; }
        public string SavedProjectFolderName { get => this.spaceLayerPreference?.LocalFolderName; }
        public string PublishedProjectFolderName
        {
            get
            {
                // Example: projectId P with spaceId S gives "P_S"; with spaceId null, placeId A
                // and spotId B it gives "P_A_B". With no theme the name is null, so
                // publisedProjectFolderPath returns an empty string.
                return projectTheme == null ? null : (projectTheme?.spaceId != null ? projectTheme.projectId + "_" + projectTheme.spaceId : projectTheme.projectId + "_" + projectTheme.placeId + "_" + projectTheme.spotId);
            }
        }
        public ProjectState currentState { get; private set; }

        /// <summary>
        /// Starts true and is cleared only by UpdateAppFIrstRun; Initialization does not reset it.
        /// </summary>
        public bool isAppFirstRun { get; private set; } = true;

        public void UpdateAppFIrstRun()
        {
            isAppFirstRun = false;
        }

        public void Initialization()
        {
            persistentDataPath = Application.persistentDataPath;
            spaceLayerPreference = null;
            projectTheme = null;
            // Clears the list in place, so a list passed to SetLocalProjectIds is emptied for its
            // owner too.
            localProjectIds.Clear();
            currentState= ProjectState.New;
        }

        public void SetLocalProjectIds(List<string> localProjectIds)
        {
            // Keeps the caller's list by reference rather than copying it.
            this.localProjectIds = localProjectIds;
        }

        /// <summary>
        /// Draws a GUID string and retries recursively while it equals any entry in
        /// localProjectIds, using exact string comparison. The whole list is scanned on each try.
        /// </summary>
        public string NewGuid()
        {
            var newProjectId = Guid.NewGuid().ToString();

            bool isEqualSamePlace = false;

            foreach (var projectId in localProjectIds)
            {
                if (projectId.Equals(newProjectId))
                {
                    isEqualSamePlace = true;
                }
            }

            if (isEqualSamePlace == false)
            {
                return newProjectId;
            }

            return NewGuid();
        }

        public void NewProject(SpaceLayerPreference preference)
        {
            spaceLayerPreference = preference;
            projectTheme = null;
            // A new project has no theme, so the published folder name stays null until a theme is
            // loaded.
            currentState = ProjectState.New;
        }

        public void LoadProject(SpaceLayerPreference preference, SpacePlusResponse projectTheme)
        {
            spaceLayerPreference = preference;
            this.projectTheme = projectTheme;
            // Loading an existing project marks it as saved, so its files resolve under the saved
            // folder.
            currentState = ProjectState.Save;
        }

        /// <summary>
        /// Unlike LoadProject, the caller chooses the state, and that state decides which folder
        /// projectFolderPathOnProjectStatus returns.
        /// </summary>
        public void LoadTheme(SpaceLayerPreference preference, SpacePlusResponse projectTheme, ProjectState projectState)
        {
            spaceLayerPreference = preference;
            this.projectTheme= projectTheme;
            currentState = projectState;
        }
    }
}
