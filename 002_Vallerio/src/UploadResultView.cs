/*
 * Shows the outcome of a publish on a card with the cover image, the project name and a green
 * success or red failure message. Config fills the card, and the close button forwards to
 * OnClickClose, which the owner assigns.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Vallerio.Passport;
using System.Collections.Generic;
using Vallerio;
using ContentStudio;

public class UploadResultView : MonoBehaviour
{
    [SerializeField] Image coverImage;
    [SerializeField] Sprite placedHolder;
    [SerializeField] TMP_Text nameText;
    [SerializeField] TMP_Text resultText;
    [SerializeField] Button closeButton;

    private StringBufferSO stringBufferSO => StringBufferSO.Instance;

    public Action OnClickClose;

    private void Awake()
    {
        coverImage.preserveAspect = true;
        // The lambda reads OnClickClose at click time, so the owner may assign it after Awake.
        closeButton.onClick.AddListener(() => { OnClickClose(); });
    }

    private void OnDestroy()
    {
        closeButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// The image is fetched with the token header and caching disabled; an empty URL shows the
    /// placeholder sprite. On failure the error text, or nothing if it is null, is placed before
    /// the localized failure message.
    /// </summary>
    public void Config(string toekn, string imageUrl, string name, bool isSuccess, string error = null)
    {
        if (!string.IsNullOrEmpty(imageUrl))
        {
            var headers = new Dictionary<string, string>()
            {
                { "token", toekn }
            };
            Davinci.get().load(imageUrl).SetHeaders(headers).into(coverImage).setCached(false).start();
        }
        else
        {
            coverImage.sprite = placedHolder;
        }

        nameText.text = name;
        resultText.text = isSuccess ? stringBufferSO.GetBuffer(StringBufferType.PublishSuccess) : error + " \n " + stringBufferSO.GetBuffer(StringBufferType.PublishFail);
        resultText.color = isSuccess ? ColorsSO.Object.CS_Green : ColorsSO.Object.CS_Red;
    }

    public void Show() => gameObject.SetActive(true);

    public void Hide() => gameObject.SetActive(false);
}
