/*
 * Keeps the ordered auto-play stops in one reactive list and tracks which view mode is showing.
 * Add, insert, remove, swap and rename change that list in place and then force-notify subscribers
 * with the same list reference. Most of these edits also renumber each stop's index and keep the
 * stop at position 0 on the instant transition mode. FetchAutoPlayFrams replaces the whole list
 * and downloads any missing thumbnails, so Awake must supply the token and resource managers
 * before remote thumbnails are fetched. ConvertFrameToPath turns the current list into sequence
 * properties for playback.
 */
using Cysharp.Threading.Tasks;
using VallerioXR.Extension;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;
using Vallerio.SpaceMaker.Authoring;

public enum AutoPlayViewMode
{
    Edit,
    Preview,
    Published
}

public class MakeAutoPlayViewModel : Injector
{
    /// <summary>
    /// A null value means there are no stops; frameCount reads it as 0, and AddFrame creates a
    /// fresh list in that case. Edits keep the same list object, so they publish it with
    /// SetValueAndForceNotify, because setting an equal reference does not notify in UniRx.
    /// </summary>
    public ReactiveProperty<List<AutoPlayFrame>> OnChangePlayFrames = new ReactiveProperty<List<AutoPlayFrame>>(null);
    public List<Texture2D> tempThumbnails = new List<Texture2D>();

    /// <summary>
    /// Null-safe count of stops, used by the bounds checks and by the renumbering loops below.
    /// </summary>
    public int frameCount
    {
        get
        {
            if (OnChangePlayFrames.Value != null)
            {
                return OnChangePlayFrames.Value.Count;
            }
            return 0;
        }
    }
    public ReactiveProperty<AutoPlayViewMode> currentViewMode { get; private set; } = new ReactiveProperty<AutoPlayViewMode>(AutoPlayViewMode.Edit);
    public bool isPreviewMode => currentViewMode.Value == AutoPlayViewMode.Preview;

    /// <summary>
    /// Only ChangeViewMode reads this flag.
    /// </summary>
    bool isPublishedMode = false;

    StudioTokenManager tokenManager;
    StudioResourceManager resourceManager;

    private MakeAutoPlayViewModel()
    {
    }

    ~MakeAutoPlayViewModel()
    {
    }

    /// <summary>
    /// Both managers are used only by DownloadAndLoadImage, and only for stops whose thumbnails
    /// come from a remote source.
    /// </summary>
    public void Awake(StudioTokenManager tokenManager, StudioResourceManager resourceManager)
    {
        this.tokenManager = tokenManager;
        this.resourceManager = resourceManager;
    }

    /// <summary>
    /// Returns null rather than an empty list when there are no stops. Each stop is wrapped in an
    /// AutoPlayFrameProperty, and the last one has its delay set to 0.
    /// </summary>
    public List<ISequenceProperty> ConvertFrameToPath()
    {
        if (frameCount <= 0)
        {
            return null;
        }
        else
        {
            var paths = OnChangePlayFrames.Value.Select(frame => (ISequenceProperty)new AutoPlayFrameProperty(frame)).ToList();
            if (paths.Count > 0)
            {
                var path = paths.Last();
                var framePath = path as AutoPlayFrameProperty;
                framePath.ChangeDelay(0f);
            }
            return paths;
        }
    }

    /// <summary>
    /// Out-of-range indexes return null instead of throwing; with 3 stops, index 3 or -1 gives
    /// null.
    /// </summary>
    public AutoPlayFrame GetAutoPlayFrameAt(int index)
    {
        if (index < 0)
        {
            return null;
        }
        if (frameCount <= index)
        {
            return null;
        }
        return OnChangePlayFrames.Value[index];
    }

    /// <summary>
    /// The first stop added to an empty or null list is switched to MoveInstant; later stops keep
    /// their own mode. The new index is the count before adding, so with 2 stops the new one gets
    /// index 2.
    /// </summary>
    public void AddFrame(AutoPlayFrame autoPlayFrame)
    {
        if (frameCount <= 0)
        {
            OnChangePlayFrames.Value = new List<AutoPlayFrame>();
            autoPlayFrame.ChangeAutoPlayFrameTransitionMode(AutoPlayFrameTransitionMode.MoveInstant);
        }

        autoPlayFrame.ChangeIndex(frameCount);
        OnChangePlayFrames.Value.Add(autoPlayFrame);
        OnChangePlayFrames.SetValueAndForceNotify(OnChangePlayFrames.Value);
    }


    /// <summary>
    /// A stop inserted at position 0 becomes the jump-in start; any other position animates.
    /// The stops after the insertion point move up one index.
    /// </summary>
    public void InsertFrame(int index, AutoPlayFrame autoPlayFrame)
    {
        AutoPlayFrameTransitionMode transitionMode = index == 0 ? AutoPlayFrameTransitionMode.MoveInstant : AutoPlayFrameTransitionMode.MoveAnimation;

        autoPlayFrame.ChangeAutoPlayFrameTransitionMode(transitionMode);
        autoPlayFrame.ChangeIndex(index);

        // Needs the list to exist already, from AddFrame or FetchAutoPlayFrams, and index must lie
        // between 0 and the count.
        OnChangePlayFrames.Value.Insert(index, autoPlayFrame);
        // For example, inserting at 1 into [A,B,C] gives A,X,B,C, and B and C are renumbered to 2
        // and 3.
        for (int i = index + 1; i < frameCount; i++)
        {
            OnChangePlayFrames.Value[i].ChangeIndex(i);
        }
        OnChangePlayFrames.SetValueAndForceNotify(OnChangePlayFrames.Value);
    }

    public void RemoveFrameAt(int index)
    {
        OnChangePlayFrames.Value.RemoveAt(index);
        // After the removal, the branches depend on what is left. If the first stop went, the new
        // first stop becomes MoveInstant and all stops are renumbered. If a later stop went,
        // renumbering starts one before the gap. If nothing is left, null is published.
        if (index == 0 && frameCount > 0)
        {
            for (int i = 0; i < OnChangePlayFrames.Value.Count; i++)
            {
                if (i == 0)
                {
                    OnChangePlayFrames.Value[i].ChangeAutoPlayFrameTransitionMode(AutoPlayFrameTransitionMode.MoveInstant);
                }
                OnChangePlayFrames.Value[i].ChangeIndex(i);
            }
        }
        else if (index != 0 && frameCount > 0)
        {
            // Removing index 2 from 5 stops renumbers positions 1 to 3.
            for (int i = index - 1; i < OnChangePlayFrames.Value.Count; i++)
            {
                OnChangePlayFrames.Value[i].ChangeIndex(i);
            }
        }
        else
        {
            // An emptied list is replaced by null, so frameCount is 0 and the next AddFrame starts
            // a new list.
            OnChangePlayFrames.SetValueAndForceNotify(null);
            return;
        }

        OnChangePlayFrames.SetValueAndForceNotify(OnChangePlayFrames.Value);
    }

    /// <summary>
    /// Publishes the passed list at once so views can show it before thumbnails arrive. Then it
    /// forces the first stop to MoveInstant, downloads missing thumbnails one after another, and
    /// publishes again.
    /// </summary>
    public async UniTask FetchAutoPlayFrams(List<AutoPlayFrame> frames)
    {
        OnChangePlayFrames.SetValueAndForceNotify(frames);
        if (frames.Count > 0)
        {
            var setTransitionModeFrame = frames[0];
            setTransitionModeFrame.ChangeAutoPlayFrameTransitionMode(AutoPlayFrameTransitionMode.MoveInstant);
            frames[0] = setTransitionModeFrame;
        }

        foreach (var frame in frames)
        {
            // Stops that already hold a texture are not downloaded again.
            if (frame.ThumbnailTexture != null)
            {
                continue;
            }

            try
            {
                var thumbnailTexture = await DownloadAndLoadImage(frame.thumbNailPath, frame.isPublish);
                // A failed request returns null, so the stop keeps no texture and a later fetch
                // tries it again.
                frame.SethumbnailTexture(thumbnailTexture);
            }
            catch (System.Exception e)
            {
                // An exception, for example from the download-info lookup, is logged as a warning
                // so the remaining stops still get their thumbnails.
                Debug.LogWarning(e);
            }
        }

        OnChangePlayFrames.SetValueAndForceNotify(frames);
    }

    public void UpdateFrameDescriptionAt(int index, string name, string description)
    {
        if (frameCount < index)
        {
            throw new System.Exception("Index is out of range.");
        }

        // Only the name and description change; indexes and transition modes stay as they are.
        OnChangePlayFrames.Value[index].frameName = name;
        OnChangePlayFrames.Value[index].frameDescription = description;
        OnChangePlayFrames.SetValueAndForceNotify(OnChangePlayFrames.Value);
    }

    public void ClearPalyFrame()
    {
        // Publishing null empties the list, so the next AddFrame creates a new one.
        OnChangePlayFrames.SetValueAndForceNotify(null);
    }

    /// <summary>
    /// Moves the stop at index to targetIndex by swapping neighbours, shifting the stops in between
    /// one step, rather than exchanging two stops. For example, moving 0 to 2 in [A,B,C,D] gives
    /// [B,A,C,D] and then [B,C,A,D].
    /// </summary>
    public void SwapFrame(int index, int targetIndex)
    {
        if (index == targetIndex)
        {
            return;
        }

        if (targetIndex - index > 0)
        {
            // Forward move: on each step, the moving stop and the neighbour that passes it both
            // get their new index.
            for (int i = index; i < targetIndex; i++)
            {
                var temp = OnChangePlayFrames.Value[i];

                OnChangePlayFrames.Value[i] = OnChangePlayFrames.Value[i + 1];
                temp.ChangeIndex(i + 1);
                OnChangePlayFrames.Value[i + 1] = temp;
                OnChangePlayFrames.Value[i].ChangeIndex(i);

            }
        }
        else
        {
            // Backward move: the mirror of the loop above, walking down toward targetIndex.
            for (int i = index; i > targetIndex; i--)
            {
                var temp = OnChangePlayFrames.Value[i];

                OnChangePlayFrames.Value[i] = OnChangePlayFrames.Value[i - 1];
                temp.ChangeIndex(i - 1);
                OnChangePlayFrames.Value[i - 1] = temp;
                OnChangePlayFrames.Value[i].ChangeIndex(i);
            }
        }

        // A swap that changes the first stop makes the new one the jump-in start, and the one it
        // displaced animates, as InsertFrame gives them.
        if (index == 0 || targetIndex == 0)
        {
            OnChangePlayFrames.Value[0].ChangeAutoPlayFrameTransitionMode(AutoPlayFrameTransitionMode.MoveInstant);
            // Moving 0 to 3 leaves the old first stop at 3. Moving 3 to 0 pushes the old first
            // stop to 1.
            OnChangePlayFrames.Value[index == 0 ? targetIndex : 1].ChangeAutoPlayFrameTransitionMode(AutoPlayFrameTransitionMode.MoveAnimation);
        }

        OnChangePlayFrames.SetValueAndForceNotify(OnChangePlayFrames.Value);
    }

    public void SetPublishedMode(bool isPublished)
    {
        // Affects only later ChangeViewMode calls; currentViewMode is not changed here.
        this.isPublishedMode = isPublished;
    }

    public void ChangeViewMode(AutoPlayViewMode mode)
    {
        // While published, a request for Edit shows Published instead, and Preview passes through
        // unchanged.
        currentViewMode.Value = isPublishedMode && mode == AutoPlayViewMode.Edit
            ? AutoPlayViewMode.Published : mode;
    }

    /// <summary>
    /// Remote paths are first resolved to a download URI through the resource manager and sent with
    /// the user token header. Local paths are requested as they are. A failed request is logged and
    /// returns null; exceptions from the lookup go to the caller.
    /// </summary>
    async UniTask<Texture2D> DownloadAndLoadImage(string imageURL, bool isGetRemote)
    {
        string requestFilePath = imageURL;
        if (isGetRemote)
        {
            var info = await resourceManager.GetAppResourceDownloadInfo(imageURL);
            requestFilePath = info.uri;
        }
        // The using block disposes the request once the texture has been read or the error logged.
        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(requestFilePath))
        {
            if (isGetRemote)
            {
                www.SetRequestHeader("token", tokenManager.BearerAccessUserToken);
            }

            await www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                return DownloadHandlerTexture.GetContent(www);
            }
            else
            {
                Debug.LogError("Image download error: " + www.error);
                return null;
            }
        }
    }
}
