/*
 * Tests the ball's flight and the shot timings on a TestGame set up with the computer serving. The
 * two helpers give each fact its starting point: a game advanced by 1600 with the computer as
 * hitter, and the step at which the ball first comes down to a height of 1.
 */
using Xunit;

namespace AdvancedTennis.Tests
{
    public class BallTests
    {
        static TestGame ComputerServed()
        {
            TestGame game = TestGame.ComputerServing();
            game.Advance(1600);
            Assert.Same(game.cpu, game.hitter);
            return game;
        }

        /// <summary>
        /// Counts forward from step 1 until BallZ is no longer above 1 and returns that step. For
        /// example, if the heights at steps 1 to 4 are above 1 and the height at step 5 is not, dt
        /// stops at 4 and 5 is returned. The ball must come down to 1 at some step, or the loop
        /// does not end.
        /// </summary>
        static int FirstBounce(TestGame game)
        {
            int dt = 0;
            while (game.BallZ(dt + 1) > 1)
                dt++;
            return dt + 1;
        }

        [Fact]
        public void A_perfect_shot_comes_down_on_its_sector_and_runs_on_along_its_line()
        {
            TestGame game = ComputerServed();
            int sector = (int)game.cpu.GetAnswerShotSector();
            int bounce = FirstBounce(game);

            Assert.InRange(game.BallX(bounce, true), game.SectorToX(sector) - 20, game.SectorToX(sector) + 20);
            Assert.InRange(game.BallY(bounce, true), -game.SectorToY(sector) - 20, -game.SectorToY(sector) + 20);
            Assert.True(game.BallY(bounce + 300, false) < game.BallY(bounce, true));
            Assert.Equal(0, game.SectorToX(5));
            Assert.True(game.SectorToY(2) > game.SectorToY(5) && game.SectorToY(5) > game.SectorToY(8));
        }

        [Fact]
        public void Timing_slots_hold_times_when_the_ball_is_between_the_heights_before_and_after_the_bounce()
        {
            TestGame game = ComputerServed();
            int bounce = FirstBounce(game);
            int[] timings = new int[20];
            game.ComputeShotTimings(100, 400, ref timings);

            for (int slot = 0; slot < timings.Length; slot++)
            {
                Assert.InRange(game.BallZ(timings[slot]), 100, 400);
                // Slots in the first half must come before the bounce and the rest after it. Order
                // is checked only within each half, because the slot that opens the second half is
                // skipped.
                if (slot < Player.MAX_DEFENSE_POSITIONS / 2)
                    Assert.True(timings[slot] < bounce);
                else
                    Assert.True(timings[slot] > bounce);
                if (slot > 0 && slot != Player.MAX_DEFENSE_POSITIONS / 2)
                    Assert.True(timings[slot] >= timings[slot - 1]);
            }

            game.ComputeShotTimings(5000, 6000, ref timings);
            Assert.True(game.BallY(timings[7], false) < -7000);
        }

        [Fact]
        public void Blend_and_the_computers_shot_quality_follow_their_inputs()
        {
            TestGame game = new TestGame();

            // Both expected values fit a linear step from the first value toward the second, with
            // the third read as a percent: 100 + (0 − 100) × 25 / 100 = 75, and at 100 the result
            // is the second value, −4000.
            Assert.Equal(75, game.blend(100, 0, 25));
            Assert.Equal(-4000, game.blend(200, -4000, 100));
            Assert.Equal(Player.COMBO_PERFECT, game.ShotQuality_CPU(100, 400));
            Assert.Equal(Player.COMBO_GOOD, game.ShotQuality_CPU(50, 400));
            Assert.Equal(Player.COMBO_BOO, game.ShotQuality_CPU(100, 0));
        }
    }
}
