// Stand-in for XNA's Video, VideoPlayer and video reader (MonoGame DesktopGL has no video): timing only, blank frames.
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Video
    {
        internal Texture2D frame;

        internal Video(int width, int height, TimeSpan duration, Texture2D frame)
        {
            Width = width;
            Height = height;
            Duration = duration;
            this.frame = frame;
        }

        public int Width { get; }
        public int Height { get; }
        public TimeSpan Duration { get; }
    }

    // Payload: Int32 width, Int32 height, Int32 duration in milliseconds.
    public class VideoReader : ContentTypeReader<Video>
    {
        protected override Video Read(ContentReader input, Video existingInstance)
        {
            int width = input.ReadInt32();
            int height = input.ReadInt32();
            TimeSpan duration = TimeSpan.FromMilliseconds(input.ReadInt32());
            IGraphicsDeviceService service = (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            Texture2D frame = new Texture2D(service.GraphicsDevice, width, height);
            // A video frame is opaque: the blank frame is black.
            Color[] black = new Color[width * height];
            Array.Fill(black, Color.Black);
            frame.SetData(black);
            return new Video(width, height, duration, frame);
        }
    }

    // Plays nothing: the position follows real time, and a video that is not looped stops after its Duration.
    public sealed class VideoPlayer : IDisposable
    {
        Video video;
        Stopwatch clock = new Stopwatch();
        MediaState state = MediaState.Stopped;

        public bool IsLooped { get; set; }
        public bool IsMuted { get; set; }
        public float Volume { get; set; } = 1f;

        public MediaState State
        {
            get
            {
                if (state != MediaState.Stopped && !IsLooped && clock.Elapsed >= video.Duration)
                    Stop();
                return state;
            }
        }

        public TimeSpan PlayPosition
        {
            get
            {
                if (State == MediaState.Stopped)
                    return TimeSpan.Zero;
                if (IsLooped && video.Duration > TimeSpan.Zero)
                    return TimeSpan.FromTicks(clock.Elapsed.Ticks % video.Duration.Ticks);
                return clock.Elapsed;
            }
        }

        public void Play(Video video)
        {
            this.video = video;
            clock.Restart();
            state = MediaState.Playing;
        }

        public void Pause()
        {
            if (State == MediaState.Playing)
            {
                clock.Stop();
                state = MediaState.Paused;
            }
        }

        public void Resume()
        {
            if (State == MediaState.Paused)
            {
                clock.Start();
                state = MediaState.Playing;
            }
        }

        public void Stop()
        {
            clock.Reset();
            state = MediaState.Stopped;
        }

        // Blank frame of the video's size; the last video's frame once stopped.
        public Texture2D GetTexture()
        {
            return video.frame;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
