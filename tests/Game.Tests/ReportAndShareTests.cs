/*
 * Checks what the game reports outward: analytics events for a level's start and end, a screenshot
 * file passed to the native share sheet, and the wishlist button opening a Steam store page. The
 * constructor empties the recorded events, shares and opened pages. It also points the temporary
 * cache into the test's save folder.
 */
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using VeldeFen.GolfClubWasteland;
using Xunit;

namespace Game.Tests
{
    public class ReportAndShareTests : GameTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every one and earlier
        /// tests' records cannot satisfy the Single and Any checks.
        /// </summary>
        public ReportAndShareTests()
        {
            Analytics.SentEvents.Clear();
            NativeShare.Shared.Clear();
            SteamFriends.PagesOpened.Clear();
            Application.temporaryCachePath = SaveFolder;
        }

        [Fact]
        public void ALevelsStartAndEndAreReportedByItsTitle()
        {
            StartToMainMenu();
            PlayLevelFromMenu();

            var levelStart = Assert.Single(Analytics.SentEvents, e => e.name == "level_start");
            Assert.Equal("Hole 1", levelStart.parameters["level_name"]);

            AchievementTests.HoleOut();
            // The end event's name has the level title appended, e.g. "level_endHole 1", and it
            // reports one stroke.
            Assert.True(Engine.RunUntil(() => Analytics.SentEvents.Any(e => e.name == "level_endHole 1"), 10f));
            Assert.Equal(1, Analytics.SentEvents.Single(e => e.name == "level_endHole 1").parameters["number_of_strikes"]);
        }

        [Fact]
        public void AScreenshotOfTheLevelIsHandedToTheShareSheet()
        {
            StartToMainMenu();
            PlayLevelFromMenu();

            ClickQuickMenu(2);

            Assert.True(Engine.RunUntil(() => NativeShare.Shared.Count > 0, 5f));
            var file = Assert.Single(NativeShare.Shared);
            // The file must begin with the PNG signature, and the camera button must be usable
            // again afterwards.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(file).Take(4));
            Assert.Contains(Analytics.SentEvents, e => e.name == "social_share" + GameManager.instance.GetCurrentLevel().Title);
            Assert.True(Field<Button>(InGameGui.instance, "cameraButton").interactable);
        }

        [Fact]
        public void TheWishlistButtonOpensTheStorePageInTheSteamOverlay()
        {
            StartToMainMenu();

            Field<SocialUtil>(Field<IngameButtons>(InGameGui.instance, "menuButtons"), "wishlistButton").OpenSteamPage();

            Assert.StartsWith("https://store.steampowered.com/app/", Assert.Single(SteamFriends.PagesOpened));
        }
    }
}
