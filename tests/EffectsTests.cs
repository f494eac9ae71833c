/*
 * Checks pause, sound and particle effects on a fresh TestGame, moving its clock with Advance and
 * reading the clock, the ball, MediaPlayer state, drawn frame text and particle counts. The pause
 * test takes readings when play stops and compares them after a 2 second wait and a resume. The
 * sound tests catch console output with Printed, where each played sound shows as a "[sound]" line
 * with its asset path.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace AdvancedTennis.Tests
{
    public class EffectsTests
    {
        [Fact]
        public void A_pause_stops_the_clock_the_ball_and_the_music_and_a_resume_goes_on_from_there()
        {
            TestGame game = new TestGame();
            game.StartMatch();
            game.HumanSwing(5);
            game.Advance(300);
            long stopped = game.Cx.CurrentTime();
            // BallY takes the milliseconds since the shot and, as MatchTests passes it, whether
            // that time is at or before the first bounce; this records the ball's y when play
            // stops.
            int ball_y = game.BallY((int)(stopped - game.shot_start_time), true);

            game.TogglePause();
            game.Advance(2000);
            Assert.Equal(stopped, game.Cx.CurrentTime());
            Assert.Same(game.human, game.hitter);
            Assert.Equal(MediaState.Paused, MediaPlayer.State);
            Assert.Contains("PAUSE - press P to play on", game.Frame());

            game.TogglePause();
            // The clock must pick up within 50 ms of where it stopped, so the 2000 ms advanced
            // while paused are not counted.
            Assert.InRange(game.Cx.CurrentTime() - stopped, 0, 50);
            Assert.InRange(game.BallY((int)(game.Cx.CurrentTime() - game.shot_start_time), true) - ball_y, 0, 500);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
        }

        [Fact]
        public void A_freed_sound_and_song_load_and_play_again_and_a_played_sound_can_go_on_to_loop()
        {
            TestGame game = new TestGame();
            game.Snd.PlaySoundFX(MainPRG.SND_HIT, false);
            // Asking for looping on a sound that is already playing must leave it playing.
            game.Snd.PlaySoundFX(MainPRG.SND_HIT, true);
            Assert.True(game.Snd.isSoundPlaying(MainPRG.SND_HIT));

            game.Snd.FreeSoundFX(MainPRG.SND_HIT);
            game.Snd.FreeMusic(MainPRG.MUSIC_TITLE);
            game.Snd.LoadSoundFX(MainPRG.SND_HIT, "sound/hit");
            game.Snd.LoadMusic(MainPRG.MUSIC_TITLE, "music/title");
            game.Snd.PlaySoundFX(MainPRG.SND_HIT, false);
            game.Snd.PlayMusic(MainPRG.MUSIC_TITLE, true);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
        }

        [Fact]
        public void A_hit_plays_its_sound_and_bursts_particles_that_are_gone_after_their_duration()
        {
            TestGame game = new TestGame();
            game.StartMatch();
            string printed = TestGame.Printed(() => game.HumanSwing(5));
            Assert.Contains("[sound] sound/hit", printed);
            Assert.True(game.ball_hit.ParticleCount > 0);

            printed = TestGame.Printed(() => game.Advance(1500));
            Assert.Contains("[sound] sound/bounce", printed);
            Assert.True(game.smoke.ParticleCount > 0);

            // One update with 0.31 s elapsed must empty the hit burst.
            game.ball_hit.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.31)));
            Assert.Equal(0, game.ball_hit.ParticleCount);
        }
    }
}
