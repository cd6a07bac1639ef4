/*
 * Checks inbox messages pushed live as GameSparks script messages, messages read from the server,
 * and a ban pushed live. Serialized builds a gift OnlineMessage in the game's serialized form.
 * ScriptMessage wraps it under data.extra with an extCode and messageId, and GS.DeliverMessage
 * hands the result to the client as a pushed message. The static OnNewAutomaticallyShowedMessage
 * hook collects messages shown automatically; it is cleared after use so it does not outlive the
 * test.
 */
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>ONLINE-5: inbox messages arriving live and read from the server, and a live ban.</summary>
    public class OnlineInboxTests : OnlineTestBase
    {
        /// <summary>
        /// Only the title key, the gift type and the show flag are set, and the tests look for
        /// exactly these on the received message.
        /// </summary>
        private static string Serialized(string _titleKey, bool _showAutomatically)
        {
            OnlineMessage message = new OnlineMessage();
            message.titleKey = _titleKey;
            message.messageType = OnlineMessageType.TYPE_GIFT;
            message.hasToShowAutomatically = _showAutomatically;
            return FENLAREXSerializator<OnlineMessage>.Serialize(message, null);
        }

        private static GSData ScriptMessage(string _extCode, string _messageId, Dictionary<string, object> _data)
        {
            GSData message = Json("{'@class': '.ScriptMessage', 'extCode': '" + _extCode + "', 'messageId': '" + _messageId + "'}");
            // data is set on BaseData as a dictionary instead of in the JSON text, so the
            // serialized message needs no escaping.
            message.BaseData["data"] = _data;
            return message;
        }

        [Fact]
        public void LiveMessage_ReachesTheInboxWithTheServerMessageId()
        {
            this.BootOnline();
            List<OnlineMessage> announced = new List<OnlineMessage>();
            OnlineMessagesController.OnNewAutomaticallyShowedMessage = announced.Add;

            GS.DeliverMessage(ScriptMessage("ONLINE_MESSAGE_PUSH", "gs-1", new Dictionary<string, object> { { "extra", Serialized("GIFT_TITLE", true) } }));
            // An extra that is not a serialized message must be dropped, which is why the inbox
            // ends with a single entry.
            GS.DeliverMessage(ScriptMessage("ONLINE_MESSAGE_NO_PUSH", "gs-2", new Dictionary<string, object> { { "extra", "not a message" } }));
            OnlineMessagesController.OnNewAutomaticallyShowedMessage = null;

            OnlineMessage received = Assert.Single(OnlineMessagesController.Instance.Messages);
            // The id comes from the script message's messageId, not from the serialized message.
            Assert.Equal("gs-1", received.id);
            Assert.Equal("GIFT_TITLE", received.titleKey);
            Assert.Equal(OnlineMessageType.TYPE_GIFT, received.messageType);
            Assert.Same(received, Assert.Single(announced));
        }

        [Fact]
        public void StoredMessages_AreReadWithTheirStateAndTheFirstUnseenShowsItself()
        {
            // a1 is already seen and consumed, while b2 is unseen. Only b2 counts as unseen, and
            // only NEW is announced.
            this.answers["GET_USER_MESSAGES"] = _r => Json("{'scriptData': {'result': ["
                + "{'_id': {'$oid': 'a1'}, 'type': 'OnlineMessage', 'seen': true, 'consumed': true, 'form': {'extra': " + Quoted(Serialized("OLD", true)) + "}}, "
                + "{'_id': {'$oid': 'b2'}, 'type': 'OnlineMessage', 'seen': false, 'form': {'extra': " + Quoted(Serialized("NEW", true)) + "}}]}}");
            this.BootOnline();
            List<OnlineMessage> announced = new List<OnlineMessage>();
            OnlineMessagesController.OnNewAutomaticallyShowedMessage = announced.Add;

            OnlineMessagesController.Instance.ForceCheckForNewOnlineMessages();
            EngineLoop.Step(2);
            OnlineMessagesController.OnNewAutomaticallyShowedMessage = null;

            List<OnlineMessage> inbox = OnlineMessagesController.Instance.Messages;
            Assert.Equal(new[] { "a1", "b2" }, inbox.ConvertAll(m => m.id));
            // consumed on the server is expected as actionPerformed on the client.
            Assert.True(inbox[0].seen && inbox[0].actionPerformed);
            Assert.Equal(1, OnlineMessagesController.Instance.UnseenCount);
            Assert.Equal("NEW", Assert.Single(announced).titleKey);
        }

        [Fact]
        public void LiveBan_IsStoredAndOpensTheBanWindow()
        {
            this.BootOnline();
            // Milliseconds since the epoch by the server clock, so the ban starts now.
            long now = (long)(TimeManager.Instance.GetServerTime() - new System.DateTime(1970, 1, 1)).TotalMilliseconds;

            GS.DeliverMessage(ScriptMessage("BANNED_MESSAGE", "gs-3", new Dictionary<string, object>
            {
                { "banMinutes", 60 }, { "banTypeKey", "BAN_TYPE_TEMPORAL" }, { "banReasonKey", "BAN_REASON_HACK" }, { "dateStart", now },
            }));

            BanInfo ban = GameFSM.userSaveGame.banInfo;
            Assert.True(ban.banned);
            Assert.Equal(BanReason.BAN_REASON_HACK, ban.banReason);
            // A 60-minute ban started now is checked with one minute of slack above 60.
            Assert.InRange(ban.remainingTime.TotalMinutes, 60, 61);
            Assert.True(GameFSM.Instance.prefabs.banWindow.IsOpened);
        }

        private static string Quoted(string _text)
        {
            // SerializeObject makes the text a double-quoted JSON string literal. The quotes are
            // then swapped for single quotes to match the answer texts.
            return Newtonsoft.Json.JsonConvert.SerializeObject(_text).Replace('"', '\'');
        }
    }
}
