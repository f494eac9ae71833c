// Stand-in for XNA Framework 3.1 (see README): sounds play silently for the length of their WAV,
// and starting one prints a line naming it.
using System;
using System.Diagnostics;
using System.IO;

namespace Microsoft.Xna.Framework.Audio
{
    public enum SoundState { Playing, Paused, Stopped }

    public class SoundEffect : IDisposable
    {
        public string Name { get; private set; }
        public TimeSpan Duration { get; private set; }

        internal SoundEffect(string name, string path)
        {
            Name = name;
            Duration = WavLength(path);
        }

        // A WAV's length: its data chunk's size over the byte rate (bytes 28..31 of the header).
        internal static TimeSpan WavLength(string path)
        {
            byte[] wav = File.ReadAllBytes(path);
            int byteRate = BitConverter.ToInt32(wav, 28);
            int pos = 12;
            while (pos + 8 <= wav.Length)
            {
                int size = BitConverter.ToInt32(wav, pos + 4);
                if (wav[pos] == 'd' && wav[pos + 1] == 'a' && wav[pos + 2] == 't' && wav[pos + 3] == 'a')
                    return TimeSpan.FromSeconds((double)size / byteRate);
                pos += 8 + size;
            }
            return TimeSpan.Zero;
        }

        bool disposed;

        public SoundEffectInstance CreateInstance()
        {
            if (disposed)
                throw new ObjectDisposedException(Name);
            return new SoundEffectInstance(this);
        }

        public void Dispose()
        {
            disposed = true;
        }
    }

    public class SoundEffectInstance : IDisposable
    {
        readonly SoundEffect effect;
        readonly Stopwatch played = new Stopwatch();

        bool looped;

        // As in XNA, the loop flag is fixed once the instance has been played.
        public bool IsLooped
        {
            get { return looped; }
            set
            {
                if (played_once)
                    throw new InvalidOperationException("IsLooped cannot change after Play.");
                looped = value;
            }
        }

        bool played_once;
        public bool IsDisposed { get; private set; }
        public float Volume { get; set; }

        internal SoundEffectInstance(SoundEffect effect)
        {
            this.effect = effect;
            Volume = 1;
        }

        public SoundState State
        {
            get
            {
                if (played.IsRunning && !IsLooped && played.Elapsed >= effect.Duration)
                    played.Reset();
                return played.IsRunning ? SoundState.Playing : SoundState.Stopped;
            }
        }

        public void Play()
        {
            Console.WriteLine("[sound] " + effect.Name);
            played_once = true;
            played.Restart();
        }

        public void Stop()
        {
            played.Reset();
        }

        public void Dispose()
        {
            Stop();
            IsDisposed = true;
        }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public class Song : IDisposable
    {
        public string Name { get; private set; }

        internal bool disposed;

        internal Song(string name)
        {
            Name = name;
        }

        public void Dispose()
        {
            disposed = true;
        }
    }

    public enum MediaState { Stopped, Playing, Paused }

    public static class MediaPlayer
    {
        internal static Song Song { get; private set; }
        public static MediaState State { get; private set; }
        public static bool IsRepeating { get; set; }
        public static float Volume { get; set; } = 1;

        /// <summary>
        /// Unlike XNA, where a song that reaches its end stops unless IsRepeating is set, a song
        /// here never ends: State stays Playing until Stop is called, and IsRepeating is only
        /// stored.
        /// </summary>
        public static void Play(Song song)
        {
            if (song.disposed)
                throw new ObjectDisposedException(song.Name);
            Console.WriteLine("[music] " + song.Name);
            Song = song;
            State = MediaState.Playing;
        }

        public static void Stop()
        {
            State = MediaState.Stopped;
        }

        public static void Pause()
        {
            if (State == MediaState.Playing)
                State = MediaState.Paused;
        }

        public static void Resume()
        {
            if (State == MediaState.Paused)
                State = MediaState.Playing;
        }
    }
}
