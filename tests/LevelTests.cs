using Rollshot.Example;
using UnityEngine.UI;
using Xunit;

namespace Rollshot.Tests
{
    public class LevelTests : GameTest
    {
        [Fact]
        public void ShootingTheLastEnemyWinsTheLevel()
        {
            Host.Click("Levels");
            Host.Click("1");
            Host.Wait(4f);
            Host.Tap();
            Host.Wait(2.5f);
            Assert.True(Get<Text>("LevelNumber").gameObject.activeInHierarchy);
            Assert.True(Host.Find("WinPanel", true) != null);
            Assert.Equal("fullStar", Get<RawImage>("RightStar").texture.name);
        }
    }
}
