using System;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>ONLINE-6: the support tool's send builds the broadcast or the direct-message request; an expired message is not sent.</summary>
    public class OnlineAdminMessageTests : OnlineTestBase
    {
        private OnlineMessagingMenu OpenTool()
        {
            SceneManager.LoadScene("OnlineMessaging");
            EngineLoop.Step(2);
            OnlineMessagingMenu menu = UnityEngine.Object.FindObjectOfType<OnlineMessagingMenu>();
            menu.titleKey.text = "NEWS_TITLE";
            menu.jsonBody.text = "{}";
            return menu;
        }

        private static OnlineMessage Message(GSRequestData _request)
        {
            return FENLAREXSerializator<OnlineMessage>.Deserialize(_request.GetString("messageText"), null);
        }

        [Fact]
        public void Send_BuildsTheBroadcastOrTheDirectMessageRequest()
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
            Assert.Equal(0L, broadcast.GetLong("delaySeconds"));
            Assert.Equal("NEWS_TITLE", Message(broadcast).titleKey);
            Assert.Equal(OnlineMessageTarget.TARGET_BROADCAST, Message(broadcast).messageTarget);
            GSRequestData direct = Assert.Single(this.Sent("DELIVER_DIRECT_MESSAGE"));
            Assert.Equal("P1,P2", direct.GetString("playerIDs"));
            Assert.Equal("P1,P2", Message(direct).targetPlayerIds);
            Assert.True(Message(direct).dateOfExpiry > DateTime.UtcNow.AddDays(6));
        }

        [Fact]
        public void ExpiredMessage_IsNotSent()
        {
            this.BootOnline();
            OnlineMessagingMenu menu = this.OpenTool();

            menu.messageTargetDropdown.value = (int)OnlineMessageTarget.TARGET_BROADCAST;
            menu.dateOfExpiry.text = "1/1/2020 10:0:0";
            menu.sendMessageButton.onClick.Invoke();
            EngineLoop.Step(2);

            Assert.Empty(this.Sent("BROADCAST_MESSAGE"));
        }
    }
}
