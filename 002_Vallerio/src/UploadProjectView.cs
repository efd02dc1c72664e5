/*
 * Drives the upload form for a project: creator name, project name, description and an optional
 * cover image, all read trimmed. Awake runs Bind, which wires every button and input handler. Init
 * must then be called to fill the form, either from an existing theme or with a default
 * description. Each edit rechecks the form, enables or disables the upload button and rebuilds
 * userSpaceInfo, marking what differs from the theme passed to Init. The owner handles
 * OnClickUploadBtn, invokes OnUploadResult when the upload ends, and can wrap the upload in
 * ShowLoadingPopup and HideLoadingPopup.
 */
using Vallerio.Passport;
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Vallerio.SpaceMaker.Authoring;
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using Vallerio;
using ContentStudio;
using RectTransform = UnityEngine.RectTransform;
using Transform = UnityEngine.Transform;

public class UploadProjectView : InjectorBehaviour
{
    [SerializeField] XRStudioSceneEnvSO studioSceneEnvSO;
    [SerializeField] StudioTokenManager tokenManager;

    [Header("InfoPanel")]
    [SerializeField] GameObject panel;
    [SerializeField] RectTransform panelRT;
    [SerializeField] TextMeshProUGUI titleText;

    [Header("Buttons")]
    [SerializeField] Button setImageButton;
    [SerializeField] Button changeImageButton;
    [SerializeField] Button deleteImageButton;
    [SerializeField] Button cancelButton;
    [SerializeField] Button uploadButton;

    [Header("CoverImage")]
    [SerializeField, DisplayWithoutEdit] string coverImageUrl;
    /// <summary>
    /// Download URI resolved from coverImageUrl by the resource service; when it is empty, display
    /// falls back to coverImageUrl.
    /// </summary>
    [SerializeField, DisplayWithoutEdit] string remoteImageUrl;

    [Header("Inputfields")]
    [SerializeField] TMP_InputField creatorNameInput;
    [SerializeField] TMP_InputField spacePlusNameInput;
    [SerializeField] TMP_InputField descriptionInput;

    [SerializeField] GameObject defaultImageGO;
    [SerializeField] GameObject selectedImageGO;
    [SerializeField] Image selectedImage;
    [SerializeField] GameObject dim;
    [SerializeField] TextMeshProUGUI characterCount;
    /// <summary>
    /// Applied to the description field in Init, separate from the fixed 100-character cut in the
    /// description listener.
    /// </summary>
    [SerializeField] int characterLimit;
    
    [SerializeField] AuthorResourceServiceManager authorResourceServiceManager;

    [DI(DIScope.Project, DIComponent.XRStudioScene, null)]
    XRStudioSceneViewModel viewModel { get; }

    public Action OnClickSelectImage;
    public Action OnClickDeleteImage;
    private Action OnClickCancel;
    public Action<UserSpaceInfo> OnClickUploadBtn;
    public Action<bool> OnUploadResult;

    [Header("ResultPanel")]
    [SerializeField] UploadResultView resultPanel;
    public Action OnClickClose;

    [Header("Prefab")]
    [SerializeField] LoadingPopupView uploadingPopupViewPrefab;
    LoadingPopupView uploadingPopupView;

    /// <summary>
    /// Baseline for change detection in SetUploadBtnState; null when the form is for a new project.
    /// </summary>
    private SpacePlusResponse oldTheme;
    /// <summary>
    /// Sent with the upload click; rebuilt only while the form is valid, so a disabled button
    /// leaves the last valid snapshot in place.
    /// </summary>
    UserSpaceInfo userSpaceInfo;

    private StringBufferSO stringBufferSO => StringBufferSO.Instance;

    /// <summary>
    /// Trimming makes whitespace-only input count as empty in IsValid.
    /// </summary>
    public string SpacePlusName
    {
        get => spacePlusNameInput.text.Trim();
    }

    public string CreatorName
    {
        get => creatorNameInput.text.Trim();
    }

    public string Description
    {
        get => descriptionInput.text.Trim();
    }

    private void Awake()
    {
        panelRT = panel.GetComponent<RectTransform>();
        selectedImage.preserveAspect = true;
        titleText.text = studioSceneEnvSO.SpaceName;

        Bind();
    }

    /// <summary>
    /// The title's line count is known only after ForceMeshUpdate; the panel drops a quarter of the
    /// title height for one line and half for more, e.g. height 80 and one line puts it at y = -20.
    /// </summary>
    private void Start()
    {
        titleText.ForceMeshUpdate();
        var height = titleText.GetComponent<RectTransform>().rect.height;
        var distance = (titleText.textInfo.lineCount < 2) ? height / 4f : height / 2f;
        panelRT.localPosition = Vector2.zero - new Vector2(0, distance);
    }

    private void OnDestroy()
    {
        setImageButton.onClick.RemoveAllListeners();
        changeImageButton.onClick.RemoveAllListeners();
        deleteImageButton.onClick.RemoveAllListeners();
        cancelButton.onClick.RemoveAllListeners();
        uploadButton.onClick.RemoveAllListeners();
    }

    private void Bind()
    {
        // Each button lambda reads its delegate field at click time, so the handlers assigned
        // below in this method are the ones that run.
        setImageButton.onClick.AddListener(() => { OnClickSelectImage(); });
        changeImageButton.onClick.AddListener(() => { OnClickSelectImage(); });
        deleteImageButton.onClick.AddListener(() => { OnClickDeleteImage(); });
        cancelButton.onClick.AddListener(() => { OnClickCancel(); });
        uploadButton.onClick.AddListener(() => { OnClickUploadBtn(userSpaceInfo); });

        OnClickCancel = () =>
        {
            ClearInfo();
            Hide();
        };

        OnUploadResult = (result) =>
        {
            panel.SetActive(false);
            // Prefers the resolved download URI and falls back to the local path for the result
            // card's thumbnail.
            var selectedThumbanil = string.IsNullOrEmpty(remoteImageUrl) ? coverImageUrl : remoteImageUrl;
            resultPanel.Config(authorResourceServiceManager.BearerAccessUserToken, selectedThumbanil, SpacePlusName, result);
            resultPanel.Show();
        };
        
        resultPanel.OnClickClose = () =>
        {
            Hide();
        };
        
        // Assigned to an Action, so this runs as a fire-and-forget async lambda; after the file
        // dialog returns it switches back to the main thread before touching UI. An empty path, as
        // from a cancelled dialog, keeps the current image.
        OnClickSelectImage = async () =>
        {
            var path = await viewModel.OpenImageFile();
            await UniTask.SwitchToMainThread();
            if (!string.IsNullOrEmpty(path))
            {
                coverImageUrl = path;
                // A new local file replaces any resolved remote URI so LoadCoverImage shows the
                // new file.
                remoteImageUrl = string.Empty;
                LoadCoverImage();
            }

            SetUploadBtnState(IsValid());
        };

        creatorNameInput.onValueChanged.AddListener((txt) => { SetUploadBtnState(IsValid()); });
        spacePlusNameInput.onValueChanged.AddListener((txt) => { SetUploadBtnState(IsValid()); });
        
        descriptionInput.onValueChanged.AddListener((txt) =>
        {
            // Over 100 characters, the text is trimmed first and then cut, e.g. 105 characters
            // with 3 trailing spaces become 102, then 100.
            if (txt.Length > 100)
            {
                var trimmed = txt.Trim();
                descriptionInput.text = trimmed.Substring(0, Math.Min(100, trimmed.Length));
            }

            CharacterCount(Description);
            SetUploadBtnState(IsValid());
        });
        descriptionInput.onSelect.AddListener((txt) => { descriptionInput.onFocusSelectAll = false; }); //포커스 되띠 전체 선택 막기

        // Removing the image leaves coverImageUrl empty, which SetUploadBtnState normalizes to
        // null and compares against the old thumbnail.
        OnClickDeleteImage = () =>
        {
            selectedImage.sprite = null;
            coverImageUrl = string.Empty;
            remoteImageUrl = string.Empty;
            defaultImageGO.SetActive(true);
            selectedImageGO.SetActive(false);
            
            SetUploadBtnState(IsValid());
        };
    }

    public void Show() => gameObject.SetActive(true);

    public void Hide() => gameObject.SetActive(false);

    /// <summary>
    /// The creator name and the image placeholders are left as they are.
    /// </summary>
    private void ClearInfo()
    {
        coverImageUrl = string.Empty;
        remoteImageUrl = string.Empty;
        selectedImage.sprite = null;
        spacePlusNameInput.text = string.Empty;
        descriptionInput.text = string.Empty;
    }

    /// <summary>
    /// With a theme, userSpaceInfo starts as the theme's own values, and the cover image is
    /// resolved in the background without being awaited. Without one, the description is filled
    /// from a format string with userID and validity is computed at once.
    /// </summary>
    public void Init(string userID, SpacePlusResponse theme)
    {
        defaultImageGO.SetActive(true);
        selectedImageGO.SetActive(false);

        descriptionInput.characterLimit = characterLimit;

        oldTheme = theme;
        if (theme != null)
        {
            creatorNameInput.text = theme.publisher;
            spacePlusNameInput.text = theme.themeName;
            descriptionInput.text = theme.themeDescription;

            SetCoverImageAsync(theme.themeThumbnailUri).Forget();
            userSpaceInfo = new(theme.themeName, theme.publisher, theme.themeDescription, theme.themeThumbnailUri);
        }
        else
        {
            descriptionInput.text = string.Format(stringBufferSO.GetBuffer(StringBufferType.DeafultProjectDescription), userID);
            
            CharacterCount(Description);
            SetUploadBtnState(IsValid());
        }

        resultPanel.Hide();
        panel.SetActive(true);
    }

    /// <summary>
    /// Resolves a stored thumbnail reference into a downloadable URI; an empty reference clears
    /// both image fields and shows nothing.
    /// </summary>
    private async UniTask SetCoverImageAsync(string thumbnailUrl)
    {
        if (string.IsNullOrEmpty(thumbnailUrl))
        {
            coverImageUrl = string.Empty;
            remoteImageUrl = string.Empty;
            return;
        }

        coverImageUrl = thumbnailUrl;
        var info = await authorResourceServiceManager.GetUserResourceDownloadInfo(coverImageUrl);
        remoteImageUrl = info.uri;

        LoadCoverImage();
    }

    /// <summary>
    /// Davinci loads the image asynchronously with the user token header; the placeholder and image
    /// objects are swapped at once, before the load finishes.
    /// </summary>
    private void LoadCoverImage()
    {
        //썸네일을 업로드 하지 않은 경우 type이 remote이지만 url이 없는 경우가 발생하므로 local url로 재시도
        var url = string.IsNullOrEmpty(remoteImageUrl) ? coverImageUrl : remoteImageUrl;
        if (string.IsNullOrEmpty(url))
            return;

        var headers = new Dictionary<string, string>()
        {
            { "token", tokenManager.BearerAccessUserToken }
        };
        Davinci.get().SetHeaders(headers).setEnableLog(true).load(url).into(selectedImage).start();

        defaultImageGO.SetActive(false);
        selectedImageGO.SetActive(true);
    }

    /// <summary>
    /// The cover image is optional; only the three trimmed text fields must be non-empty.
    /// </summary>
    private bool IsValid()
    {
        return !string.IsNullOrEmpty(SpacePlusName)
            && !string.IsNullOrEmpty(Description)
            && !string.IsNullOrEmpty(CreatorName);
    }

    /// <summary>
    /// While valid, rebuilds userSpaceInfo and flags text or thumbnail changes against oldTheme.
    /// With no oldTheme every comparison is false, so both update calls run. For example, renaming
    /// theme "A" to "B" flags the text fields, and keeping the same thumbnail skips the thumbnail
    /// update.
    /// </summary>
    private void SetUploadBtnState(bool isValid)
    {
        if (isValid)
        {
            var newTheme = string.IsNullOrEmpty(CreatorName) ? null : CreatorName;
            userSpaceInfo = new(SpacePlusName, newTheme, Description, coverImageUrl);
            var hasValue = oldTheme != null;

            var hasSameThemeName = hasValue ? oldTheme.themeName.Equals(SpacePlusName) : false;
            var hasSameCreatorName = hasValue ? oldTheme.publisher.Equals(CreatorName) : false;
            var hasSameDescription = hasValue ? oldTheme.themeDescription.Equals(Description) : false;
            var hasSameThumbnailUri = hasValue ? !HasThumbnailChanged(oldTheme.themeThumbnailUri, coverImageUrl) : false;
            if (!hasSameThemeName || !hasSameCreatorName || !hasSameDescription)
            {
                userSpaceInfo.UpdateneedToUploadFetchTheme(SpacePlusName, CreatorName, Description);
            }

            coverImageUrl = string.IsNullOrEmpty(coverImageUrl) ? null : coverImageUrl;
            if (!hasSameThumbnailUri)
            {
                userSpaceInfo.UpdateNeedToUploadThumbnail(coverImageUrl);
            }
        }

        uploadButton.interactable = isValid;
    }

    public void CharacterCount(string str)
    {
        characterCount.text = str.Length.ToString();
    }

    /// <summary>
    /// Creates a new popup under parent on every call and keeps only the latest one, which
    /// HideLoadingPopup hides; Show must come first.
    /// </summary>
    public void ShowLoadingPopup(Transform parent)
    {
        uploadingPopupView = Instantiate(uploadingPopupViewPrefab, parent);
        uploadingPopupView.Config("Uploading", null, false);
    }

    public void HideLoadingPopup()
    {
        uploadingPopupView.Hide();
    }

    /// <summary>
    /// Two empty values count as unchanged; a null old value is compared as empty. For example, "a"
    /// against "a" returns false, and "a" against null returns true.
    /// </summary>
    private bool HasThumbnailChanged(string oldThumbnail, string thumbnail)
    {
        if (string.IsNullOrEmpty(oldThumbnail) && string.IsNullOrEmpty(thumbnail))
        {
            return false;
        }

        return !(oldThumbnail ?? "").Equals(thumbnail);
    }
}
