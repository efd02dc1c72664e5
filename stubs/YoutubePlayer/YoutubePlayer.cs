// Stand-in for YouTube Player (LightShaft.Scripts): plain. The page address is not resolved through YouTube (no network
// here): PreLoadVideo takes the address as the stream URL, hands it to the VideoPlayer to prepare and raises OnVideoPlayerUrlSet.
using System;
using UnityEngine;
using UnityEngine.Video;

namespace LightShaft.Scripts
{
    public class YoutubePlayer : MonoBehaviour
    {
        public VideoPlayer videoPlayer;

        public event Action<string> OnVideoPlayerUrlSet;

        public void PreLoadVideo(string url)
        {
            videoPlayer.url = url;
            videoPlayer.Prepare();
            OnVideoPlayerUrlSet?.Invoke(url);
        }

        public void Pause() => videoPlayer.Pause();
    }
}
