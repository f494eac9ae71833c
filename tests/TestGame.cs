using System;
using System.IO;
using AdvancedTennis;
using Microsoft.Xna.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AdvancedTennis.Tests
{
    /// <summary>
    /// The game as Program.Main joins it, with its own Content folder and a fresh home for its
    /// saves; the clock is moved on by hand and each frame's printed texts are caught.
    /// </summary>
    class TestGame : MainPRG
    {
        public static string NewHome()
        {
            string home = Path.Combine(Path.GetTempPath(), "tennis-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            return home;
        }

        public TestGame(bool new_home = true)
        {
            if (new_home)
                NewHome();
            Initialize();
            LoadContent();
        }

        public static TestGame ComputerServing()
        {
            TestGame game = new TestGame();
            game.StartMatch();
            game.server = game.cpu;
            game.StartPoint();
            return game;
        }

        public static string Printed(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter caught = new StringWriter();
            Console.SetOut(caught);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return caught.ToString();
        }

        public string Frame()
        {
            return Printed(() =>
            {
                GameTime time = new GameTime(TimeSpan.Zero, TimeSpan.Zero);
                BeginDraw();
                Draw(time);
                EndDraw();
            });
        }

        public void Advance(int ms)
        {
            for (int t = 0; t < ms; t += 10)
            {
                Cx.CurrentTimeOffset -= 10;
                Step();
            }
        }

        /// <summary>
        /// Plays on, serving for the human but never answering, until the computer has sent a
        /// ball that the human can reach.
        /// </summary>
        public void AwaitReturnableBall()
        {
            for (int t = 0; t < 600000; t += 10)
            {
                if (!ball_in_play && !point_over && server == human)
                    HumanSwing(5);
                if (ball_in_play && hitter == cpu && human.GetAnswerShotType() != Player.SHOT_MISS
                    && human.answer_timing - Cx.CurrentTime() > 500)
                    return;
                Advance(10);
            }
            throw new Exception("no returnable ball");
        }

        public void PressAt(long offset_from_answer, int sector)
        {
            Cx.CurrentTimeOffset -= human.answer_timing + offset_from_answer - Cx.CurrentTime();
            HumanSwing(sector);
        }
    }
}
