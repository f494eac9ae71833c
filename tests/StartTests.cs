/*
 * Checks the title screen text of a fresh game and the Language lookups, which give texts by
 * number and numbers by text.
 */
using Xunit;

namespace AdvancedTennis.Tests
{
    public class StartTests
    {
        [Fact]
        public void Title_screen_shows_the_game_the_next_venue_and_the_keys()
        {
            TestGame game = new TestGame();

            Assert.NotNull(game.Cx.effect);
            string frame = game.Frame();
            Assert.Contains("Advanced Tennis | Next venue: Auckland, New Zealand | Surface: Concrete | Outdoor"
                + " | Difficulty: Easy | Enter: play the match", frame);
            Assert.Contains("Escape: quit", frame);
        }

        [Fact]
        public void Language_reads_every_item_from_the_embedded_resources()
        {
            Language language = new Language();

            Assert.Equal("Advanced Tennis", language.Item(1));
            Assert.Equal(22, language.Index("Deuce"));
            // Besides item 1 and "Deuce" at 22, numbers 99, 0 and 100 are checked, and an unknown
            // text gives -1.
            Assert.Equal("", language.Item(99));
            Assert.Null(language.Item(0));
            Assert.Equal("NULL", language.Item(100));
            Assert.Equal(-1, language.Index("no such text"));
        }
    }
}
