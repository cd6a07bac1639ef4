// Stand-in for the GameSparks SDK's messages (GSMessage, ScriptMessage, TeamChatMessage,
// UploadCompleteMessage): server-pushed data read through typed properties, handed to static
// listeners. Nothing arrives from a server here; tests deliver one with GS.DeliverMessage.
// The game's generated ScriptMessage_XXX classes derive from ScriptMessage: they declare
// `public new static Action<ScriptMessage_XXX> Listener;`, a constructor taking GSData and
// `public override void NotifyListeners()` calling their Listener.
using System;
using System.Reflection;
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
    public abstract class GSMessage : GSTypedResponse
    {
        protected GSMessage(GSData _data) : base(_data)
        {
        }

        public string MessageId
        {
            get { return this.response.GetString("messageId"); }
        }

        /// <summary>Hands this message to the static listener of its class.</summary>
        public abstract void NotifyListeners();

        /// <summary>Builds the message class named by the data's "@class" (a script message: "ScriptMessage_" + its "extCode"
        /// when the game has such a class); null when no message class matches.</summary>
        internal static GSMessage Create(GSData _data)
        {
            string className = (_data.GetString("@class") ?? string.Empty).TrimStart('.');
            string extCode = _data.GetString("extCode");
            Type type = null;
            if (!string.IsNullOrEmpty(extCode))
            {
                type = FindType(className + "_" + extCode);
            }
            if (type == null)
            {
                type = FindType(className);
            }
            if (type == null)
            {
                return null;
            }
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(GSData) }, null);
            return ctor != null ? (GSMessage)ctor.Invoke(new object[] { _data }) : null;
        }

        private static Type FindType(string _name)
        {
            if (string.IsNullOrEmpty(_name))
            {
                return null;
            }
            string fullName = "GameSparks.Api.Messages." + _name;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(fullName, false);
                if (type != null && typeof(GSMessage).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    return type;
                }
            }
            return null;
        }
    }

    public class ScriptMessage : GSMessage
    {
        public static Action<ScriptMessage> Listener;

        public ScriptMessage(GSData _data) : base(_data)
        {
        }

        public GSData Data
        {
            get { return this.response.GetGSData("data"); }
        }

        public override void NotifyListeners()
        {
            if (Listener != null)
            {
                Listener(this);
            }
        }
    }

    public class TeamChatMessage : GSMessage
    {
        public static Action<TeamChatMessage> Listener;

        public TeamChatMessage(GSData _data) : base(_data)
        {
        }

        public string ChatMessageId
        {
            get { return this.response.GetString("chatMessageId"); }
        }

        public string FromId
        {
            get { return this.response.GetString("fromId"); }
        }

        public string Message
        {
            get { return this.response.GetString("message"); }
        }

        public string TeamType
        {
            get { return this.response.GetString("teamType"); }
        }

        public string Who
        {
            get { return this.response.GetString("who"); }
        }

        public override void NotifyListeners()
        {
            if (Listener != null)
            {
                Listener(this);
            }
        }
    }

    public class UploadCompleteMessage : GSMessage
    {
        public static Action<UploadCompleteMessage> Listener;

        public UploadCompleteMessage(GSData _data) : base(_data)
        {
        }

        public string UploadId
        {
            get { return this.response.GetString("uploadId"); }
        }

        public override void NotifyListeners()
        {
            if (Listener != null)
            {
                Listener(this);
            }
        }
    }
}
