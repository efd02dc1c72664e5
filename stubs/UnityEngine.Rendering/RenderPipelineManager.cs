// Stand-in for UnityEngine.Rendering (Unity engine core): render-pipeline camera events, raised each frame after LateUpdate for every enabled camera (nothing is drawn).
using System;

namespace UnityEngine.Rendering
{
    public struct ScriptableRenderContext
    {
    }

    public static class RenderPipelineManager
    {
        public static event Action<ScriptableRenderContext, Camera> beginCameraRendering;
        public static event Action<ScriptableRenderContext, Camera> endCameraRendering;

        internal static void RenderCameras()
        {
            foreach (var cam in Object.FindAll<Camera>())
            {
                if (!cam.isActiveAndEnabled)
                    continue;
                try
                {
                    beginCameraRendering?.Invoke(new ScriptableRenderContext(), cam);
                    endCameraRendering?.Invoke(new ScriptableRenderContext(), cam);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
