/*
 * Tests the admin messages scene and the raw messaging tool against OnlineTestBase's recording
 * server handler. Each test boots online, loads a scene, finds its menu, and sets fields and taps
 * buttons directly or through the host's typed commands. It then steps frames so the requests go
 * out and reads them back through Sent by event key or request class. The message itself travels
 * as serialized text inside each request, so the checks deserialize it before comparing fields.
 */
using System;
using GameSparks.Core;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>ONLINE-6: the admin menu and the raw support tool: their send builds the broadcast or the direct-message request; an expired message is not sent.</summary>
    public class OnlineAdminMessageTests : OnlineTestBase
    {
        /// <summary>
        /// Loads the raw tool's scene and steps two frames before searching for the menu. It fills
        /// a title and an empty JSON body so every send from it has content; each test then picks a
        /// target and sends.
        /// </summary>
        private OnlineMessagingMenu OpenTool()
        {
            SceneManager.LoadScene("OnlineMessaging");
            EngineLoop.Step(2);
            OnlineMessagingMenu menu = UnityEngine.Object.FindObjectOfType<OnlineMessagingMenu>();
            menu.titleKey.text = "NEWS_TITLE";
            menu.jsonBody.text = "{}";
            return menu;
        }

        /// <summary>
        /// Invokes onClick directly and steps no frame, so callers step EngineLoop themselves
        /// before reading the sent requests.
        /// </summary>
        private static void Tap(RebornButton _button)
        {
            _button.Button.onClick.Invoke();
        }

        /// <summary>
        /// Requests carry the message as serialized text under "messageText"; this turns it back
        /// into an OnlineMessage for field checks.
        /// </summary>
        private static OnlineMessage Message(GSRequestData _request)
        {
            return FENLAREXSerializator<OnlineMessage>.Deserialize(_request.GetString("messageText"), null);
        }

        [Fact]
        public void AdminMenu_SignsInAsAdmin_AndSendsThePickedMessageAsBroadcastOrToTypedPlayers()
        {
            this.BootOnline();
            SceneManager.LoadScene("OnlineMessagesAdmin");
            EngineLoop.Step(2);
            OnlineMessagesAdminMenu menu = UnityEngine.Object.FindObjectOfType<OnlineMessagesAdminMenu>();

            Tap(menu.messagesBtn);
            Tap(menu.loginPreview);
            EngineLoop.Step(3);
            // Index 1 is the second recorded authentication request; the admin preview login marks
            // its scriptData with ghAdmin "true".
            Assert.Equal("true", this.Sent(".AuthenticationRequest")[1].GetGSData("scriptData").GetString("ghAdmin"));
            Assert.True(menu.messagesScreen.activeSelf);

            // The asserts below show what each value sends: 1 gives a broadcast of NEWS_TITLE and
            // NEWS_MSG, 2 a direct WELCOME_TITLE message to the typed ids.
            menu.allMessages.value = 1;
            Assert.True(menu.sendMessage.gameObject.activeSelf);
            Tap(menu.sendMessage);
            menu.allMessages.value = 2;
            menu.playerIds.text = "P5";
            Tap(menu.sendMessage);
            EngineLoop.Step(2);

            OnlineMessage broadcast = Message(Assert.Single(this.Sent("BROADCAST_MESSAGE")));
            Assert.Equal("NEWS_TITLE", broadcast.titleKey);
            Assert.Equal("NEWS_MSG", broadcast.descriptionKey);
            GSRequestData direct = Assert.Single(this.Sent("DELIVER_DIRECT_MESSAGE"));
            Assert.Equal("P5", direct.GetString("playerIDs"));
            Assert.Equal("WELCOME_TITLE", Message(direct).titleKey);
        }

        /// <summary>The new-message window filled by the host's typed commands: the gift picked and typed goes out with the message.</summary>
        [Fact]
        public void AdminMenu_SendsANewGiftMessageFilledByTypedCommands()
        {
            this.BootOnline();
            SceneManager.LoadScene("OnlineMessagesAdmin");
            EngineLoop.Step(2);

            // The whole script counts as accepted only if Commands returns an empty collection.
            Assert.Empty(Commands("click messagesBtn", "click loginPreview", "frames 3", "click newMessage", "field titleKey GIFT_TITLE",
                "pick type GIFT", "pick target BROADCAST", "toggle pushNotification on", "field hardCoins 25", "field itemsR2 2", "field gold 500",
                "field blueOrbSmall 3",
                "click createMessageButton", "field messageName Gift", "click acceptButton", "pick allMessages #4", "click sendMessage", "frames 2"));

            OnlineMessage gift = Message(Assert.Single(this.Sent("BROADCAST_MESSAGE")));
            Assert.Equal(OnlineMessageType.TYPE_GIFT, gift.messageType);
            Assert.True(gift.hasToPushNotifications);
            // The gift's body is JSON whose chestReward object holds the typed amounts: 25 hard
            // coins, a single R2 equipable entry, and resources named by their Resources paths.
            ChestReward.ChestRewardInfo reward = JObject.Parse(gift.body)["chestReward"].ToObject<ChestReward.ChestRewardInfo>();
            Assert.Equal(25, reward.hardCoinsContent);
            Assert.Equal(Rarity.R2, Assert.Single(reward.guaranteeEquipable).rarity);
            Assert.Equal(500, Assert.Single(reward.guaranteeResources, r => r.reward == "Gold Reward").quantity);
            ChestReward.ResourceAndQuantity orbs = Assert.Single(reward.guaranteeResources, r => r.reward == "Orbs/Blue Small Orb Reward");
            Assert.Equal(3, orbs.quantity);
            // Loading the orb entry by its path proves the stored name points at a real OrbReward
            // asset.
            Assert.IsType<OrbReward>(Resources.Load<RewardSO>(orbs.reward));
        }

        [Fact]
        public void RawSender_BuildsTheBroadcastOrTheDirectMessageRequest()
        {
            this.BootOnline();
            OnlineMessagingMenu menu = this.OpenTool();

            menu.messageTargetDropdown.value = (int)OnlineMessageTarget.TARGET_BROADCAST;
            menu.sendMessageButton.onClick.Invoke();
            menu.messageTargetDropdown.value = (int)OnlineMessageTarget.TARGET_INDIVIDUAL;
            menu.playerIds.text = "P1,P2";
            menu.sendMessageButton.onClick.Invoke();
            EngineLoop.Step(2);

            GSRequestData broadcast = Assert.Single(this.Sent("BROADCAST_MESSAGE"));
            // Nothing in this test sets a delay, and the broadcast goes out with delaySeconds 0.
            Assert.Equal(0L, broadcast.GetLong("delaySeconds"));
            Assert.Equal("NEWS_TITLE", Message(broadcast).titleKey);
            Assert.Equal(OnlineMessageTarget.TARGET_BROADCAST, Message(broadcast).messageTarget);
            GSRequestData direct = Assert.Single(this.Sent("DELIVER_DIRECT_MESSAGE"));
            Assert.Equal("P1,P2", direct.GetString("playerIDs"));
            Assert.Equal("P1,P2", Message(direct).targetPlayerIds);
            // The expiry field was left untouched, and the expiry sent is still more than six days
            // ahead.
            Assert.True(Message(direct).dateOfExpiry > DateTime.UtcNow.AddDays(6));
        }

        [Fact]
        public void RawSender_DoesNotSendAnExpiredMessage()
        {
            this.BootOnline();
            OnlineMessagingMenu menu = this.OpenTool();

            menu.messageTargetDropdown.value = (int)OnlineMessageTarget.TARGET_BROADCAST;
            // A date in the past: the tool refuses the send, so no BROADCAST_MESSAGE request is
            // recorded.
            menu.dateOfExpiry.text = "1/1/2020 10:0:0";
            menu.sendMessageButton.onClick.Invoke();
            EngineLoop.Step(2);

            Assert.Empty(this.Sent("BROADCAST_MESSAGE"));
        }
    }
}
