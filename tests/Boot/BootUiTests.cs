/*
 * Drives the boot and City UI through button handlers and engine frames. Most tests boot a played
 * save into the City and then open a window, set its fields and press its buttons with Click. They
 * check the callbacks, the saved values and the visible text. One test samples the loading bar
 * each frame during the boot, and another checks that an error toast appears under the HUD camera
 * and hides itself.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Boot
{
    /// <summary>BOOT-10: the loading bar of the boot, the error toasts, the update news, the sync window, the input and
    /// write-text windows and the terms button.</summary>
    public class BootUiTests : BootTestBase
    {
        /// <summary>Boots a played save into the City.</summary>
        private void BootCity()
        {
            LocalSaveGame<GameData>.Save(typeof(GameData).ToString(), PlayedSave(), ConversionMode.CompressedAndEncrypted);
            this.BootToPlay();
            this.StepUntil(() => CityManager.Instance != null && CityManager.Instance.IsInitialized);
        }

        /// <summary>
        /// Invokes the button's onClick handlers directly, then runs one frame so changes made in
        /// later updates are visible before asserting.
        /// </summary>
        private static void Click(RebornButton _button)
        {
            _button.Button.onClick.Invoke();
            EngineLoop.Step();
        }
        [Fact]
        public void LoadingBarFollowsTheInitProgress()
        {
            List<float> seen = new List<float>();
            this.Boot(0);
            Slider bar = Object.FindObjectOfType<GameInitializationLoadingBar>().GetComponent<Slider>();

            // The bar value is sampled once per frame until the boot reaches loadingState.
            this.StepUntil(() =>
            {
                seen.Add(bar.value);
                return this.State == this.Game.loadingState;
            });

            Assert.True(seen.Last() > 0f);
            // The samples must never go down: 0, 0.2, 0.2, 0.5 passes, but 0.5 followed by 0.3
            // fails.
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
            // Up to 400 frames are allowed for the toast to deactivate itself.
            Assert.True(this.StepUntil(() => !toast.gameObject.activeSelf, 400));
        }
    
        [Fact]
        public void UpdateNewsOpensOnceForItsIdAndLinksToMoreInfo()
        {
            LocalSaveGame<GameData>.Save(typeof(GameData).ToString(), PlayedSave(), ConversionMode.CompressedAndEncrypted);
            this.BootToPlay();
            UpdateNewsWindow news = CityHud.Instance.updateNewsWindow;
            // The link address is set to a known value before the window opens, so the opened URL
            // can be checked exactly.
            news.moreInfoUrl = "https://example.com/news";
            // The city asks about notifications first; the player says no.
            Assert.True(this.StepUntil(() => CityHud.Instance.yesNoWindow.IsOpened, 300), "not asked about notifications");
            // The notification question comes before the news, so it must be answered before the
            // news window can open.
            CityHud.Instance.yesNoWindow.noButton.Button.onClick.Invoke();

            Assert.True(this.StepUntil(() => news.IsOpened, 300), "update news not shown");
            // Storing the window's id in the save is what marks this news as already shown.
            Assert.Equal(news.id, GameFSM.userSaveGame.currentUpdateNewsWindowId);
            news.moreInfo.Button.onClick.Invoke();
            Assert.Contains("https://example.com/news", Application.openedUrls);

            news.Close(false);
            // With the id already stored, asking again must not reopen the window.
            UpdateNewsWindow.OpenAutomaticallyIfNeeded();
            Assert.False(news.IsOpened);
        }

        [Fact]
        public void SyncWindowShowsWhileTheCityResyncsAfterAResumeThenCloses()
        {
            this.BootCity();
            SyncWindow sync = this.Game.prefabs.syncWindow;
            Assert.False(sync.gameObject.activeSelf);

            EngineLoop.ApplicationPause(true);
            EngineLoop.Step();
            EngineLoop.ApplicationPause(false);

            // Within 100 frames of the resume the game must be back in onlineInitState with the
            // sync window showing.
            Assert.True(this.StepUntil(() => this.State == this.Game.onlineInitState, 100));
            Assert.True(sync.gameObject.activeSelf);
            Assert.Equal("Synchronizing", sync.title.text);
            Assert.True(this.StepUntil(() => this.Game.InitCount == 2));
            // The window must close again once the second initialisation is done.
            Assert.False(sync.gameObject.activeSelf);
        }

        [Fact]
        public void InputMessageWindowAnswersOncePerOpenCancelOrSend()
        {
            this.BootCity();
            InputMessageWindow window = CityHud.Instance.orbsRequestWindow;
            List<string> answers = new List<string>();

            // Each Open registers a fresh callback. A cancel must report false with the draft, and
            // a send true with the new text. The reopen must clear the draft, and exactly two
            // entries show each open answered once.
            window.Open((_sent, _text) => answers.Add(_sent + ":" + _text));
            window.message.text = "draft";
            Click(window.cancelButton);
            window.Open((_sent, _text) => answers.Add(_sent + ":" + _text));
            Assert.Equal(string.Empty, window.message.text);
            window.message.text = "Need red orbs";
            Click(window.sendButton);

            Assert.Equal(new[] { "False:draft", "True:Need red orbs" }, answers);
            Assert.False(window.IsOpened);
        }

        [Fact]
        public void PasswordPromptHidesTheTypingAndHandsOverTheText()
        {
            this.BootCity();
            WriteTextWindow window = CityHud.Instance.writeNameWindow;
            string entered = null;

            window.OpenForPassword();
            // The handler is attached after OpenForPassword and still receives the text, because
            // the event only fires when OK is pressed.
            window.OnWriteNameEnd += _text => entered = _text;
            Assert.Equal(InputField.InputType.Password, window.inputText.inputType);
            Assert.Equal("Enter the password", window.title.text);
            window.inputText.text = "secret";
            Click(window.okButton);

            Assert.Equal("secret", entered);
            Assert.False(window.IsOpen);
        }

        [Fact]
        public void WrittenTextIsShownAsTheValidatorReturnsIt()
        {
            this.BootCity();
            Text label = CityHud.Instance.userName3d;

            WriteTextWindow window = CityHud.Instance.OpenWriteTextWindow("Rome", "CITY_NAME", 20, _text => _text.Trim(), label);
            window.inputText.text = "  Capua  ";
            // Ending the edit runs the validator, so the label shows the trimmed "Capua" and not
            // the typed text.
            window.inputText.DeactivateInputField();

            Assert.Equal("Capua", label.text);
        }

        [Fact]
        public void TermsButtonOpensTheTermsFaqSection()
        {
            this.BootCity();
            // Resetting lastShown means the assertion below only sees what this click shows.
            Helpshift.HelpshiftSdk.getInstance().lastShown = null;

            Click(GameObject.Find("TermsAndConditionsButton").GetComponent<RebornButton>());

            Assert.Equal("faq:55", Helpshift.HelpshiftSdk.getInstance().lastShown);
        }
    }
}
