using System.Collections.Generic;
using Xunit;

namespace FruitGarden.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartFillsTheLoadingBarThenShowsTheMenu()
        {
            var g = new Game();
            var early = g.Run("show LoginPage/LoadingBar", "wait 2", "show LoginPage");
            Assert.Contains("value=0", early);
            foreach (var b in new[] { "Button-Play", "Button-More", "Button-Sound", "Button-Music", "Button-Rank" })
                Assert.Contains(b, early.Substring(early.IndexOf("Buttons")));
            Assert.Empty(g.Errors);
        }

        [Fact]
        public void ALevelFileOverridesTheShippedOne()
        {
            var g = new Game(levels: new Dictionary<int, string> { { 1, System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources/Levels/2.json")).Replace("\"level\": 2", "\"level\": 7") } });
            var o = g.Run("wait 2", "click Button-Play", "wait 2", "show GiftPage/Frame/tittle");
            Assert.Contains("LevelText \"7\"", o);
        }
    }
}
