/*
 * Shows auto-play frames in a scroller list and adapts a frame's data to the sequence property
 * interface. AutoPlayFrameCell fills one recycled cell from a frame plus hover and edit flags.
 * AutoPlayFrameProperty wraps an AutoPlayFrame and keeps its own copy of the transition mode and a
 * selection flag, but it writes delay changes back into the wrapped frame.
 */
using System;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using Vallerio.SpaceMaker.Authoring;
using VallerioXR.Extension;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AutoPlayFrameCell : EnhancedScrollerCellView
{
    [SerializeField] private TextMeshProUGUI    title;
    [SerializeField] private Image              hoverImage;
    [SerializeField] private RawImage thumbnailImage;
    [SerializeField] private Button    eidtorFrameButton;

    public void Configuration(AutoPlayFrame frame, bool isHover, bool isEditMode)
    {
        // dataIndex is zero-based, so the first row shows "1".
        title.text = $"{dataIndex+1}";
        
        hoverImage.gameObject.SetActive(isHover);
        eidtorFrameButton.gameObject.SetActive(isEditMode);
        
        thumbnailImage.texture = (Texture)frame.ThumbnailTexture;
    }
}

public class AutoPlayFrameProperty : ISequenceProperty
{
    private readonly AutoPlayFrame autoPlayFrame;

    /// <summary>
    /// Copied from the frame once, in the constructor; ChangeTransitionMode updates only this copy
    /// and never the wrapped frame.
    /// </summary>
    private TransitionMode transitionMode;
    
    private UniRx.ReactiveProperty<bool> isSelect;
    
    #region Interface Implement
    
    int ISequenceProperty.Index => this.autoPlayFrame.index;
    string ISequenceProperty.FrameName => this.autoPlayFrame.frameName;
    string ISequenceProperty.FrameDescription => this.autoPlayFrame.frameDescription;
    string ISequenceProperty.ThumbNailPath => this.autoPlayFrame.thumbNailPath;
    Vector3 ISequenceProperty.FramePosition => this.autoPlayFrame.framePosition;
    float ISequenceProperty.RotationDuration => this.autoPlayFrame.rotationDuration;
    /// <summary>
    /// Returns the frame's own list, so changes made through it are seen by the frame.
    /// </summary>
    List<Quaternion> ISequenceProperty.Quaternions => this.autoPlayFrame.quaternions;
    TransitionMode ISequenceProperty.TransitionMode => transitionMode;
    float ISequenceProperty.Delay => this.autoPlayFrame.waitUntilNextTime;
    
    #endregion
    
    public UniRx.ReactiveProperty<bool> IsSelect => isSelect;
    
    public AutoPlayFrameProperty(AutoPlayFrame autoPlayFrame)
    {
        this.autoPlayFrame = autoPlayFrame;

        // Maps the frame's enum onto TransitionMode; any other value leaves the field at
        // TransitionMode's default.
        switch (autoPlayFrame.transitionMode)
        {
            case AutoPlayFrameTransitionMode.Keep:
                transitionMode = TransitionMode.Keep;
                break;
            case AutoPlayFrameTransitionMode.Initialize:
                transitionMode = TransitionMode.Initialize;
                break;
        }

        // Starts false.
        isSelect = new UniRx.ReactiveProperty<bool>();
    }

    public void ChangeTransitionMode(TransitionMode transitionMode)
    {
        this.transitionMode = transitionMode;
    }

    /// <summary>
    /// Writes into the wrapped frame, so Delay and every other holder of that frame see the new
    /// value at once.
    /// </summary>
    public void ChangeDelay(float delay)
    {
        this.autoPlayFrame.waitUntilNextTime = delay;
    }
}
