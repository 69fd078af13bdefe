// Stand-in for the audio output device: it plays no sound. It keeps the play clock (from the
// song's length) and the playing state, as the player reads them.
using System;
using System.Diagnostics;

namespace OMP
{
    public class OmpAudioPlayer
    {
        private readonly Stopwatch clock = new Stopwatch();

        public string FileName { get; private set; }
        public double Duration { get; private set; }

        public void Open(string fileName, double duration)
        {
            Stop();
            FileName = fileName;
            Duration = duration;
        }

        public void Play()
        {
            clock.Restart();
        }

        public void Stop()
        {
            clock.Reset();
        }

        /// <summary>
        /// Seconds played; the clock stops at the song's end.
        /// </summary>
        public double Position
        {
            get { return Math.Min(clock.Elapsed.TotalSeconds, Duration); }
        }

        public bool IsPlaying
        {
            get { return clock.IsRunning && clock.Elapsed.TotalSeconds < Duration; }
        }
    }
}
