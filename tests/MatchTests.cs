/*
 * Plays points against the computer through TestGame, moving rallies on in 10 ms Advance steps
 * inside bounded loops that stop once the hitter changes or the point ends. PressAt sets the clock
 * to a chosen offset from the human's answer_timing before swinging, so the timing grades are
 * tested exactly. Scores and games are also set by hand and moved on with PointTo to reach deuce,
 * advantage and the end of a match quickly.
 */
using System;
using Xunit;

namespace AdvancedTennis.Tests
{
    public class MatchTests
    {
        [Fact]
        public void The_computer_runs_to_the_serve_and_hits_it_back_over_the_net()
        {
            TestGame game = new TestGame();
            game.StartMatch();
            game.HumanSwing(5);
            Assert.Same(game.human, game.hitter);
            int wait_x = game.cpu.x, wait_y = game.cpu.y;

            // Up to 5000 ms, stopping as soon as the computer has hit or the point is over.
            for (int t = 0; t < 5000 && game.hitter == game.human && !game.point_over; t += 10)
                game.Advance(10);

            Assert.Same(game.cpu, game.hitter);
            Assert.NotEqual((wait_x, wait_y), (game.cpu.x, game.cpu.y));
            Assert.False(game.is_ball_going_out);
            // Taken 3000 ms after the return with the before-bounce flag set; a y below zero
            // checks that the ball went over the net.
            Assert.True(game.BallY(3000, true) < 0);
            Assert.Contains("Computer: ", game.Frame());
        }

        [Fact]
        public void The_computer_answers_a_hitter_on_its_guard_spot_and_runs_to_the_ball_it_weighed()
        {
            TestGame game = new TestGame();
            game.StartMatch();
            game.human.x = 0;
            game.HumanSwing(5);
            Assert.NotEqual(0u, game.cpu.answer_shot);

            game = TestGame.ComputerServing();
            game.AwaitReturnableBall();
            game.PressAt(200, 1);
            // dt is the computer's planned hit time counted from the shot. The ball's y at that
            // moment, before or after the first bounce by comparing dt with bounce1_time, must
            // equal the spot the computer runs to.
            long dt = game.cpu.answer_timing - game.shot_start_time;
            Assert.Equal(game.BallY((int)dt, dt <= game.bounce1_time), game.cpu.end_y);
        }

        [Fact]
        public void An_out_ball_scores_for_the_receiver_and_a_second_bounce_for_the_hitter()
        {
            TestGame game = TestGame.ComputerServing();
            // Nobody answers the computer's serve, so the ball bounces twice and the point goes to
            // the computer.
            for (int t = 0; t < 6000 && !game.point_over; t += 10)
                game.Advance(10);
            Assert.Equal(1, game.cpu.score);
            Assert.Contains("Point to Computer", game.Frame());

            game.AwaitReturnableBall();
            // A press 290 ms before the answer time still hits, but it sends the ball out, so the
            // receiver scores.
            game.PressAt(-SWING_EDGE, 2);
            Assert.Same(game.human, game.hitter);
            Assert.True(game.is_ball_going_out);
            for (int t = 0; t < 3000 && !game.point_over; t += 10)
                game.Advance(10);
            Assert.Equal(2, game.cpu.score);
            Assert.Contains("Out! Point to Computer", game.Frame());
        }

        const int SWING_EDGE = 290;

        [Fact]
        public void Scoring_goes_through_deuce_and_advantage_to_games_and_the_match()
        {
            TestGame game = new TestGame();
            game.StartMatch();
            long now = game.Cx.CurrentTime();
            game.human.score = 3;
            game.cpu.score = 3;
            Assert.Contains("| Deuce |", game.Frame());

            game.PointTo(game.human, MainPRG.TXT_POINT_TO, now);
            Assert.Contains("| Advantage You |", game.Frame());
            game.PointTo(game.cpu, MainPRG.TXT_POINT_TO, now);
            Assert.Contains("| Deuce |", game.Frame());
            game.PointTo(game.cpu, MainPRG.TXT_POINT_TO, now);
            game.PointTo(game.cpu, MainPRG.TXT_POINT_TO, now);
            Assert.Equal(1, game.cpu.games);
            Assert.Equal((0, 0), (game.human.score, game.cpu.score));
            Assert.Same(game.cpu, game.server);
            Assert.Contains("You: Love | Computer: Love | Games 0 - 1 | Game to Computer", game.Frame());

            // With two games set, four straight points give the computer a third game, which ends
            // the match here.
            game.cpu.games = 2;
            for (int i = 0; i < 4; i++)
                game.PointTo(game.cpu, MainPRG.TXT_POINT_TO, now);
            Assert.True(game.match_over);
            Assert.Contains("Match to Computer!", game.Frame());
            // A lost match leaves the venue at 0, and 5000 ms later the frame offers the same
            // venue again.
            Assert.Equal(0, game.venue);
            game.Advance(5000);
            Assert.Contains("Next venue: Auckland", game.Frame());
        }

        [Fact]
        public void A_press_gives_perfect_good_or_boo_by_its_timing_and_far_too_early_loses_the_swing()
        {
            TestGame game = TestGame.ComputerServing();
            game.AwaitReturnableBall();
            // A press 400 ms early is counted as too early, and the next press at the exact time
            // then does not hit, so the computer stays the hitter.
            game.PressAt(-400, 5);
            Assert.Equal(1, game.human.input_too_early);
            game.PressAt(0, 5);
            Assert.Same(game.cpu, game.hitter);
            Assert.Contains("Too early!", game.Frame());

            // Offsets from answer_timing: 0 ms gives PERFECT, 100 ms early gives GOOD and 200 ms
            // late gives BOO.
            foreach ((int offset, string word) in new[] { (0, "PERFECT"), (-100, "GOOD"), (200, "BOO") })
            {
                game.AwaitReturnableBall();
                game.PressAt(offset, 5);
                Assert.Same(game.human, game.hitter);
                Assert.Contains("You: " + word, game.Frame());
            }
        }

        [Fact]
        public void Four_perfect_shots_in_a_row_give_the_super_status()
        {
            TestGame game = TestGame.ComputerServing();
            for (int i = 0; i < 4; i++)
            {
                game.AwaitReturnableBall();
                game.PressAt(0, 5);
            }

            Assert.True(game.human.isSuperStatus());
            Assert.Contains("Perfect streak: 4 | SUPER!", game.Frame());
        }
    }
}
