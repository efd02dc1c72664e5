/*
 * Shows a media item's status icon and lets the user press it. UpdateState sets the sprite, button
 * interactivity and visibility for each State, and switches the loading spin on or off. Update
 * then spins the icon each frame while loading, and resets its rotation once when the spin stops.
 * Clicks reach listeners through OnClickPlayIcon.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Vallerio.SpaceMaker
{
    public class MediaStateView : MonoBehaviour
    {
        public enum State
        {
            PlaceHolder,
            Loading,
            Wait,
            Playing,
            Pause,
            Stop,
            None
        }

        [SerializeField] public Image stateImage;
        [SerializeField] public Button stateButton;

        [SerializeField] public Sprite photo;

        [SerializeField] public Sprite play;

        [SerializeField] public Sprite pause;

        [SerializeField] public Sprite stop;

        [SerializeField] public Sprite loading;

        /// <summary>
        /// Spin rate in degrees per second, scaled by Time.deltaTime in Update.
        /// </summary>
        private const float speed = 100.0f;

        private bool canRotate = false;

        /// <summary>
        /// Makes the rotation reset happen only once after each spin, instead of rewriting the
        /// angles every frame.
        /// </summary>
        private bool isResetRotate = false;

        public Action OnClickPlayIcon;

        void Update()
        {
            if (canRotate)
            {
                var angle = stateImage.transform.rotation;
                // Quaternion multiplication adds this step around the z axis, e.g. about 1.67
                // degrees per frame at 60 fps.
                angle *= Quaternion.Euler(0, 0, speed * Time.deltaTime);
                stateImage.transform.rotation = angle;
                isResetRotate = false;
                return;
            }

            if (!isResetRotate)
            {
                stateImage.transform.localEulerAngles = new Vector3(0, 0, 0);
                isResetRotate = true;
            }
        }

        public void UpdateState(State state)
        {
            // Cleared first so every state except Loading stops the spin. Update restores zero
            // rotation on its next frame, but Update only runs while the object is active.
            canRotate = false;

            switch (state)
            {
                case State.Loading:
                    gameObject.SetActive(true);
                    stateImage.sprite = loading;
                    canRotate = true;
                    stateButton.interactable = false;
                    break;
                case State.PlaceHolder:
                    gameObject.SetActive(true);
                    stateImage.sprite = photo;
                    stateButton.interactable = true;
                    break;
                case State.Wait:
                    gameObject.SetActive(true);
                    stateImage.sprite = play;
                    stateButton.interactable = true;
                    break;
                case State.Playing:
                    // Playing hides the whole view. Pause and Stop make it active again.
                    gameObject.SetActive(false);
                    break;
                case State.Pause:
                    stateImage.sprite = play;
                    stateButton.interactable = true;
                    if (!gameObject.activeSelf)
                        gameObject.SetActive(true);
                    break;
                case State.Stop:
                    stateImage.sprite = play;
                    stateButton.interactable = true;
                    if (!gameObject.activeSelf)
                        gameObject.SetActive(true);
                    break;

                // None changes nothing beyond stopping the spin.
                default:
                    break;
            }
        }

        /// <summary>
        /// Forwards a click to OnClickPlayIcon, and does nothing when no listener is set.
        /// </summary>
        public void OnPlayIconClick()
        {
            OnClickPlayIcon?.Invoke();
        }
    }
}
