using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;

namespace AdvancedTennis
{
    /// <summary>
    /// Keeps one SoundEffect and one reusable SoundEffectInstance per effect slot. Valid slots are
    /// 0..69 for effects and 0..9 for music; other ids throw IndexOutOfRangeException. All music
    /// goes through the single shared MediaPlayer.
    /// </summary>
    class MSound
    {
        MainPRG main_prg; // game object, used to load content
        const int MAX_SOUNDS_FX = 70; // maximum number of audio FX files
        const int MAX_MUSICS = 10; // maximum number of music files

        SoundEffect[] buffer = new SoundEffect[MAX_SOUNDS_FX];
        SoundEffectInstance[] player = new SoundEffectInstance[MAX_SOUNDS_FX];

        Song[] musics = new Song[MAX_MUSICS];

        public MSound(MainPRG _main_prg)
        {
            main_prg = _main_prg;
        }

        /// <summary>
        /// Loading into an occupied slot replaces its references without disposing the old ones,
        /// and the content manager returns the same asset for a repeated filename.
        /// </summary>
        public void LoadSoundFX(int id, string filename)
        {
            buffer[id] = main_prg.Content.Load<SoundEffect>(filename);
            player[id] = buffer[id].CreateInstance();
        }

        public void LoadMusic(int id, string filename)
        {
            musics[id] = main_prg.Content.Load<Song>(filename);
        }

        /// <summary>
        /// Safe to call on an empty or freed slot: a null or disposed instance is skipped.
        /// </summary>
        public void StopSoundFX(int id)
        {
            SoundEffectInstance ss = player[id];
			if(ss!=null && !ss.IsDisposed)
				if (ss.State != SoundState.Stopped)
				{
					ss.Stop();
				}
        }

        public void StopMusic()
        {
            MediaPlayer.Stop();
        }

        public void PauseMusic()
        {
            MediaPlayer.Pause();
        }

        public void ResumeMusic()
        {
            MediaPlayer.Resume();
        }

        /// <summary>
        /// The instance is stopped and disposed; the SoundEffect is let go but not disposed, as the
        /// content manager owns it and hands it back on the next load. Afterwards the slot is
        /// null, and it must be loaded again before PlaySoundFX, SetVolumeFX or isSoundPlaying
        /// are used on it.
        /// </summary>
        public void FreeSoundFX(int id)
        {
            StopSoundFX(id);
            if (player[id] != null)
            {
                player[id].Dispose();
                player[id] = null;
            }
            buffer[id] = null;
        }

        public void FreeMusic(int id)
        {
            // Stops whatever MediaPlayer is playing, even if it is a different slot. The Song is
            // not disposed: the content manager owns it and hands it back on the next load.
            MediaPlayer.Stop();
            musics[id] = null;
        }

        /// <summary>
        /// Requires a loaded slot; a null instance throws NullReferenceException.
        /// </summary>
        public void PlaySoundFX(int id, bool isLooping)
        {
            // Stopping first makes Play restart the effect from its beginning. XNA fixes IsLooped
            // once an instance has played, so a new flag takes a fresh instance at the same volume.
            StopSoundFX(id); // just to make sure it is stopped
            if (player[id].IsLooped != isLooping)
            {
                float volume = player[id].Volume;
                player[id].Dispose();
                player[id] = buffer[id].CreateInstance();
                player[id].Volume = volume;
                player[id].IsLooped = isLooping;
            }
            player[id].Play();
        }

        public void PlayMusic(int id, bool isLooping)
        {
            // Replaces any song already playing, since there is one MediaPlayer. The repeat flag
            // is applied after playback starts.
            MediaPlayer.Play(musics[id]);
            MediaPlayer.IsRepeating = isLooping;
        }

        public bool isSoundPlaying(int id)
        {
            return (player[id].State == SoundState.Playing);
        }

        public void SetVolumeFX(int id, float volume)
        {
            // XNA accepts a volume from 0.0 to 1.0 and throws for values outside that range.
            player[id].Volume = volume;
        }

        public void SetVolumeMusic(float volume)
        {
            MediaPlayer.Volume = volume;
        }
    }
}
