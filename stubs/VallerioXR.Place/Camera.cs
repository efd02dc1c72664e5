// Stand-in for the place/map SDK: the map camera (warps between POV markers), its nearest-marker search, the panorama texture and the camera canvas.
using System;
using UnityEngine;

namespace VallerioXR.Extension
{
    // Nearest-neighbour search over the loaded map's POV markers.
    public class KnnManager
    {
        public PovController FindNearest(Vector3 point)
        {
            PovController nearest = null;
            foreach (var pov in PovController.Enabled)
            {
                if (nearest == null || (pov.transform.position - point).sqrMagnitude < (nearest.transform.position - point).sqrMagnitude)
                    nearest = pov;
            }
            return nearest;
        }
    }

    // On the main camera. A warp puts the camera at the pose; the move ends on the next frame, at the marker nearest to it.
    public class SmoothCameraManager : MonoBehaviour
    {
        private readonly KnnManager knnManager = new KnnManager();
        private PovKeyFrame moving;

        public KnnManager KnnManager => knnManager;

        // The marker the camera stands at.
        public PovController povController { get; private set; }

        internal event Action<PovKeyFrame> AnimationStarted;
        internal event Action<PovKeyFrame> AnimationFinished;

        public void WarpToPose(Vector3 position, Quaternion rotation)
        {
            moving = new PovKeyFrame { CurrentPov = povController, NextPov = knnManager.FindNearest(position) };
            transform.position = position;
            transform.rotation = rotation;
            AnimationStarted?.Invoke(moving);
        }

        private void Update()
        {
            if (moving == null)
                return;
            var frame = moving;
            moving = null;
            povController = frame.NextPov;
            AnimationFinished?.Invoke(frame);
        }
    }

    // The panorama sphere the map is drawn on (drawing is the renderer's; nothing here).
    public class SmoothTextureManager : MonoBehaviour
    {
    }

    // The canvas over the map camera: warps it, reports its moves and takes the map's key input while enabled.
    public class StudioCameraCanvas : MonoBehaviour
    {
        private SmoothCameraManager cameraManager;

        public Action<PovKeyFrame> OnAnimationStarted;
        public Action<PovKeyFrame> OnAnimationFinished;

        public bool IsInputKeyEnabled { get; private set; } = true;

        // The canvas of go's scene, inactive ones included; null when the scene has none.
        public static StudioCameraCanvas Instance(GameObject go)
        {
            foreach (var root in go.scene.GetRootGameObjects())
            {
                var found = root.GetComponentInChildren<StudioCameraCanvas>(true);
                if (found != null)
                    return found;
            }
            return null;
        }

        private SmoothCameraManager CameraManager
        {
            get
            {
                if (cameraManager == null)
                {
                    cameraManager = FindObjectOfType<SmoothCameraManager>();
                    cameraManager.AnimationStarted += frame => OnAnimationStarted?.Invoke(frame);
                    cameraManager.AnimationFinished += frame => OnAnimationFinished?.Invoke(frame);
                }
                return cameraManager;
            }
        }

        // Reports the camera's moves from the first frame on.
        private void Start() => _ = CameraManager;

        public void WarpToPose(Vector3 position, Quaternion rotation) => CameraManager.WarpToPose(position, rotation);

        public void StopInputKeyEvent() => IsInputKeyEnabled = false;

        public void StartInputKeyEvent() => IsInputKeyEnabled = true;
    }
}
