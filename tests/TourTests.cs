/*
 * Checks how the venue shapes a match and how tour progress is saved and read back. Tests that
 * touch the save file first point HOME at a new folder with NewHome and keep it in the static
 * TestHome, which Win uses to build the save path. They then build games with new_home set to
 * false so that every game shares that folder. Win gives the human two games and four points to
 * win the match, and each later TestGame reads the save back when it is built.
 */
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace AdvancedTennis.Tests
{
    public class TourTests
    {
        [Fact]
        public void The_venue_sets_the_court_texture_the_light_and_the_opponent()
        {
            TestGame game = new TestGame();
            game.venue = 4;
            Assert.Contains("Next venue: Mephis, USA | Surface: Concrete | Indoor | Difficulty: Medium", game.Frame());
            game.StartMatch();
            game.Frame();
            Assert.Same(game.cpu.opponent, game.human);
            // Venue 4 uses stat row 2: power is that row's first stat times 800 plus 6000, so a
            // stat of 3 gives 8400.
            Assert.Equal(MainPRG.player_stats[2, 0] * 800 + 6000, game.cpu.Power());
            Assert.Same(game.Cx.texture[2], game.Cx.effect.Parameters["xTexture"].Value);
            // The content manager returns the same loaded model on later loads, so this effect is
            // also the one checked after the switch to venue 17.
            Effect player = game.Content.Load<Model>("model/player").Meshes[0].MeshParts[0].Effect;
            Assert.Equal(false, player.Parameters["xEnableLighting"].Value);

            game.venue = 17;
            game.StartMatch();
            game.Frame();
            Assert.Equal(MainPRG.player_stats[3, 0] * 800 + 6000, game.cpu.Power());
            Assert.Same(game.Cx.texture[3], game.Cx.effect.Parameters["xTexture"].Value);
            Assert.Equal(true, player.Parameters["xEnableLighting"].Value);
        }

        static string Win(TestGame game)
        {
            game.StartMatch();
            game.human.games = 2;
            for (int i = 0; i < 4; i++)
                game.PointTo(game.human, MainPRG.TXT_POINT_TO, game.Cx.CurrentTime());
            // The path is right only when TestHome holds the home the game was built in.
            return Path.Combine(TestHome, "SavedGames", "AdvancedTennis", "tour.sav");
        }

        static string TestHome;

        [Fact]
        public void A_won_match_moves_the_tour_on_and_a_restart_reads_it_back()
        {
            TestHome = TestGame.NewHome();
            TestGame game = new TestGame(false);
            string save = Win(game);
            Assert.Contains("Venue: Auckland, New Zealand", game.Frame());
            game.Advance(5000);
            Assert.Equal(1, game.venue);
            byte[] saved = File.ReadAllBytes(save);
            Assert.Equal(16, saved.Length);
            Assert.False(saved.SequenceEqual(Encoding.ASCII.GetBytes("TOUR01..........")));
            TestGame restarted = new TestGame(false);
            Assert.Equal(1, restarted.venue);
            Assert.Contains("Next venue: Sydney, Australia", restarted.Frame());

            restarted.StartMatch();
            restarted.cpu.games = 2;
            for (int i = 0; i < 4; i++)
                restarted.PointTo(restarted.cpu, MainPRG.TXT_POINT_TO, restarted.Cx.CurrentTime());
            // A lost match leaves the saved venue at 1.
            Assert.Equal(1, new TestGame(false).venue);
        }

        [Fact]
        public void A_damaged_save_starts_the_tour_at_the_first_venue()
        {
            TestHome = TestGame.NewHome();
            string save = Win(new TestGame(false));
            byte[] saved = File.ReadAllBytes(save);
            // Flipping one bit in the fourth byte, or cutting the file down to 5 zero bytes, must
            // both send a new game back to venue 0.
            saved[3] ^= 0x40;
            File.WriteAllBytes(save, saved);
            Assert.Equal(0, new TestGame(false).venue);

            File.WriteAllBytes(save, new byte[5]);
            Assert.Equal(0, new TestGame(false).venue);
        }
    }
}
