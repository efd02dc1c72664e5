/*
 * Drives one step of a guide bubble. Configure fills the title and description from StringBufferSO
 * by parsing enum names, sizes and places the bubble, shows one tail and, when asked, a blinking
 * focus marker just past that tail. Button clicks and destruction are forwarded to Actions the
 * owner assigns; these are invoked without a null check, so each must be set beforehand.
 * IsInteractable lets the owner test whether the pointer is over any of the step's target rects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using TMPro;
using Castle.Core.Internal;
using ContentStudio;

public class QuickGuideView : MonoBehaviour
{
    RectTransform rt;
    [SerializeField] Image focusImage;
    [SerializeField] RectTransform focusArea;
    [SerializeField] RectTransform targetArea;

    /// <summary> Focus Image를 중심으로 setting할 y길이의 2배 </summary>
    [SerializeField] float focusSpace = 50;

    /// <summary> Content TMP_Texts </summary>
    [SerializeField] TextMeshProUGUI titleText;
    [SerializeField] TextMeshProUGUI descText;

    /// <summary> Bubble Tailes </summary>
    [SerializeField] GameObject[] tails = new GameObject[4];

    /// <summary> Controller </summary>
    [SerializeField] TextMeshProUGUI indexText;
    [SerializeField] Button learnMoreBtn;
    [SerializeField] Button startBtn;
    [SerializeField] Button closeBtn;
    [SerializeField] Button doneBtn;

    public List<RectTransform> currentTargets = new List<RectTransform>();
    StringBufferSO stringBufferSO => StringBufferSO.Instance;

    public Action OnClickStart;
    public Action OnClickLearnMore;

    void Awake()
    {
        rt = GetComponent<RectTransform>();

        learnMoreBtn.onClick.AddListener(() => 
        {
            OnClickLearnMore();
        });

        startBtn.onClick.AddListener(() =>
        {
            OnClickStart();
        });

        closeBtn.onClick.AddListener(() =>
        {
            CloseGuideAction();
        });

        doneBtn.onClick.AddListener(() =>
        {
            CloseGuideAction();
        });

        // Only creates the iterator; blinking starts when ConfigFocus shows the focus image.
        tweenFocus = TweenFocus();
    }

    public Action CloseGuideAction;
    public Action DestroyAction;

    void Update() 
    {
        // Forces full screen on every frame while the view is active.
        Screen.fullScreen = true;
    }

    IEnumerator tweenFocus;

    /// <summary>
    /// Stopping here ends the blink when the view is hidden, and a later Configure starts a new
    /// one.
    /// </summary>
    void OnDisable()
    {
        if(tweenFocus != null)
            StopCoroutine(tweenFocus);
        tweenFocus = null;
    }

    void OnDestroy()
    {
        DestroyAction();
    }

    /// <summary>
    /// Loops every 0.9 seconds until stopped: wait 0.45 s, fade to half alpha over 0.45 s, wait
    /// again, then fade back to full. Each fade starts as its wait ends, so it runs during the next
    /// wait.
    /// </summary>
    IEnumerator TweenFocus()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.45f);
            focusImage.DOFade(0.5f, 0.45f);
            yield return new WaitForSeconds(0.45f);
            focusImage.DOFade(1f, 0.45f);
        }
    }

    public void Configure(QuickGuideData data, int index, int arrLength, List<RectTransform> currentTargetArea)
    {
        ConfigTitle(data.titleBufferType);
        ConfigDescription(data.descBufferType);
        // Example: index 2 with arrLength 5 shows "2 of 4", while an index at or past arrLength
        // leaves the text empty.
        indexText.text = (index < arrLength) ? index.ToString() + " of " + (arrLength - 1).ToString() : string.Empty;
        rt.SetSizeDelta(data.size.x, data.size.y);
        rt.localPosition = data.position;
        ConfigTail(data.tailType);
        ConfigFocus(data);
        learnMoreBtn.gameObject.SetActive(data.isLearnMoreBtnEnabled);
        startBtn.gameObject.SetActive(data.isStartBtnEnabled);
        doneBtn.gameObject.SetActive(data.isDoneBtnEnabled);
        currentTargets = currentTargetArea;
    }

    void ConfigTitle(string title)
    {
        // Enum.Parse throws when the name matches no StringBufferType member.
        StringBufferType type = (StringBufferType)Enum.Parse(typeof(StringBufferType), title);
        titleText.text = stringBufferSO.GetBuffer(type);
    }

    void ConfigDescription(string desc)
    {
        StringBufferType type = (StringBufferType)Enum.Parse(typeof(StringBufferType), desc);
        descText.text = stringBufferSO.GetBuffer(type);
    }

    void ConfigTail(BubbleTailType tailType)
    {
        foreach (var tail in tails)
        {
            tail.SetActive(false);
        }

        // The enum's numeric value is used as the array index; a value past the end of the array
        // leaves every tail hidden.
        if ((int)tailType < tails.Length)
            tails[(int)tailType].SetActive(true);
    }

    void ConfigFocus(QuickGuideData data)
    {
        focusImage.gameObject.SetActive(data.isFocusShown);
        if (focusImage.gameObject.activeSelf)
        {
            tweenFocus =TweenFocus();
            StartCoroutine(tweenFocus);
        }

        Vector3 pos = Vector3.zero;
        float focusSpaceCorrected = focusSpace;
        // The first active tail in array order sets the position, with its index cast back to
        // BubbleTailType. The offset scales focusSpace against a 1920x1080 reference: focusSpace
        // 50 at a width of 3840 moves the focus 100 units left for a Left tail. UpperLeft and None
        // keep pos at Vector3.zero, and with no active tail the position is left unchanged.
        for (int i = 0; i < tails.Length; ++i)
        {
            if (tails[i].activeSelf)
            {
                switch ((BubbleTailType)i)
                {
                    case BubbleTailType.Left:
                        focusSpaceCorrected = focusSpace * Screen.width * 1f / 1920f;
                        pos = tails[i].transform.position + Vector3.left * focusSpaceCorrected;
                        break;
                    case BubbleTailType.Up:
                        focusSpaceCorrected = focusSpace * Screen.height * 1f / 1080f;
                        pos = tails[i].transform.position + Vector3.up * focusSpaceCorrected;
                        break;
                    case BubbleTailType.Right:
                        focusSpaceCorrected = focusSpace * Screen.width * 1f / 1920f;
                        pos = tails[i].transform.position + Vector3.right * focusSpaceCorrected;
                        break;
                    case BubbleTailType.Down:
                        focusSpaceCorrected = focusSpace * Screen.height * 1f / 1080f;
                        pos = tails[i].transform.position + Vector3.down * focusSpaceCorrected;
                        break;
                    case BubbleTailType.UpperLeft:
                        break;
                    case BubbleTailType.None:
                        break;
                }

                focusImage.transform.position = pos;
                break;
            }
        }
    }

    bool IsIncludedInRT(RectTransform rt)
    {
        if (!rt)
        {
            return false;
        }
        // Uses the overload without a camera and tests the current mouse position.
        return RectTransformUtility.RectangleContainsScreenPoint(rt, Input.mousePosition);
    }

    public bool IsInteractable()
    {
        bool r = false;
        if (currentTargets.IsNullOrEmpty()) return r;
        foreach (var target in currentTargets)
        {
            // The |= checks every target and returns true if the pointer is over any one of them.
            r |= IsIncludedInRT(target);
        }
        return r;
    }
}
