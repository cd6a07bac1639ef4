using System;
using GameSparks.Core;

namespace GameSparks.Api.Messages{
	/// <summary>
	/// Script message sent by the server with the extension code BANNED_MESSAGE.
	/// </summary>
	public class ScriptMessage_BANNED_MESSAGE : ScriptMessage
	{
		public new static Action<ScriptMessage_BANNED_MESSAGE> Listener;

		public ScriptMessage_BANNED_MESSAGE(GSData data) : base(data)
		{
		}

		override public void NotifyListeners()
		{
			if (Listener != null)
			{
				Listener(this);
			}
		}
	}

	/// <summary>
	/// Script message sent by the server with the extension code CHAT_DELETED.
	/// </summary>
	public class ScriptMessage_CHAT_DELETED : ScriptMessage
	{
		public new static Action<ScriptMessage_CHAT_DELETED> Listener;

		public ScriptMessage_CHAT_DELETED(GSData data) : base(data)
		{
		}

		override public void NotifyListeners()
		{
			if (Listener != null)
			{
				Listener(this);
			}
		}
	}

	/// <summary>
	/// Script message sent by the server with the extension code CLAN_WAR_EVENT.
	/// </summary>
	public class ScriptMessage_CLAN_WAR_EVENT : ScriptMessage
	{
		public new static Action<ScriptMessage_CLAN_WAR_EVENT> Listener;

		public ScriptMessage_CLAN_WAR_EVENT(GSData data) : base(data)
		{
		}

		override public void NotifyListeners()
		{
			if (Listener != null)
			{
				Listener(this);
			}
		}
	}

	/// <summary>
	/// Script message sent by the server with the extension code MATCH_FINISHED.
	/// </summary>
	public class ScriptMessage_MATCH_FINISHED : ScriptMessage
	{
		public new static Action<ScriptMessage_MATCH_FINISHED> Listener;

		public ScriptMessage_MATCH_FINISHED(GSData data) : base(data)
		{
		}

		override public void NotifyListeners()
		{
			if (Listener != null)
			{
				Listener(this);
			}
		}
	}

	/// <summary>
	/// Script message sent by the server with the extension code ONLINE_MESSAGE_NO_PUSH.
	/// </summary>
	public class ScriptMessage_ONLINE_MESSAGE_NO_PUSH : ScriptMessage
	{
		public new static Action<ScriptMessage_ONLINE_MESSAGE_NO_PUSH> Listener;

		public ScriptMessage_ONLINE_MESSAGE_NO_PUSH(GSData data) : base(data)
		{
		}

		override public void NotifyListeners()
		{
			if (Listener != null)
			{
				Listener(this);
			}
		}
	}

	/// <summary>
	/// Script message sent by the server with the extension code ONLINE_MESSAGE_PUSH.
	/// </summary>
	public class ScriptMessage_ONLINE_MESSAGE_PUSH : ScriptMessage
	{
		public new static Action<ScriptMessage_ONLINE_MESSAGE_PUSH> Listener;

		public ScriptMessage_ONLINE_MESSAGE_PUSH(GSData data) : base(data)
		{
		}

		override public void NotifyListeners()
		{
			if (Listener != null)
			{
				Listener(this);
			}
		}
	}

	/// <summary>
	/// Script message sent by the server with the extension code ORBS_DONATED.
	/// </summary>
	public class ScriptMessage_ORBS_DONATED : ScriptMessage
	{
		public new static Action<ScriptMessage_ORBS_DONATED> Listener;

		public ScriptMessage_ORBS_DONATED(GSData data) : base(data)
		{
		}

		override public void NotifyListeners()
		{
			if (Listener != null)
			{
				Listener(this);
			}
		}
	}
}
