/*
 * Tracks a video asset and hands URLs entered in the inspector to the MediaStateMachine on the
 * tracked state machine's GameObject.
 */
using Vallerio.SpaceMaker;
using Vallerio.SpaceMaker.Authoring;
using UnityEngine;

public class VideoURLTracker : PropertyTracker
{
    public override TrackerType type => TrackerType.VideoURL;

    [SerializeField, DisplayWithoutEdit] private StreamVideo streamVideo;

    protected override void Awake()
    {
        streamVideo = GetComponent<StreamVideo>();
    }

    public override void StartTracking(Vallerio.SpaceMaker.AssetStateMachine stateMachine)
    {
        base.StartTracking(stateMachine);
    }

    public override void StopTracking()
    {
    }

    #region PropertyTrackerEvents

    public void SetURLFromInspector(string url)
    {
        // Looks up MediaStateMachine on the tracked machine's GameObject, so StartTracking must
        // have run first.
        stateMachine.GetComponent<MediaStateMachine>()?.SetRemoteMediaPath(url);
    }

    #endregion
}
