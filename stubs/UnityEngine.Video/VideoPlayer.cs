// Stand-in for UnityEngine.Video (Unity video): a player that prepares, plays and loops by the frame clock; no decoding.
using System;
using System.IO;

namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip = 0,
        Url = 1
    }

    public enum VideoRenderMode
    {
        CameraFarPlane = 0,
        CameraNearPlane = 1,
        RenderTexture = 2,
        MaterialOverride = 3,
        APIOnly = 4
    }

    public enum VideoAspectRatio
    {
        NoScaling = 0,
        FitVertically = 1,
        FitHorizontally = 2,
        FitInside = 3,
        FitOutside = 4,
        Stretch = 5
    }

    public enum VideoAudioOutputMode
    {
        None = 0,
        AudioSource = 1,
        Direct = 2,
        APIOnly = 3
    }

    public sealed class VideoClip : Object
    {
        /// <summary>
        /// Unity's VideoClip has no public constructor and comes only from imported assets; here
        /// any length, size and frame rate can be set.
        /// </summary>
        public VideoClip(string name = "", double length = 0, uint width = 0, uint height = 0, double frameRate = 30)
        {
            this.name = name;
            this.length = length;
            this.width = width;
            this.height = height;
            this.frameRate = frameRate;
        }

        public double length { get; }
        public uint width { get; }
        public uint height { get; }
        public double frameRate { get; }
        public ulong frameCount => (ulong)(length * frameRate);
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        // What a URL's stream is taken to be, as nothing is decoded.
        private const uint k_UrlWidth = 1280;
        private const uint k_UrlHeight = 720;
        private const double k_UrlLength = 10;
        private const double k_UrlFrameRate = 30;

        [SerializeField] private VideoSource m_Source = VideoSource.VideoClip;
        [SerializeField] private VideoClip m_Clip;
        [SerializeField] private string m_Url = string.Empty;
        /// <summary>
        /// playOnAwake and waitForFirstFrame are only stored: unlike Unity, nothing starts playback
        /// on awake, so Play must be called, and time never waits for a first frame.
        /// </summary>
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private bool m_WaitForFirstFrame = true;
        [SerializeField] private bool m_Looping;
        [SerializeField] private float m_PlaybackSpeed = 1f;
        /// <summary>
        /// renderMode and aspectRatio are only stored; Unity draws to the camera plane,
        /// RenderTexture or material they name, and this stub draws nothing.
        /// </summary>
        [SerializeField] private VideoRenderMode m_RenderMode = VideoRenderMode.MaterialOverride;
        [SerializeField] private VideoAspectRatio m_AspectRatio = VideoAspectRatio.FitHorizontally;
        [SerializeField] private VideoAudioOutputMode m_AudioOutputMode = VideoAudioOutputMode.Direct;

        private bool m_Preparing;
        private bool m_Hooked;
        private bool[] m_AudioTrackEnabled = new bool[1] { true };
        private AudioSource[] m_TargetAudioSources = new AudioSource[1];
        private double m_Time;
        private double m_Length;
        private double m_FrameRate;

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;

        public VideoSource source { get => m_Source; set => m_Source = value; }
        public VideoClip clip { get => m_Clip; set => m_Clip = value; }
        public string url { get => m_Url; set => m_Url = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public bool waitForFirstFrame { get => m_WaitForFirstFrame; set => m_WaitForFirstFrame = value; }
        public bool isLooping { get => m_Looping; set => m_Looping = value; }
        public float playbackSpeed { get => m_PlaybackSpeed; set => m_PlaybackSpeed = value; }
        public VideoRenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
        public VideoAspectRatio aspectRatio { get => m_AspectRatio; set => m_AspectRatio = value; }
        public VideoAudioOutputMode audioOutputMode { get => m_AudioOutputMode; set => m_AudioOutputMode = value; }

        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public Texture texture { get; private set; }
        public uint width { get; private set; }
        public uint height { get; private set; }
        public double length => m_Length;
        public float frameRate => (float)m_FrameRate;
        public ulong frameCount => (ulong)(m_Length * m_FrameRate);

        public double time
        {
            get => m_Time;
            set => m_Time = Math.Max(0, m_Length > 0 ? Math.Min(value, m_Length) : value);
        }

        public long frame
        {
            get => isPrepared ? (long)Math.Floor(m_Time * m_FrameRate) : -1;
            set => time = m_FrameRate > 0 ? value / m_FrameRate : 0;
        }

        /// <summary>
        /// Track flags and target AudioSources are only stored; unlike Unity, which plays enabled
        /// tracks directly or through the AudioSource set for them, this stub plays no audio.
        /// </summary>
        public void EnableAudioTrack(ushort trackIndex, bool enabled)
        {
            Grow(trackIndex);
            m_AudioTrackEnabled[trackIndex] = enabled;
        }

        public bool IsAudioTrackEnabled(ushort trackIndex)
        {
            return trackIndex < m_AudioTrackEnabled.Length && m_AudioTrackEnabled[trackIndex];
        }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
            Grow(trackIndex);
            m_TargetAudioSources[trackIndex] = source;
        }

        public AudioSource GetTargetAudioSource(ushort trackIndex)
        {
            return trackIndex < m_TargetAudioSources.Length ? m_TargetAudioSources[trackIndex] : null;
        }

        // Preparation completes on the next frame (or fails there with errorReceived).
        public void Prepare()
        {
            if (isPrepared || m_Preparing)
            {
                return;
            }
            m_Preparing = true;
            Hook();
        }

        public void Play()
        {
            if (isPlaying)
            {
                return;
            }
            isPlaying = true;
            isPaused = false;
            if (isPrepared)
            {
                started?.Invoke(this);
            }
            else
            {
                Prepare();
            }
            Hook();
        }

        public void Pause()
        {
            isPlaying = false;
            isPaused = true;
            if (!isPrepared)
            {
                Prepare();
            }
        }

        public void Stop()
        {
            isPlaying = false;
            isPaused = false;
            isPrepared = false;
            m_Preparing = false;
            m_Time = 0;
            texture = null;
        }

        private void Grow(ushort trackIndex)
        {
            if (trackIndex >= m_AudioTrackEnabled.Length)
            {
                Array.Resize(ref m_AudioTrackEnabled, trackIndex + 1);
                Array.Resize(ref m_TargetAudioSources, trackIndex + 1);
            }
        }

        private void Hook()
        {
            if (!m_Hooked)
            {
                m_Hooked = true;
                Host.PreUpdate += Tick;
            }
        }

        private void Unhook()
        {
            if (m_Hooked)
            {
                m_Hooked = false;
                Host.PreUpdate -= Tick;
            }
        }

        private void Tick()
        {
            if (this == null)
            {
                Unhook();
                return;
            }
            if (m_Preparing)
            {
                m_Preparing = false;
                FinishPrepare();
            }
            else if (isPlaying && isActiveAndEnabled)
            {
                Advance(Time.deltaTime * m_PlaybackSpeed);
            }
            if (!m_Preparing && !isPlaying)
            {
                Unhook();
            }
        }

        private void FinishPrepare()
        {
            var error = SourceError();
            if (error != null)
            {
                isPlaying = false;
                errorReceived?.Invoke(this, error);
                return;
            }
            if (m_Source == VideoSource.VideoClip)
            {
                width = m_Clip.width;
                height = m_Clip.height;
                m_Length = m_Clip.length;
                m_FrameRate = m_Clip.frameRate;
            }
            else
            {
                width = k_UrlWidth;
                height = k_UrlHeight;
                m_Length = k_UrlLength;
                m_FrameRate = k_UrlFrameRate;
            }
            // Unity fills texture with decoded frames; this stub makes a new Texture2D of the
            // source size and never draws into it.
            texture = new Texture2D((int)width, (int)height);
            isPrepared = true;
            prepareCompleted?.Invoke(this);
            if (isPlaying)
            {
                started?.Invoke(this);
            }
        }

        // A missing clip, an empty URL or a local file that is not there fails; remote URLs are not fetched.
        private string SourceError()
        {
            if (m_Source == VideoSource.VideoClip)
            {
                return m_Clip == null ? "VideoPlayer has no clip to play." : null;
            }
            if (string.IsNullOrEmpty(m_Url))
            {
                return "VideoPlayer has no URL to play.";
            }
            string path = m_Url;
            if (Uri.TryCreate(m_Url, UriKind.Absolute, out var uri) && !uri.IsFile)
            {
                return null;
            }
            if (uri != null && uri.IsFile)
            {
                path = uri.LocalPath;
            }
            return File.Exists(path) ? null : "Cannot read file: " + m_Url;
        }

        private void Advance(double delta)
        {
            m_Time += delta;
            if (m_Length <= 0 || m_Time < m_Length)
            {
                return;
            }
            if (m_Looping)
            {
                m_Time %= m_Length;
            }
            else
            {
                m_Time = m_Length;
                isPlaying = false;
            }
            loopPointReached?.Invoke(this);
        }
    }
}
