using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Boot
{
    /// <summary>BOOT-10: the loading bar of the boot and the error toasts.</summary>
    public class BootUiTests : BootTestBase
    {
        [Fact]
        public void LoadingBarFollowsTheInitProgress()
        {
            List<float> seen = new List<float>();
            this.Boot(0);
            Slider bar = Object.FindObjectOfType<GameInitializationLoadingBar>().GetComponent<Slider>();

            this.StepUntil(() =>
            {
                seen.Add(bar.value);
                return this.State == this.Game.loadingState;
            });

            Assert.True(seen.Last() > 0f);
            for (int i = 1; i < seen.Count; i++)
            {
                Assert.True(seen[i] >= seen[i - 1]);
            }
        }

        [Fact]
        public void ErrorToastShowsItsTextOverTheHudThenHides()
        {
            LocalSaveGame<GameData>.Save(typeof(GameData).ToString(), PlayedSave(), ConversionMode.CompressedAndEncrypted);
            this.BootToPlay();

            ErrorMessageManager.Instance.ShowError("Not enough gold", false);
            EngineLoop.Step(10);

            ErrorMessage toast = Object.FindObjectOfType<ErrorMessage>();
            Assert.NotNull(toast);
            Assert.Equal("Not enough gold", toast.GetComponent<Text>().text);
            Assert.True(toast.transform.parent.CompareTag("HudCamera"));
            Assert.True(this.StepUntil(() => !toast.gameObject.activeSelf, 400));
        }
    
        [Fact]
        public void UpdateNewsOpensOnceForItsIdAndLinksToMoreInfo()
        {
            LocalSaveGame<GameData>.Save(typeof(GameData).ToString(), PlayedSave(), ConversionMode.CompressedAndEncrypted);
            this.BootToPlay();
            UpdateNewsWindow news = CityHud.Instance.updateNewsWindow;
            news.moreInfoUrl = "https://example.com/news";
            // The city asks about notifications first; the player says no.
            Assert.True(this.StepUntil(() => CityHud.Instance.yesNoWindow.IsOpened, 300), "not asked about notifications");
            CityHud.Instance.yesNoWindow.noButton.Button.onClick.Invoke();

            Assert.True(this.StepUntil(() => news.IsOpened, 300), "update news not shown");
            Assert.Equal(news.id, GameFSM.userSaveGame.currentUpdateNewsWindowId);
            news.moreInfo.Button.onClick.Invoke();
            Assert.Contains("https://example.com/news", Application.openedUrls);

            news.Close(false);
            UpdateNewsWindow.OpenAutomaticallyIfNeeded();
            Assert.False(news.IsOpened);
        }
    }
}
