/*
 * Builds typed requests for nine server event keys, each in two classes. The LogEventRequest_ form
 * hands "LogEventRequest" to the GSTypedRequest base, and the LogChallengeEventRequest_ form hands
 * "LogChallengeEventRequest" and adds SetChallengeInstanceId. Each constructor stores its fixed
 * event key under "eventKey" in the inherited request object. Each setter then adds one more named
 * string or number to that same object and returns the instance, so calls chain. When a reply
 * arrives, BuildResponse wraps the raw GSObject in the matching LogEventResponse or
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;

namespace GameSparks.Api.Requests{
	/// <summary>
	/// Sends event key ADD_BRIEF_SHIELD with one string parameter, defenderId. The first generic
	/// argument names this class itself, which lets the setters return the concrete type. The
	/// second generic argument matches the response type that BuildResponse constructs.
	/// </summary>
	public class LogEventRequest_ADD_BRIEF_SHIELD : GSTypedRequest<LogEventRequest_ADD_BRIEF_SHIELD,LogEventResponse>
	{
		/// <summary>
		/// Runs before any setter can be called, so every instance carries eventKey whichever
		/// setters follow. The key is fixed per class, and no setter changes it.
		/// </summary>
		public LogEventRequest_ADD_BRIEF_SHIELD() : base("LogEventRequest")
		{
			request.AddString("eventKey", "ADD_BRIEF_SHIELD");
		}

		/// <summary>
		/// The as cast yields null rather than throwing when the reply is not a GSData. That null
		/// is passed straight to the LogEventResponse constructor.
		/// </summary>
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_defenderId'.
		/// </summary>
		public LogEventRequest_ADD_BRIEF_SHIELD Set_defenderId( string value )
		{
			// The key written is defenderId, without the leading underscore that the summary above
			// shows.
			request.AddString("defenderId", value);
			// Returning this lets a caller chain further setters in one expression.
			return this;
		}
	}

	/// <summary>
	/// Challenge form of ADD_BRIEF_SHIELD. It reuses the same event key and the defenderId
	/// parameter, but it goes out as LogChallengeEventRequest and is answered with
	/// LogChallengeEventResponse.
	/// </summary>
	public class LogChallengeEventRequest_ADD_BRIEF_SHIELD : GSTypedRequest<LogChallengeEventRequest_ADD_BRIEF_SHIELD,LogChallengeEventResponse>
	{
		/// <summary>
		/// Only the type name given to the base differs from the plain form; the eventKey value is
		/// identical.
		/// </summary>
		public LogChallengeEventRequest_ADD_BRIEF_SHIELD() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "ADD_BRIEF_SHIELD");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			// Builds the challenge response type, so callers of this class get
			// LogChallengeEventResponse even though the event key matches the plain form.
			return new LogChallengeEventResponse(response as GSData);
		}

		/// <summary>
		/// Challenge instance ID.
		/// </summary>
		public LogChallengeEventRequest_ADD_BRIEF_SHIELD SetChallengeInstanceId( string challengeInstanceId )
		{
			// Nothing else in this class writes challengeInstanceId, so the key is added only when
			// this method is called. The id is a plain string and is not checked here.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Param '_defenderId'.
		/// </summary>
		public LogChallengeEventRequest_ADD_BRIEF_SHIELD Set_defenderId( string value )
		{
			request.AddString("defenderId", value);
			return this;
		}
	}

	/// <summary>
	/// Sends ADMIN_GET_GAME_DATA with one string, playerID. Note the upper-case ID in this key,
	/// unlike the Id spelling of defenderId and targetPlayerId.
	/// </summary>
	public class LogEventRequest_ADMIN_GET_GAME_DATA : GSTypedRequest<LogEventRequest_ADMIN_GET_GAME_DATA,LogEventResponse>
	{
		public LogEventRequest_ADMIN_GET_GAME_DATA() : base("LogEventRequest")
		{
			request.AddString("eventKey", "ADMIN_GET_GAME_DATA");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_playerID'.
		/// </summary>
		public LogEventRequest_ADMIN_GET_GAME_DATA Set_playerID( string value )
		{
			// Written as playerID, the method name without its underscore, so callers must keep
			// that exact casing in mind when matching keys.
			request.AddString("playerID", value);
			return this;
		}
	}

	/// <summary>
	/// Challenge form of ADMIN_GET_GAME_DATA. It carries the same playerID key plus
	/// challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_ADMIN_GET_GAME_DATA : GSTypedRequest<LogChallengeEventRequest_ADMIN_GET_GAME_DATA,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_ADMIN_GET_GAME_DATA() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "ADMIN_GET_GAME_DATA");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response as GSData);
		}

		/// <summary>
		/// Challenge instance ID.
		/// </summary>
		public LogChallengeEventRequest_ADMIN_GET_GAME_DATA SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Param '_playerID'.
		/// </summary>
		public LogChallengeEventRequest_ADMIN_GET_GAME_DATA Set_playerID( string value )
		{
			request.AddString("playerID", value);
			return this;
		}
	}

	/// <summary>
	/// Sends AROUND_DIFFICULTY_LEADERBOARD_REQUEST with one string and four numbers. Each numeric
	/// setter takes a long, so a caller's int widens implicitly, while a float or double needs an
	/// explicit cast.
	/// </summary>
	public class LogEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST : GSTypedRequest<LogEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST,LogEventResponse>
	{
		public LogEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST() : base("LogEventRequest")
		{
			request.AddString("eventKey", "AROUND_DIFFICULTY_LEADERBOARD_REQUEST");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_lbShortCode'.
		/// </summary>
		public LogEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST Set_lbShortCode( string value )
		{
			// lbShortCode is the only string parameter of this event; the other four go through
			// AddNumber.
			request.AddString("lbShortCode", value);
			return this;
		}

		/// <summary>
		/// Param '_numResults'.
		/// </summary>
		public LogEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST Set_numResults( long value )
		{
			// Goes through AddNumber rather than AddString, so the value travels as a number. This
			// method checks no range, so zero or negative values reach the request as given.
			request.AddNumber("numResults", value);
			return this;
		}

		/// <summary>
		/// Param '_matchmakingPower'.
		/// </summary>
		public LogEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST Set_matchmakingPower( long value )
		{
			request.AddNumber("matchmakingPower", value);
			return this;
		}

		/// <summary>
		/// Param '_playerFame'.
		/// </summary>
		public LogEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST Set_playerFame( long value )
		{
			request.AddNumber("playerFame", value);
			return this;
		}

		/// <summary>
		/// Param '_useShield'.
		/// </summary>
		public LogEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST Set_useShield( long value )
		{
			// useShield goes out as a number, not a boolean. The setter takes a long, like the
			// event's other numeric parameters.
			request.AddNumber("useShield", value);
			return this;
		}
	}

	/// <summary>
	/// Challenge form of the leaderboard request. It has the same five event parameters, plus the
	/// challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST : GSTypedRequest<LogChallengeEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "AROUND_DIFFICULTY_LEADERBOARD_REQUEST");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response as GSData);
		}

		/// <summary>
		/// Challenge instance ID.
		/// </summary>
		public LogChallengeEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Param '_lbShortCode'.
		/// </summary>
		public LogChallengeEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST Set_lbShortCode( string value )
		{
			request.AddString("lbShortCode", value);
			return this;
		}

		/// <summary>
		/// Param '_numResults'.
		/// </summary>
		public LogChallengeEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST Set_numResults( long value )
		{
			request.AddNumber("numResults", value);
			return this;
		}

		/// <summary>
		/// Param '_matchmakingPower'.
		/// </summary>
		public LogChallengeEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST Set_matchmakingPower( long value )
		{
			request.AddNumber("matchmakingPower", value);
			return this;
		}

		/// <summary>
		/// Param '_playerFame'.
		/// </summary>
		public LogChallengeEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST Set_playerFame( long value )
		{
			request.AddNumber("playerFame", value);
			return this;
		}

		/// <summary>
		/// Param '_useShield'.
		/// </summary>
		public LogChallengeEventRequest_AROUND_DIFFICULTY_LEADERBOARD_REQUEST Set_useShield( long value )
		{
			request.AddNumber("useShield", value);
			return this;
		}
	}

	/// <summary>
	/// Sends BROADCAST_MESSAGE with messageText, delaySeconds and customPlayerQuery. This class
	/// neither parses nor checks the query string; it is added as given.
	/// </summary>
	public class LogEventRequest_BROADCAST_MESSAGE : GSTypedRequest<LogEventRequest_BROADCAST_MESSAGE,LogEventResponse>
	{
		public LogEventRequest_BROADCAST_MESSAGE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BROADCAST_MESSAGE");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_messageText'.
		/// </summary>
		public LogEventRequest_BROADCAST_MESSAGE Set_messageText( string value )
		{
			request.AddString("messageText", value);
			return this;
		}

		/// <summary>
		/// Param '_delaySeconds'.
		/// </summary>
		public LogEventRequest_BROADCAST_MESSAGE Set_delaySeconds( long value )
		{
			// delaySeconds is the only number among this event's three parameters; the other two
			// are strings.
			request.AddNumber("delaySeconds", value);
			return this;
		}

		/// <summary>
		/// Param '_customPlayerQuery'.
		/// </summary>
		public LogEventRequest_BROADCAST_MESSAGE Set_customPlayerQuery( string value )
		{
			request.AddString("customPlayerQuery", value);
			return this;
		}
	}

	/// <summary>
	/// Challenge form of BROADCAST_MESSAGE, with the same three parameters under the same keys.
	/// </summary>
	public class LogChallengeEventRequest_BROADCAST_MESSAGE : GSTypedRequest<LogChallengeEventRequest_BROADCAST_MESSAGE,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_BROADCAST_MESSAGE() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "BROADCAST_MESSAGE");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response as GSData);
		}

		/// <summary>
		/// Challenge instance ID.
		/// </summary>
		public LogChallengeEventRequest_BROADCAST_MESSAGE SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Param '_messageText'.
		/// </summary>
		public LogChallengeEventRequest_BROADCAST_MESSAGE Set_messageText( string value )
		{
			request.AddString("messageText", value);
			return this;
		}

		/// <summary>
		/// Param '_delaySeconds'.
		/// </summary>
		public LogChallengeEventRequest_BROADCAST_MESSAGE Set_delaySeconds( long value )
		{
			request.AddNumber("delaySeconds", value);
			return this;
		}

		/// <summary>
		/// Param '_customPlayerQuery'.
		/// </summary>
		public LogChallengeEventRequest_BROADCAST_MESSAGE Set_customPlayerQuery( string value )
		{
			request.AddString("customPlayerQuery", value);
			return this;
		}
	}

	/// <summary>
	/// Sends CHANGE_USER_NAME with two strings, targetPlayerId and customUserName. Neither setter
	/// checks for a null or empty value before adding it.
	/// </summary>
	public class LogEventRequest_CHANGE_USER_NAME : GSTypedRequest<LogEventRequest_CHANGE_USER_NAME,LogEventResponse>
	{
		public LogEventRequest_CHANGE_USER_NAME() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CHANGE_USER_NAME");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_targetPlayerId'.
		/// </summary>
		public LogEventRequest_CHANGE_USER_NAME Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}

		/// <summary>
		/// Param '_customUserName'.
		/// </summary>
		public LogEventRequest_CHANGE_USER_NAME Set_customUserName( string value )
		{
			request.AddString("customUserName", value);
			return this;
		}
	}

	/// <summary>
	/// Challenge form of CHANGE_USER_NAME, with the same two string keys plus challengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_CHANGE_USER_NAME : GSTypedRequest<LogChallengeEventRequest_CHANGE_USER_NAME,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CHANGE_USER_NAME() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CHANGE_USER_NAME");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response as GSData);
		}

		/// <summary>
		/// Challenge instance ID.
		/// </summary>
		public LogChallengeEventRequest_CHANGE_USER_NAME SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Param '_targetPlayerId'.
		/// </summary>
		public LogChallengeEventRequest_CHANGE_USER_NAME Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}

		/// <summary>
		/// Param '_customUserName'.
		/// </summary>
		public LogChallengeEventRequest_CHANGE_USER_NAME Set_customUserName( string value )
		{
			request.AddString("customUserName", value);
			return this;
		}
	}

	/// <summary>
	/// Sends CHECK_SEASON_END with no parameters. Beyond the eventKey set in the constructor, this
	/// class adds nothing to the request.
	/// </summary>
	public class LogEventRequest_CHECK_SEASON_END : GSTypedRequest<LogEventRequest_CHECK_SEASON_END,LogEventResponse>
	{
		public LogEventRequest_CHECK_SEASON_END() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CHECK_SEASON_END");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}
	}

	/// <summary>
	/// Challenge form of CHECK_SEASON_END. SetChallengeInstanceId is the only setter this class
	/// adds.
	/// </summary>
	public class LogChallengeEventRequest_CHECK_SEASON_END : GSTypedRequest<LogChallengeEventRequest_CHECK_SEASON_END,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CHECK_SEASON_END() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CHECK_SEASON_END");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response as GSData);
		}

		/// <summary>
		/// Challenge instance ID.
		/// </summary>
		public LogChallengeEventRequest_CHECK_SEASON_END SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}

	/// <summary>
	/// Sends CLAN_CHAT_DELETE_MESSAGE with the teamId and messageId strings. The teamId key is
	/// shared with CLAN_WARS_ATTACK_STARTED.
	/// </summary>
	public class LogEventRequest_CLAN_CHAT_DELETE_MESSAGE : GSTypedRequest<LogEventRequest_CLAN_CHAT_DELETE_MESSAGE,LogEventResponse>
	{
		public LogEventRequest_CLAN_CHAT_DELETE_MESSAGE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_CHAT_DELETE_MESSAGE");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_teamId'.
		/// </summary>
		public LogEventRequest_CLAN_CHAT_DELETE_MESSAGE Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}

		/// <summary>
		/// Param '_messageId'.
		/// </summary>
		public LogEventRequest_CLAN_CHAT_DELETE_MESSAGE Set_messageId( string value )
		{
			request.AddString("messageId", value);
			return this;
		}
	}

	/// <summary>
	/// Challenge form of CLAN_CHAT_DELETE_MESSAGE, with the same teamId and messageId keys.
	/// </summary>
	public class LogChallengeEventRequest_CLAN_CHAT_DELETE_MESSAGE : GSTypedRequest<LogChallengeEventRequest_CLAN_CHAT_DELETE_MESSAGE,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CLAN_CHAT_DELETE_MESSAGE() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CLAN_CHAT_DELETE_MESSAGE");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response as GSData);
		}

		/// <summary>
		/// Challenge instance ID.
		/// </summary>
		public LogChallengeEventRequest_CLAN_CHAT_DELETE_MESSAGE SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Param '_teamId'.
		/// </summary>
		public LogChallengeEventRequest_CLAN_CHAT_DELETE_MESSAGE Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}

		/// <summary>
		/// Param '_messageId'.
		/// </summary>
		public LogChallengeEventRequest_CLAN_CHAT_DELETE_MESSAGE Set_messageId( string value )
		{
			request.AddString("messageId", value);
			return this;
		}
	}

	/// <summary>
	/// Sends CLAN_CHAT_UPDATE_LAST_SEEN with only eventKey. Unlike CLAN_CHAT_DELETE_MESSAGE, it
	/// takes no teamId.
	/// </summary>
	public class LogEventRequest_CLAN_CHAT_UPDATE_LAST_SEEN : GSTypedRequest<LogEventRequest_CLAN_CHAT_UPDATE_LAST_SEEN,LogEventResponse>
	{
		public LogEventRequest_CLAN_CHAT_UPDATE_LAST_SEEN() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_CHAT_UPDATE_LAST_SEEN");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}
	}

	/// <summary>
	/// Challenge form of CLAN_CHAT_UPDATE_LAST_SEEN; the challenge instance id is the only value a
	/// caller can add.
	/// </summary>
	public class LogChallengeEventRequest_CLAN_CHAT_UPDATE_LAST_SEEN : GSTypedRequest<LogChallengeEventRequest_CLAN_CHAT_UPDATE_LAST_SEEN,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CLAN_CHAT_UPDATE_LAST_SEEN() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CLAN_CHAT_UPDATE_LAST_SEEN");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response as GSData);
		}

		/// <summary>
		/// Challenge instance ID.
		/// </summary>
		public LogChallengeEventRequest_CLAN_CHAT_UPDATE_LAST_SEEN SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}

	/// <summary>
	/// Sends CLAN_WARS_ATTACK_STARTED with a teamId string and an arenaIndex number.
	/// </summary>
	public class LogEventRequest_CLAN_WARS_ATTACK_STARTED : GSTypedRequest<LogEventRequest_CLAN_WARS_ATTACK_STARTED,LogEventResponse>
	{
		public LogEventRequest_CLAN_WARS_ATTACK_STARTED() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_ATTACK_STARTED");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_teamId'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_ATTACK_STARTED Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}

		/// <summary>
		/// Param '_arenaIndex'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_ATTACK_STARTED Set_arenaIndex( long value )
		{
			// arenaIndex is taken as a long and is not bounds-checked here, so any value,
			// including a negative one, is added as given.
			request.AddNumber("arenaIndex", value);
			return this;
		}
	}

	/// <summary>
	/// Challenge form of CLAN_WARS_ATTACK_STARTED, with teamId, arenaIndex and the challenge
	/// instance id.
	/// </summary>
	public class LogChallengeEventRequest_CLAN_WARS_ATTACK_STARTED : GSTypedRequest<LogChallengeEventRequest_CLAN_WARS_ATTACK_STARTED,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CLAN_WARS_ATTACK_STARTED() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_ATTACK_STARTED");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse(response as GSData);
		}

		/// <summary>
		/// Challenge instance ID.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_ATTACK_STARTED SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Param '_teamId'.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_ATTACK_STARTED Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}

		/// <summary>
		/// Param '_arenaIndex'.
		/// </summary>
		public LogChallengeEventRequest_CLAN_WARS_ATTACK_STARTED Set_arenaIndex( long value )
		{
			request.AddNumber("arenaIndex", value);
			return this;
		}
	}
}
