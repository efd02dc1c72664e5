/*
 * Shows a scrollable list of either the user's projects or themes, chosen by which Configuration
 * overload ran last. That choice is kept in hasThemes, which GetNumberOfCells and GetCellView
 * read. Each overload starts fire-and-forget thumbnail downloads into a shared dictionary keyed by
 * id, and each download call ends with a scroller reload unless cancelled, so cells pick up
 * textures as they arrive. OnDestroy cancels pending downloads through the one shared token
 * source. The login button forwards its clicks to OnClickLogin.
 */
using EnhancedUI.EnhancedScroller;
using Vallerio.Passport;
using Vallerio.SpaceMaker.Authoring;
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class MyProjectListView : MonoBehaviour, IEnhancedScrollerDelegate
{
    /// <summary>
    /// Supplies BearerAccessUserToken, which gates every download and is sent as the request's
    /// "token" header.
    /// </summary>
    [SerializeField] private StudioTokenManager tokenManager;

    [SerializeField] private GameObject listEmptyView;
    [SerializeField] private GameObject notLogInView;
    [SerializeField] private Button logInButton;

    [SerializeField] private EnhancedScroller scroller;
    [SerializeField] private EnhancedScrollerCellView cellViewPrefab;

    private List<SpaceLayerPreference> myProjects = new List<SpaceLayerPreference>();
    private List<SpacePlusResponse> themes = new List<SpacePlusResponse>();
    /// <summary>
    /// Thumbnail cache shared by both modes and keyed by plus id; entries are never removed here,
    /// so a key fetched once is not fetched again.
    /// </summary>
    private Dictionary<string, Texture2D> downloadedImages = new Dictionary<string, Texture2D>();
    /// <summary>
    /// One source for all downloads; it is cancelled once in OnDestroy and never recreated.
    /// </summary>
    private CancellationTokenSource imageLoadCancelToken = new CancellationTokenSource();

    public Action<int> OnClickedCell;
    public UnityAction OnClickLogin;


    public Button.ButtonClickedEvent OnClickLoginButton => logInButton.onClick;

    /// <summary>
    /// True after the themes overload and false after the projects overload; it picks which list
    /// the delegate methods read.
    /// </summary>
    private bool hasThemes;

    private void Awake()
    {
        // The empty view shows until a Configuration call decides whether the list has items.
        listEmptyView.SetActive(true);
        scroller.Delegate = this;
    }

    private void Start()
    {
        logInButton.onClick.AddListener(() =>
        {
            OnClickLogin?.Invoke();
        });
    }

    private void OnDestroy()
    {
        imageLoadCancelToken.Cancel();
        logInButton.onClick.RemoveAllListeners();
    }
    /// <summary>
    /// Project mode: clears hasThemes and leaves notLogInView as it is.
    /// </summary>
    public void Configuration(List<SpaceLayerPreference> projectModels, Dictionary<string, string> thumbnails)
    {
        hasThemes = false;
        myProjects = projectModels;
        foreach (var thumbnail in thumbnails) // <Key = PlusId, Value = URL>
        {
            DownloadAndLoadImage(thumbnail.Key, thumbnail.Value, imageLoadCancelToken).Forget();
        }

        // A null or empty list shows the empty view and skips the reload, so stale cells stay
        // until a later reload.
        bool isEmpty = myProjects == null || myProjects.Count <= 0;
        listEmptyView.SetActive(isEmpty);

        if (isEmpty == false)
        {
            scroller.ReloadData();
        }

    }



    public void Configuration(List<SpacePlusResponse> models, Dictionary<string, string> thumbnails, UserLoginState state, UnityAction loginAction)
    {

        hasThemes = true;

        themes = models;
        foreach (var thumbnail in thumbnails)
        {
            DownloadAndLoadImage(thumbnail.Key, thumbnail.Value, imageLoadCancelToken).Forget();
        }

        bool isEmpty = models == null || models.Count <= 0;
        listEmptyView.SetActive(isEmpty);

        if (isEmpty == false)
        {
            scroller.ReloadData();
        }


        // Any state other than Login or Logout leaves notLogInView unchanged.
        switch (state)
        {
            case UserLoginState.Login:
                notLogInView.SetActive(false);
                break;
            case UserLoginState.Logout:
                notLogInView.SetActive(true);
                break;
        }

        // ??= keeps a handler that was already set; loginAction is used only when OnClickLogin is
        // still null.
        OnClickLogin ??= loginAction;
    }


    private void OnClickCell(int dataIndex)
    {
        OnClickedCell?.Invoke(dataIndex);
        Debug.LogWarning("Selected : " + dataIndex);
    }



    // IEnhancedScrollerDelegate Implement Methods
    #region EnhancedScrollerDelegate_Methods
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // The prefab must carry MyProjectListCell, or this cast yields null.
        var cell = scroller.GetCellView(cellViewPrefab) as MyProjectListCell;


        if (hasThemes == true)
        {
            SpacePlusResponse data = themes[dataIndex];
            // Until its download finishes, the cell gets a null thumbnail; the reload after the
            // download fills it in.
            downloadedImages.TryGetValue(data.projectId, out Texture2D thumbnail);
            cell.Configuration(data, thumbnail);
        }
        else
        {
            SpaceLayerPreference data = myProjects[dataIndex];
            Texture2D thumbnail = null;
            // Projects without a publishSpacePlusId get no thumbnail, and the dictionary is not
            // queried with a null key.
            if (data.publishSpacePlusId != null)
            {
                downloadedImages.TryGetValue(data.publishSpacePlusId, out thumbnail);
            }
            cell.Configuration(data, thumbnail);
        }

        cell.name = "Cell " + dataIndex.ToString();
        // This is reassigned on every call because the scroller recycles cell views.
        cell.OnClickCell = OnClickCell;

        return cell;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 64;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        // In theme mode with a null themes list, the count falls through to myProjects.
        if (hasThemes == true && themes != null) return themes.Count;
        if (myProjects == null) return 0;
        return myProjects.Count;
    }
    #endregion

    /// <summary>
    /// Skips the request when the key is cached or there is no token. On success it stores the
    /// texture and on failure it logs the error. Either way it reloads the scroller unless
    /// cancelled, so a call with three thumbnails triggers three reloads.
    /// </summary>
    async UniTask DownloadAndLoadImage(string key, string imageURL, CancellationTokenSource cancelToken)
    {
        if (downloadedImages.ContainsKey(key) == false && string.IsNullOrEmpty(tokenManager.BearerAccessUserToken) == false)
        {
            using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(imageURL))
            {
                // Checked before sending, so a view destroyed first issues no request.
                if (cancelToken.IsCancellationRequested) return;

                {
                    www.SetRequestHeader("token", tokenManager.BearerAccessUserToken); 
                }



                await www.SendWebRequest().ToUniTask();

                if (www.result == UnityWebRequest.Result.Success)
                {
                    Texture2D myTexture = ((DownloadHandlerTexture)www.downloadHandler).texture;

                    downloadedImages[key] = myTexture;
                }
                else
                {
                    Debug.LogError("Image download error: " + www.error);
                }
            }
        }
        // Also reached when the download was skipped, so cached thumbnails still trigger a
        // refresh.
        if (cancelToken.IsCancellationRequested) return;
        scroller.ReloadData();



    }

}
