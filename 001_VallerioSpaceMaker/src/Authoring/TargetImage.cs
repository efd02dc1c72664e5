/*
 * Sizes and poses a view for an image target. UpdateTargetImage records the image URL and the map
 * file path and raises updateTargetImage. When the texture arrives, OnReceivedTextureLoaded either
 * reuses the stored view size or derives a target scale from the texture's aspect ratio and a
 * value read from the map file, then fits the view into part of the main camera's frustum. Setting
 * the measured flag raises OnCompletedMeasureTargetScale; after that, MeasureViewScale and then
 * ApplyViewPose turn the view size into the object's local scale.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Debug = UnityEngine.Debug;

namespace Vallerio.SpaceMaker.Authoring
{
    public class TargetImage : MonoBehaviour
    {
        [field: SerializeField] public TargetImageInformation TargetInfo { get; private set; } = new TargetImageInformation();

        [field: SerializeField] public string TargetMapLocalPath { get; private set; }

        [SerializeField] private string targetImagePath =
            "https://storage.example/targets/2022-09-28/testTarget_1664351773979.png";

        [field: SerializeField] public string targetMapName { get; private set; } = "testTarget_1664351773979";


        [DisplayWithoutEdit]
        [SerializeField] private Vector2 targetScale = Vector2.zero;

        [DisplayWithoutEdit]
        [SerializeField] private Vector2 targetViewScale = Vector2.one;
        [DisplayWithoutEdit]
        [SerializeField] private Vector2 targetViewSizeDelta = Vector2.one;
        /// <summary>
        /// Fractions of the main camera's frustum width and height that the fitted view may fill.
        /// </summary>
        [SerializeField] private float targetWidthRatio = .65f;
        [SerializeField] private float targetHeightRatio = .75f;
        [SerializeField] private GameObject viewGameObject;
        [FormerlySerializedAs("UpdateTargetImage")]
        [SerializeField] private UnityEvent<string> updateTargetImage;

        /// <summary>
        /// When true, a loaded texture reuses targetViewSizeDelta instead of measuring a new target
        /// scale.
        /// </summary>
        public bool NeedToAdjust = false;

        public Vector2 TargetScale
        {
            get => targetScale;
            set => targetScale = value;
        }

        public Vector2 TargetViewScale
        {
            get => targetViewScale;
            set => targetViewScale = value;
        }

        public Vector2 TargetViewSizeDelta
        {
            get => targetViewSizeDelta;
            set => targetViewSizeDelta = value;
        }

        private bool isSetMeasureTargetScale;

        /// <summary>
        /// Setting this to true fires OnCompletedMeasureTargetScale every time; setting it to false
        /// fires nothing.
        /// </summary>
        private bool IsSetMeasureTargetScale
        {
            get => isSetMeasureTargetScale;
            set
            {
                isSetMeasureTargetScale = value;

                if (value)
                {
                    OnCompletedMeasureTargetScale?.Invoke();
                }
            }
        }

        public Action OnCompletedMeasureTargetScale;

        [SerializeField] private string sceneContent;

        public string SceneContent
        {
            get => sceneContent;
            set
            {
                sceneContent = value;
                SubscribeSceneContentAction?.Invoke(sceneContent);
            }
        }

        private Action<string> subscribeScreenContentAction;

        /// <summary>
        /// A newly assigned subscriber immediately receives the current scene content.
        /// </summary>
        public Action<string> SubscribeSceneContentAction
        {
            get => subscribeScreenContentAction;
            set
            {
                subscribeScreenContentAction = value;
                SubscribeSceneContentAction?.Invoke(SceneContent);
            }
        }

        public void MeasureViewScale()
        {
            // Skipped until a texture has been processed, because targetScale is not yet valid
            // before that.
            if (viewGameObject == false || IsSetMeasureTargetScale == false)
            {
                return;
            }

            var rt = viewGameObject.GetComponent<UnityEngine.RectTransform>();

            targetViewSizeDelta = rt.sizeDelta;

            var viewSize = targetViewSizeDelta * rt.localScale;

            // Example: a targetScale of (1, 0.75) with a sizeDelta of (200, 150) at local scale 1
            // gives a targetViewScale of (0.005, 0.005).
            targetViewScale.x = targetScale.x / viewSize.x;
            targetViewScale.y = targetScale.y / viewSize.y;
        }

        public void ApplyViewPose()
        {
            // Rotates the object 90 degrees about X and keeps its depth thin at 0.01.
            transform.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
            transform.localScale = new Vector3(targetViewScale.x, targetViewScale.y, 0.01f);
        }

        public void UpdateTargetImageInfomation(TargetImageInformation info)
        {
            TargetInfo = info;
        }

        public void UpdateTargetImage(string imageUrl, string mapUrl)
        {
            // The map name is the file name including its extension. The paths are stored even
            // when there is no view.
            targetMapName = Path.GetFileName(mapUrl);
            targetImagePath = imageUrl;
            TargetMapLocalPath = mapUrl;

            if (!viewGameObject)
            {
                return;
            }
            
            // The event is raised only when a view object exists.
            updateTargetImage?.Invoke(imageUrl);
        }

        public void OnReceivedTextureLoaded(Texture texture)
        {
            if (NeedToAdjust)
            {
                ConfigRectTransform();
            }
            else
            {
                CalcRectTransform(texture, TargetMapLocalPath);
            }

            IsSetMeasureTargetScale = true;
        }

        void CalcRectTransform(Texture texture, string mapUrl)
        {
            // Example: a 10 by 6 frustum gives an area of 6.5 by 4.5. For a targetScale of (1,
            // 0.75), the fit ratio is min(6.5, 6) = 6, so the size is based on (6, 4.5).
            Vector2 screenSize = new Vector2(CameraEX.FrustumWidth(Camera.main) * targetWidthRatio,
                CameraEX.FrustumHeight(Camera.main) * targetHeightRatio);

            UnityEngine.RectTransform rt = viewGameObject.GetComponent<UnityEngine.RectTransform>();

            MeasureTargetScale(texture, mapUrl);

            var ratio = Mathf.Min(screenSize.x / targetScale.x, screenSize.y / targetScale.y);
            rt.sizeDelta = targetScale * ratio * rt.localScale.Divide(1.0f);
        }
        
        void ConfigRectTransform()
        {
            UnityEngine.RectTransform rt = viewGameObject.GetComponent<UnityEngine.RectTransform>();

            rt.sizeDelta = targetViewSizeDelta;
        }

        private void MeasureTargetScale(Texture texture, string trackerFilePath)
        {
            float xScale = 1f;
            // Example: a 1024×768 texture gives xScale 1 and yScale 0.75.
            float yScale = (float)texture.height / (float)texture.width;

            try
            {
                FileStream fs = File.OpenRead(trackerFilePath);

                if (!fs.CanSeek)
                {
                    throw new ArgumentException("Stream must be seekable");
                }

                byte[] intBuffer = new byte[4];
                // Reads four bytes at offset 100 of the map file as a float, in the machine's byte
                // order.
                fs.Position = 100;
                fs.Read(intBuffer, 0, 4);
                float unitScaleValue = BitConverter.ToSingle(intBuffer, 0);

                // A zero value is treated as 1 so that the aspect ratio is never scaled to
                // nothing.
                unitScaleValue = (unitScaleValue == 0f ? 1f : unitScaleValue);

                fs.Close();

                targetScale.x = xScale * unitScaleValue;
                targetScale.y = yScale * unitScaleValue;
            }
            catch (Exception e)
            {
                // On any failure, such as a missing or unseekable file, the unscaled aspect ratio
                // is used instead.
                Debug.LogWarning(e);

                targetScale.x = xScale;
                targetScale.y = yScale;
            }
        }
    }
}
