// Stand-in for Unity's Video module (VideoPlayer, VideoClip): holds what is set; Play/Stop/Pause record the state and
// the playback time follows the player loop; a clip ends after its length (loopPointReached is raised). No picture.
using System;

namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
    public enum VideoSource { VideoClip, Url }
    public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }

    public class VideoClip : Object
    {
        public double length { get; set; }
        public uint width { get; set; }
        public uint height { get; set; }
        public double frameRate { get; set; } = 30.0;
        public string originalPath { get; set; }
    }

    public class VideoPlayer : Behaviour, IFrameUpdated
    {
        public VideoPlayer() { FrameUpdates.Ensure(); }

        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;
        public event EventHandler started;

        public VideoClip clip { get; set; }
        public string url { get; set; }
        public VideoSource source { get; set; }
        public VideoRenderMode renderMode { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Camera targetCamera { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public bool waitForFirstFrame { get; set; } = true;
        public bool skipOnDrop { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public bool isPrepared { get; private set; }
        public double time { get; set; }
        public double length { get { return this.clip != null ? this.clip.length : 0.0; } }
        [NonSerialized] private int lastUpdatedFrame = -1;

        /// <summary>
        /// Preparation finishes within this call and raises prepareCompleted at once in this stub;
        /// in Unity, Prepare is asynchronous and the event comes later.
        /// </summary>
        public void Prepare() { this.isPrepared = true; if (this.prepareCompleted != null) this.prepareCompleted(this); }
        public void Play()
        {
            if (!this.isPrepared) this.Prepare();
            this.isPlaying = true;
            this.isPaused = false;
            if (this.started != null) this.started(this);
        }
        public void Pause() { if (this.isPlaying) { this.isPlaying = false; this.isPaused = true; } }
        public void Stop() { this.isPlaying = false; this.isPaused = false; this.isPrepared = false; this.time = 0.0; }
        /// <summary>
        /// These three do nothing in this stub, whereas Unity applies the mute, volume or target
        /// AudioSource to the given audio track.
        /// </summary>
        public void SetDirectAudioMute(ushort _trackIndex, bool _mute) { }
        public void SetDirectAudioVolume(ushort _trackIndex, float _volume) { }
        public void SetTargetAudioSource(ushort _trackIndex, AudioSource _source) { }

        void IFrameUpdated.FrameUpdate()
        {
            if (!this.isPlaying || Time.frameCount == this.lastUpdatedFrame) return;
            this.lastUpdatedFrame = Time.frameCount;
            this.time += Time.deltaTime * this.playbackSpeed;
            if (this.length > 0.0 && this.time >= this.length)
            {
                this.time = this.isLooping ? this.time % this.length : this.length;
                if (!this.isLooping) this.isPlaying = false;
                if (this.loopPointReached != null) this.loopPointReached(this);
            }
        }
    }
}
