/*
 * Tracks an image asset: URL is an observable string, and StartEdit hands editing to the media
 * state machine's file browser.
 */
using Vallerio.SpaceMaker;
using UniRx;

public class ImageURLTracker : PropertyTracker
{
    public ReactiveProperty<string> URL { get; set; } = new ReactiveProperty<string>("");

    public override TrackerType type => TrackerType.Image;

    public override void StartTracking(Vallerio.SpaceMaker.AssetStateMachine stateMachine)
    {
        base.StartTracking(stateMachine);
    }

    public override void StopTracking()
    {
    }

    /// <summary>
    /// StartTracking must have run first, with a MediaStateMachine as the tracked machine.
    /// </summary>
    public void StartEdit()
    {
        (stateMachine as MediaStateMachine).OpenFileBrowser();
    }
}
