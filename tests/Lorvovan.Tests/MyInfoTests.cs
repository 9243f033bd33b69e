using System;
using LanneBex.Manager;
using UnityEngine;
using Xunit;

namespace Lorvovan.Tests
{
    /// <summary>
    /// The profile screen (MyInfo), logged in: the login's values on its labels, formatted by its
    /// text table, with the exp goal of the level from the level table.
    /// </summary>
    [Collection("Engine")]
    public class MyInfoTests : IDisposable
    {
        readonly LoginTests login = new LoginTests();

        public void Dispose()
        {
            login.Dispose();
        }

        // Logged in as Pilot (level 3, 120 exp, 7 wins, 95 min of flight), then the profile as
        // StatusBar opens it from its bundle.
        [Fact]
        public void LoggedInTheProfileShowsNicknameLevelAndExpFromTheTables()
        {
            ShopTests.LogInToMainMenu(login, "pilot@example.com", "wings123");
            TestScene.Child(new GameObject("UI Root"), "Camera").AddComponent<UICamera>();
            MyInfo info = TestScene.Prefab<MyInfo>("MyInfo");
            info.gameObject.AddComponent<StringManager>();

            Assert.True(TestScene.RunUntil(() => info.infoNickLabel.text == "Pilot"));
            Assert.Equal("3", info.infoLevelLabel.text);
            Assert.Equal("120 / 300", info.infoExpLabel.text);
            Assert.Equal("7 W / 0 L / 0 D", info.infoRecordLabel.text);
            Assert.Equal("1 h 35 min", info.infoFlightTimeLabel.text);
        }
    }
}
