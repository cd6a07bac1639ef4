/*
 * Typed GameSparks request builders, one class per server event. Each LogEventRequest_ class
 * writes a fixed eventKey in its constructor, adds named string, number or object fields through
 * chainable setters, and wraps the reply as a LogEventResponse in BuildResponse. The last request
 * class reads the CLAN_RANKING leaderboard instead and has its own response subclass. A caller
 * builds an instance, calls the setters it needs in any order and sends it through the
 * GSTypedRequest base. The eventKey is always in place before any setter runs. No class here
 * checks that a field was set, or the range of a value, so anything left out is simply absent from
 * the request.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;

namespace GameSparks.Api.Requests{
	/// <summary>
	/// Sends only the eventKey and an optional teamId string. Like every class in this namespace,
	/// it passes itself as the first type argument of GSTypedRequest and LogEventResponse as the
	/// second. The second argument is the type its BuildResponse produces.
	/// </summary>
	public class LogEventRequest_CLAN_WARS_CANCEL_MATCHMAKING : GSTypedRequest<LogEventRequest_CLAN_WARS_CANCEL_MATCHMAKING,LogEventResponse>
	{
		/// <summary>
		/// Every LogEventRequest_ constructor passes this same request type name to the base. The
		/// classes therefore differ in what they send only by the eventKey string and the fields
		/// their setters add. Two classes built with the same key and fields would send identical
		/// requests.
		/// </summary>
		public LogEventRequest_CLAN_WARS_CANCEL_MATCHMAKING() : base("LogEventRequest")
		{
			// The key is written in the constructor, before any setter can run. Even an instance
			// on which no setter is ever called carries its event key.
			request.AddString("eventKey", "CLAN_WARS_CANCEL_MATCHMAKING");
		}

		/// <summary>
		/// Receives the raw reply. The as cast yields null when the reply is not a GSData, and that
		/// null is passed unchanged to the LogEventResponse constructor. Every LogEventRequest_
		/// class below repeats this same override.
		/// </summary>
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_teamId'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_CANCEL_MATCHMAKING Set_teamId( string value )
		{
			// Every setter writes one key into the inherited request data and returns this same
			// instance, so calls can be chained. Example: new
			// LogEventRequest_CLAN_WARS_CANCEL_MATCHMAKING().Set_teamId(id) yields a request
			// holding both eventKey and teamId.
			request.AddString("teamId", value);
			return this;
		}
	}

	/// <summary>
	/// Sends ownerTeamId as a string and force as a number. Here force is typed long, while the
	/// SAVE_USER_INFO setter with the same field name takes a string. The two events therefore do
	/// not send that field in the same form.
	/// </summary>
	public class LogEventRequest_CLAN_WARS_END_CLAN_WAR : GSTypedRequest<LogEventRequest_CLAN_WARS_END_CLAN_WAR,LogEventResponse>
	{
		public LogEventRequest_CLAN_WARS_END_CLAN_WAR() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_END_CLAN_WAR");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_ownerTeamId'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_END_CLAN_WAR Set_ownerTeamId( string value )
		{
			request.AddString("ownerTeamId", value);
			return this;
		}

		/// <summary>
		/// Param '_force'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_END_CLAN_WAR Set_force( long value )
		{
			request.AddNumber("force", value);
			return this;
		}
	}

	/// <summary>
	/// Sends three numeric fields (matchmakingPower, maxPowerDelta and numberToFind) plus a teamId
	/// string. The values go out exactly as given, with no sign or range check in this class. A
	/// numberToFind of 0 or a negative maxPowerDelta is sent as is.
	/// </summary>
	public class LogEventRequest_CLAN_WARS_FIND_A_MATCH : GSTypedRequest<LogEventRequest_CLAN_WARS_FIND_A_MATCH,LogEventResponse>
	{
		public LogEventRequest_CLAN_WARS_FIND_A_MATCH() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_FIND_A_MATCH");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_matchmakingPower'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_FIND_A_MATCH Set_matchmakingPower( long value )
		{
			// AddNumber takes the long directly. A power of 15000 is sent as that number and not
			// as text, which is unlike the power fields of SAVE_MATCH_RESULT that take strings.
			request.AddNumber("matchmakingPower", value);
			return this;
		}

		/// <summary>
		/// Param '_maxPowerDelta'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_FIND_A_MATCH Set_maxPowerDelta( long value )
		{
			request.AddNumber("maxPowerDelta", value);
			return this;
		}

		/// <summary>
		/// Param '_numberToFind'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_FIND_A_MATCH Set_numberToFind( long value )
		{
			request.AddNumber("numberToFind", value);
			return this;
		}

		/// <summary>
		/// Param '_teamId'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_FIND_A_MATCH Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
	}

	/// <summary>
	/// Same shape as FIND_A_MATCH, but it sends playerPower instead of matchmakingPower and has no
	/// numberToFind. Each setter writes its own key, so calling them in another order sends the
	/// same set of fields.
	/// </summary>
	public class LogEventRequest_CLAN_WARS_FIND_PLAYERS : GSTypedRequest<LogEventRequest_CLAN_WARS_FIND_PLAYERS,LogEventResponse>
	{
		public LogEventRequest_CLAN_WARS_FIND_PLAYERS() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_FIND_PLAYERS");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_teamId'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_FIND_PLAYERS Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}

		/// <summary>
		/// Param '_playerPower'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_FIND_PLAYERS Set_playerPower( long value )
		{
			request.AddNumber("playerPower", value);
			return this;
		}

		/// <summary>
		/// Param '_maxPowerDelta'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_FIND_PLAYERS Set_maxPowerDelta( long value )
		{
			request.AddNumber("maxPowerDelta", value);
			return this;
		}
	}

	/// <summary>
	/// Sends teamId with two numbers, arenaIndex and lastEventSeen. Neither number is bounded or
	/// given a default here, so an unset one is absent from the request rather than sent as zero.
	/// </summary>
	public class LogEventRequest_CLAN_WARS_GET_ARENA_DETAILS : GSTypedRequest<LogEventRequest_CLAN_WARS_GET_ARENA_DETAILS,LogEventResponse>
	{
		public LogEventRequest_CLAN_WARS_GET_ARENA_DETAILS() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_GET_ARENA_DETAILS");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_teamId'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_GET_ARENA_DETAILS Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}

		/// <summary>
		/// Param '_arenaIndex'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_GET_ARENA_DETAILS Set_arenaIndex( long value )
		{
			request.AddNumber("arenaIndex", value);
			return this;
		}

		/// <summary>
		/// Param '_lastEventSeen'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_GET_ARENA_DETAILS Set_lastEventSeen( long value )
		{
			request.AddNumber("lastEventSeen", value);
			return this;
		}
	}

	/// <summary>
	/// Same fields as GET_ARENA_DETAILS without arenaIndex: teamId as a string and lastEventSeen as
	/// a number.
	/// </summary>
	public class LogEventRequest_CLAN_WARS_GET_DETAILS : GSTypedRequest<LogEventRequest_CLAN_WARS_GET_DETAILS,LogEventResponse>
	{
		public LogEventRequest_CLAN_WARS_GET_DETAILS() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_GET_DETAILS");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_teamId'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_GET_DETAILS Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}

		/// <summary>
		/// Param '_lastEventSeen'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_GET_DETAILS Set_lastEventSeen( long value )
		{
			request.AddNumber("lastEventSeen", value);
			return this;
		}
	}

	/// <summary>
	/// Sends entryCount and offset as numbers, the same pair that GET_CLAN_LIST,
	/// GET_IMPORTANT_MESSAGES and GET_SNAPSHOTS_FOR_PLAYER expose. Compact is also typed long
	/// rather than bool, so the caller passes a number for it.
	/// </summary>
	public class LogEventRequest_CLAN_WARS_GET_MATCH_HISTORY : GSTypedRequest<LogEventRequest_CLAN_WARS_GET_MATCH_HISTORY,LogEventResponse>
	{
		public LogEventRequest_CLAN_WARS_GET_MATCH_HISTORY() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_GET_MATCH_HISTORY");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_teamId'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_GET_MATCH_HISTORY Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}

		/// <summary>
		/// Param '_entryCount'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_GET_MATCH_HISTORY Set_entryCount( long value )
		{
			request.AddNumber("entryCount", value);
			return this;
		}

		/// <summary>
		/// Param '_offset'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_GET_MATCH_HISTORY Set_offset( long value )
		{
			// The offset goes out unchanged alongside entryCount. With entryCount 25 and offset
			// 50, the request holds exactly those two numbers, and nothing here multiplies or
			// adjusts them.
			request.AddNumber("offset", value);
			return this;
		}

		/// <summary>
		/// Param '_compact'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_GET_MATCH_HISTORY Set_compact( long value )
		{
			request.AddNumber("compact", value);
			return this;
		}
	}

	/// <summary>
	/// Sends exactly the same field set as GET_DETAILS (teamId and lastEventSeen, with the same
	/// types). Only the eventKey string tells the two requests apart.
	/// </summary>
	public class LogEventRequest_CLAN_WARS_GET_PARTICIPATION_DETAILS : GSTypedRequest<LogEventRequest_CLAN_WARS_GET_PARTICIPATION_DETAILS,LogEventResponse>
	{
		public LogEventRequest_CLAN_WARS_GET_PARTICIPATION_DETAILS() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_GET_PARTICIPATION_DETAILS");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_teamId'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_GET_PARTICIPATION_DETAILS Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}

		/// <summary>
		/// Param '_lastEventSeen'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_GET_PARTICIPATION_DETAILS Set_lastEventSeen( long value )
		{
			request.AddNumber("lastEventSeen", value);
			return this;
		}
	}

	/// <summary>
	/// Same fields and types as END_CLAN_WAR (ownerTeamId as a string, force as a number), sent
	/// under its own key.
	/// </summary>
	public class LogEventRequest_CLAN_WARS_HEARTBEAT : GSTypedRequest<LogEventRequest_CLAN_WARS_HEARTBEAT,LogEventResponse>
	{
		public LogEventRequest_CLAN_WARS_HEARTBEAT() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_HEARTBEAT");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_ownerTeamId'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_HEARTBEAT Set_ownerTeamId( string value )
		{
			request.AddString("ownerTeamId", value);
			return this;
		}

		/// <summary>
		/// Param '_force'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_HEARTBEAT Set_force( long value )
		{
			request.AddNumber("force", value);
			return this;
		}
	}

	/// <summary>
	/// Takes the two team ids as separate string fields, teamId1 and teamId2, plus a numeric tier.
	/// Nothing in this class stops both ids from holding the same value or either from being left
	/// unset.
	/// </summary>
	public class LogEventRequest_CLAN_WARS_MATCHMAKE_BY_IDS : GSTypedRequest<LogEventRequest_CLAN_WARS_MATCHMAKE_BY_IDS,LogEventResponse>
	{
		public LogEventRequest_CLAN_WARS_MATCHMAKE_BY_IDS() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_MATCHMAKE_BY_IDS");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_teamId1'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_MATCHMAKE_BY_IDS Set_teamId1( string value )
		{
			request.AddString("teamId1", value);
			return this;
		}

		/// <summary>
		/// Param '_teamId2'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_MATCHMAKE_BY_IDS Set_teamId2( string value )
		{
			request.AddString("teamId2", value);
			return this;
		}

		/// <summary>
		/// Param '_tier'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_MATCHMAKE_BY_IDS Set_tier( long value )
		{
			request.AddNumber("tier", value);
			return this;
		}
	}

	/// <summary>
	/// Sends teamId as a string and six numbers: score, points, arenaIndex and three separately set
	/// rewards. Each reward has its own setter, so a caller that calls only Set_reward1 sends no
	/// reward2 or reward3 fields at all.
	/// </summary>
	public class LogEventRequest_CLAN_WARS_POST_ATTACK_RESULT : GSTypedRequest<LogEventRequest_CLAN_WARS_POST_ATTACK_RESULT,LogEventResponse>
	{
		public LogEventRequest_CLAN_WARS_POST_ATTACK_RESULT() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_POST_ATTACK_RESULT");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_teamId'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_POST_ATTACK_RESULT Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}

		/// <summary>
		/// Param '_score'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_POST_ATTACK_RESULT Set_score( long value )
		{
			request.AddNumber("score", value);
			return this;
		}

		/// <summary>
		/// Param '_points'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_POST_ATTACK_RESULT Set_points( long value )
		{
			request.AddNumber("points", value);
			return this;
		}

		/// <summary>
		/// Param '_arenaIndex'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_POST_ATTACK_RESULT Set_arenaIndex( long value )
		{
			request.AddNumber("arenaIndex", value);
			return this;
		}

		/// <summary>
		/// Param '_reward1'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_POST_ATTACK_RESULT Set_reward1( long value )
		{
			request.AddNumber("reward1", value);
			return this;
		}

		/// <summary>
		/// Param '_reward2'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_POST_ATTACK_RESULT Set_reward2( long value )
		{
			request.AddNumber("reward2", value);
			return this;
		}

		/// <summary>
		/// Param '_reward3'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_POST_ATTACK_RESULT Set_reward3( long value )
		{
			request.AddNumber("reward3", value);
			return this;
		}
	}

	/// <summary>
	/// Uses all three field kinds. TeamId is a string; compatVersion, tier, deadZone and
	/// maxScorePerArena are numbers; arenas is a nested GSData object.
	/// </summary>
	public class LogEventRequest_CLAN_WARS_SETUP_ARENAS : GSTypedRequest<LogEventRequest_CLAN_WARS_SETUP_ARENAS,LogEventResponse>
	{
		public LogEventRequest_CLAN_WARS_SETUP_ARENAS() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_SETUP_ARENAS");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_teamId'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_SETUP_ARENAS Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}

		/// <summary>
		/// Param '_compatVersion'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_SETUP_ARENAS Set_compatVersion( long value )
		{
			request.AddNumber("compatVersion", value);
			return this;
		}

		/// <summary>
		/// Param '_tier'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_SETUP_ARENAS Set_tier( long value )
		{
			request.AddNumber("tier", value);
			return this;
		}

		/// <summary>
		/// Param '_deadZone'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_SETUP_ARENAS Set_deadZone( long value )
		{
			request.AddNumber("deadZone", value);
			return this;
		}

		/// <summary>
		/// Param '_maxScorePerArena'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_SETUP_ARENAS Set_maxScorePerArena( long value )
		{
			request.AddNumber("maxScorePerArena", value);
			return this;
		}

		/// <summary>
		/// Param '_arenas'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_SETUP_ARENAS Set_arenas( GSData value )
		{
			// AddObject places the caller's GSData under the arenas key. Its inner structure is
			// whatever the caller built, and this class neither adds to it nor checks it.
			request.AddObject("arenas", value);
			return this;
		}
	}

	/// <summary>
	/// Sends teamId alone under its own key. The class has the same shape as SKIP_WAR, and only the
	/// eventKey differs.
	/// </summary>
	public class LogEventRequest_CLAN_WARS_SKIP_PREVIEW : GSTypedRequest<LogEventRequest_CLAN_WARS_SKIP_PREVIEW,LogEventResponse>
	{
		public LogEventRequest_CLAN_WARS_SKIP_PREVIEW() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_SKIP_PREVIEW");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_teamId'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_SKIP_PREVIEW Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
	}

	/// <summary>
	/// Sends teamId alone. The class is identical in structure to SKIP_PREVIEW above.
	/// </summary>
	public class LogEventRequest_CLAN_WARS_SKIP_WAR : GSTypedRequest<LogEventRequest_CLAN_WARS_SKIP_WAR,LogEventResponse>
	{
		public LogEventRequest_CLAN_WARS_SKIP_WAR() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_WARS_SKIP_WAR");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_teamId'.
		/// </summary>
		public LogEventRequest_CLAN_WARS_SKIP_WAR Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}
	}

	/// <summary>
	/// Sends four string fields: collectionName, fieldName, fieldValue and magicWord. FieldValue is
	/// typed string, so a numeric value must be turned into text by the caller before it is passed
	/// in.
	/// </summary>
	public class LogEventRequest_DELETE_FROM_COLLECTION : GSTypedRequest<LogEventRequest_DELETE_FROM_COLLECTION,LogEventResponse>
	{
		public LogEventRequest_DELETE_FROM_COLLECTION() : base("LogEventRequest")
		{
			request.AddString("eventKey", "DELETE_FROM_COLLECTION");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_collectionName'.
		/// </summary>
		public LogEventRequest_DELETE_FROM_COLLECTION Set_collectionName( string value )
		{
			request.AddString("collectionName", value);
			return this;
		}

		/// <summary>
		/// Param '_fieldName'.
		/// </summary>
		public LogEventRequest_DELETE_FROM_COLLECTION Set_fieldName( string value )
		{
			request.AddString("fieldName", value);
			return this;
		}

		/// <summary>
		/// Param '_fieldValue'.
		/// </summary>
		public LogEventRequest_DELETE_FROM_COLLECTION Set_fieldValue( string value )
		{
			request.AddString("fieldValue", value);
			return this;
		}

		/// <summary>
		/// Param '_magicWord'.
		/// </summary>
		public LogEventRequest_DELETE_FROM_COLLECTION Set_magicWord( string value )
		{
			request.AddString("magicWord", value);
			return this;
		}
	}

	/// <summary>
	/// Sends the player and the leaderboard as two strings, targetPlayerId and leaderboardId. The
	/// leaderboard is chosen by the caller, unlike the fixed short code of the CLAN_RANKING request
	/// at the end.
	/// </summary>
	public class LogEventRequest_DELETE_LEADERBOARD_ENTRY : GSTypedRequest<LogEventRequest_DELETE_LEADERBOARD_ENTRY,LogEventResponse>
	{
		public LogEventRequest_DELETE_LEADERBOARD_ENTRY() : base("LogEventRequest")
		{
			request.AddString("eventKey", "DELETE_LEADERBOARD_ENTRY");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_targetPlayerId'.
		/// </summary>
		public LogEventRequest_DELETE_LEADERBOARD_ENTRY Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}

		/// <summary>
		/// Param '_leaderboardId'.
		/// </summary>
		public LogEventRequest_DELETE_LEADERBOARD_ENTRY Set_leaderboardId( string value )
		{
			request.AddString("leaderboardId", value);
			return this;
		}
	}

	/// <summary>
	/// Sends expiryDays and consumedDays as numbers and typeFilter as a string. They are
	/// independent setters, so either day count or the filter may be left out. A value of 0 is sent
	/// as 0 and not dropped.
	/// </summary>
	public class LogEventRequest_DELETE_OLD_MESSAGES : GSTypedRequest<LogEventRequest_DELETE_OLD_MESSAGES,LogEventResponse>
	{
		public LogEventRequest_DELETE_OLD_MESSAGES() : base("LogEventRequest")
		{
			request.AddString("eventKey", "DELETE_OLD_MESSAGES");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_expiryDays'.
		/// </summary>
		public LogEventRequest_DELETE_OLD_MESSAGES Set_expiryDays( long value )
		{
			request.AddNumber("expiryDays", value);
			return this;
		}

		/// <summary>
		/// Param '_consumedDays'.
		/// </summary>
		public LogEventRequest_DELETE_OLD_MESSAGES Set_consumedDays( long value )
		{
			request.AddNumber("consumedDays", value);
			return this;
		}

		/// <summary>
		/// Param '_typeFilter'.
		/// </summary>
		public LogEventRequest_DELETE_OLD_MESSAGES Set_typeFilter( string value )
		{
			request.AddString("typeFilter", value);
			return this;
		}
	}

	/// <summary>
	/// Sends teamId and messageId, both as strings. The same pair appears in DONATE_ORBS and the
	/// JOIN_REQUEST events, but each is sent under its own key.
	/// </summary>
	public class LogEventRequest_DELETE_ORB_REQUEST : GSTypedRequest<LogEventRequest_DELETE_ORB_REQUEST,LogEventResponse>
	{
		public LogEventRequest_DELETE_ORB_REQUEST() : base("LogEventRequest")
		{
			request.AddString("eventKey", "DELETE_ORB_REQUEST");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_teamId'.
		/// </summary>
		public LogEventRequest_DELETE_ORB_REQUEST Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}

		/// <summary>
		/// Param '_messageId'.
		/// </summary>
		public LogEventRequest_DELETE_ORB_REQUEST Set_messageId( string value )
		{
			request.AddString("messageId", value);
			return this;
		}
	}

	/// <summary>
	/// Has no setters. A freshly built instance already holds everything it sends, namely the
	/// eventKey.
	/// </summary>
	public class LogEventRequest_DELETE_ORPHAN_FILES : GSTypedRequest<LogEventRequest_DELETE_ORPHAN_FILES,LogEventResponse>
	{
		public LogEventRequest_DELETE_ORPHAN_FILES() : base("LogEventRequest")
		{
			request.AddString("eventKey", "DELETE_ORPHAN_FILES");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}
	}

	/// <summary>
	/// Sends uploadId alone as a string.
	/// </summary>
	public class LogEventRequest_DELETE_UPLOAD : GSTypedRequest<LogEventRequest_DELETE_UPLOAD,LogEventResponse>
	{
		public LogEventRequest_DELETE_UPLOAD() : base("LogEventRequest")
		{
			request.AddString("eventKey", "DELETE_UPLOAD");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_uploadId'.
		/// </summary>
		public LogEventRequest_DELETE_UPLOAD Set_uploadId( string value )
		{
			request.AddString("uploadId", value);
			return this;
		}
	}

	/// <summary>
	/// AreYouSure is typed long and targetPlayerId is a string. This class sends whatever number it
	/// receives for areYouSure, without comparing it to anything.
	/// </summary>
	public class LogEventRequest_DELETE_USER_INFO : GSTypedRequest<LogEventRequest_DELETE_USER_INFO,LogEventResponse>
	{
		public LogEventRequest_DELETE_USER_INFO() : base("LogEventRequest")
		{
			request.AddString("eventKey", "DELETE_USER_INFO");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_areYouSure'.
		/// </summary>
		public LogEventRequest_DELETE_USER_INFO Set_areYouSure( long value )
		{
			request.AddNumber("areYouSure", value);
			return this;
		}

		/// <summary>
		/// Param '_targetPlayerId'.
		/// </summary>
		public LogEventRequest_DELETE_USER_INFO Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}
	}

	/// <summary>
	/// PlayerIDs is a single string and not a list, so any set of ids must be packed into that one
	/// value by the caller. MessageText is a string and delaySeconds a number.
	/// </summary>
	public class LogEventRequest_DELIVER_DIRECT_MESSAGE : GSTypedRequest<LogEventRequest_DELIVER_DIRECT_MESSAGE,LogEventResponse>
	{
		public LogEventRequest_DELIVER_DIRECT_MESSAGE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "DELIVER_DIRECT_MESSAGE");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_messageText'.
		/// </summary>
		public LogEventRequest_DELIVER_DIRECT_MESSAGE Set_messageText( string value )
		{
			request.AddString("messageText", value);
			return this;
		}

		/// <summary>
		/// Param '_playerIDs'.
		/// </summary>
		public LogEventRequest_DELIVER_DIRECT_MESSAGE Set_playerIDs( string value )
		{
			// Whatever separator or format the caller uses inside this one string is sent
			// untouched. No splitting or trimming happens here.
			request.AddString("playerIDs", value);
			return this;
		}

		/// <summary>
		/// Param '_delaySeconds'.
		/// </summary>
		public LogEventRequest_DELIVER_DIRECT_MESSAGE Set_delaySeconds( long value )
		{
			request.AddNumber("delaySeconds", value);
			return this;
		}
	}

	/// <summary>
	/// Sends message and level, both as strings. Level is free text and not an enum, so no value is
	/// rejected or normalised before sending.
	/// </summary>
	public class LogEventRequest_DEVICE_LOG : GSTypedRequest<LogEventRequest_DEVICE_LOG,LogEventResponse>
	{
		public LogEventRequest_DEVICE_LOG() : base("LogEventRequest")
		{
			request.AddString("eventKey", "DEVICE_LOG");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_message'.
		/// </summary>
		public LogEventRequest_DEVICE_LOG Set_message( string value )
		{
			request.AddString("message", value);
			return this;
		}

		/// <summary>
		/// Param '_level'.
		/// </summary>
		public LogEventRequest_DEVICE_LOG Set_level( string value )
		{
			request.AddString("level", value);
			return this;
		}
	}

	/// <summary>
	/// Sends teamId, targetPlayerId, messageId and orbColor as strings and orbsDonated as a number.
	/// OrbColor is free text, so any spelling the caller passes is sent unchanged.
	/// </summary>
	public class LogEventRequest_DONATE_ORBS : GSTypedRequest<LogEventRequest_DONATE_ORBS,LogEventResponse>
	{
		public LogEventRequest_DONATE_ORBS() : base("LogEventRequest")
		{
			request.AddString("eventKey", "DONATE_ORBS");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_teamId'.
		/// </summary>
		public LogEventRequest_DONATE_ORBS Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}

		/// <summary>
		/// Param '_targetPlayerId'.
		/// </summary>
		public LogEventRequest_DONATE_ORBS Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}

		/// <summary>
		/// Param '_messageId'.
		/// </summary>
		public LogEventRequest_DONATE_ORBS Set_messageId( string value )
		{
			request.AddString("messageId", value);
			return this;
		}

		/// <summary>
		/// Param '_orbColor'.
		/// </summary>
		public LogEventRequest_DONATE_ORBS Set_orbColor( string value )
		{
			request.AddString("orbColor", value);
			return this;
		}

		/// <summary>
		/// Param '_orbsDonated'.
		/// </summary>
		public LogEventRequest_DONATE_ORBS Set_orbsDonated( long value )
		{
			// The count is sent as given. Zero or a negative orbsDonated is not caught in this
			// class.
			request.AddNumber("orbsDonated", value);
			return this;
		}
	}

	/// <summary>
	/// Sends entryCount and offset as numbers, plus an optional nameFilter string. If nameFilter is
	/// never set, the request carries no such key at all, which is not the same as an empty filter
	/// string.
	/// </summary>
	public class LogEventRequest_GET_CLAN_LIST : GSTypedRequest<LogEventRequest_GET_CLAN_LIST,LogEventResponse>
	{
		public LogEventRequest_GET_CLAN_LIST() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_CLAN_LIST");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_entryCount'.
		/// </summary>
		public LogEventRequest_GET_CLAN_LIST Set_entryCount( long value )
		{
			request.AddNumber("entryCount", value);
			return this;
		}

		/// <summary>
		/// Param '_offset'.
		/// </summary>
		public LogEventRequest_GET_CLAN_LIST Set_offset( long value )
		{
			request.AddNumber("offset", value);
			return this;
		}

		/// <summary>
		/// Param '_nameFilter'.
		/// </summary>
		public LogEventRequest_GET_CLAN_LIST Set_nameFilter( string value )
		{
			request.AddString("nameFilter", value);
			return this;
		}
	}

	/// <summary>
	/// Sends collectionName alone. Compare GET_COLLECTION_ENTRY, which also sends an entryId, and
	/// GET_MY_COLLECTION_ENTRY, which does not.
	/// </summary>
	public class LogEventRequest_GET_COLLECTION : GSTypedRequest<LogEventRequest_GET_COLLECTION,LogEventResponse>
	{
		public LogEventRequest_GET_COLLECTION() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_COLLECTION");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_collectionName'.
		/// </summary>
		public LogEventRequest_GET_COLLECTION Set_collectionName( string value )
		{
			request.AddString("collectionName", value);
			return this;
		}
	}

	/// <summary>
	/// Sends collectionName and entryId, both as strings. SET_COLLECTION_ENTRY uses the same two
	/// keys and adds a body object.
	/// </summary>
	public class LogEventRequest_GET_COLLECTION_ENTRY : GSTypedRequest<LogEventRequest_GET_COLLECTION_ENTRY,LogEventResponse>
	{
		public LogEventRequest_GET_COLLECTION_ENTRY() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_COLLECTION_ENTRY");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_collectionName'.
		/// </summary>
		public LogEventRequest_GET_COLLECTION_ENTRY Set_collectionName( string value )
		{
			request.AddString("collectionName", value);
			return this;
		}

		/// <summary>
		/// Param '_entryId'.
		/// </summary>
		public LogEventRequest_GET_COLLECTION_ENTRY Set_entryId( string value )
		{
			request.AddString("entryId", value);
			return this;
		}
	}

	/// <summary>
	/// No setters. The request is just its eventKey.
	/// </summary>
	public class LogEventRequest_GET_COUNTRY : GSTypedRequest<LogEventRequest_GET_COUNTRY,LogEventResponse>
	{
		public LogEventRequest_GET_COUNTRY() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_COUNTRY");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}
	}

	/// <summary>
	/// No setters. The request is just its eventKey.
	/// </summary>
	public class LogEventRequest_GET_CREATION_DATE : GSTypedRequest<LogEventRequest_GET_CREATION_DATE,LogEventResponse>
	{
		public LogEventRequest_GET_CREATION_DATE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_CREATION_DATE");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}
	}

	/// <summary>
	/// Sends tier alone as a number. MATCHMAKE_BY_IDS and SETUP_ARENAS also take a tier in the same
	/// form.
	/// </summary>
	public class LogEventRequest_GET_EVENT_OFFER : GSTypedRequest<LogEventRequest_GET_EVENT_OFFER,LogEventResponse>
	{
		public LogEventRequest_GET_EVENT_OFFER() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_EVENT_OFFER");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_tier'.
		/// </summary>
		public LogEventRequest_GET_EVENT_OFFER Set_tier( long value )
		{
			request.AddNumber("tier", value);
			return this;
		}
	}

	/// <summary>
	/// No setters. Its counterpart SET_FORCE_UPDATE below sends forcedUpdate and gameVersion as
	/// strings.
	/// </summary>
	public class LogEventRequest_GET_FORCE_UPDATE : GSTypedRequest<LogEventRequest_GET_FORCE_UPDATE,LogEventResponse>
	{
		public LogEventRequest_GET_FORCE_UPDATE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_FORCE_UPDATE");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}
	}

	/// <summary>
	/// Sends entryCount and offset as numbers, type as a string and includeConsumed as a number.
	/// IncludeConsumed is typed long rather than bool, so the caller passes a number.
	/// </summary>
	public class LogEventRequest_GET_IMPORTANT_MESSAGES : GSTypedRequest<LogEventRequest_GET_IMPORTANT_MESSAGES,LogEventResponse>
	{
		public LogEventRequest_GET_IMPORTANT_MESSAGES() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_IMPORTANT_MESSAGES");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_entryCount'.
		/// </summary>
		public LogEventRequest_GET_IMPORTANT_MESSAGES Set_entryCount( long value )
		{
			request.AddNumber("entryCount", value);
			return this;
		}

		/// <summary>
		/// Param '_offset'.
		/// </summary>
		public LogEventRequest_GET_IMPORTANT_MESSAGES Set_offset( long value )
		{
			request.AddNumber("offset", value);
			return this;
		}

		/// <summary>
		/// Param '_type'.
		/// </summary>
		public LogEventRequest_GET_IMPORTANT_MESSAGES Set_type( string value )
		{
			request.AddString("type", value);
			return this;
		}

		/// <summary>
		/// Param '_includeConsumed'.
		/// </summary>
		public LogEventRequest_GET_IMPORTANT_MESSAGES Set_includeConsumed( long value )
		{
			request.AddNumber("includeConsumed", value);
			return this;
		}
	}

	/// <summary>
	/// Sends shortCode and countryCode, both strings. Here the leaderboard short code comes from
	/// the caller, whereas LeaderboardDataRequest_CLAN_RANKING fixes its own in the constructor.
	/// </summary>
	public class LogEventRequest_GET_LAST_LEADERBOARD : GSTypedRequest<LogEventRequest_GET_LAST_LEADERBOARD,LogEventResponse>
	{
		public LogEventRequest_GET_LAST_LEADERBOARD() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_LAST_LEADERBOARD");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_shortCode'.
		/// </summary>
		public LogEventRequest_GET_LAST_LEADERBOARD Set_shortCode( string value )
		{
			request.AddString("shortCode", value);
			return this;
		}

		/// <summary>
		/// Param '_countryCode'.
		/// </summary>
		public LogEventRequest_GET_LAST_LEADERBOARD Set_countryCode( string value )
		{
			request.AddString("countryCode", value);
			return this;
		}
	}

	/// <summary>
	/// Writes the key spelled playerID. Across these classes the player key appears as playerID,
	/// targetPlayerId, targetPlayerID and playerIdTarget. Each setter writes exactly the spelling
	/// shown in its body, and the spellings are not interchangeable.
	/// </summary>
	public class LogEventRequest_GET_LAST_SEEN : GSTypedRequest<LogEventRequest_GET_LAST_SEEN,LogEventResponse>
	{
		public LogEventRequest_GET_LAST_SEEN() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_LAST_SEEN");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_playerID'.
		/// </summary>
		public LogEventRequest_GET_LAST_SEEN Set_playerID( string value )
		{
			request.AddString("playerID", value);
			return this;
		}
	}

	/// <summary>
	/// Sends targetPlayerID, with upper-case ID, as a string. SET_MAINTENANCE_MODE uses playerID
	/// instead.
	/// </summary>
	public class LogEventRequest_GET_MAINTENANCE_MODE : GSTypedRequest<LogEventRequest_GET_MAINTENANCE_MODE,LogEventResponse>
	{
		public LogEventRequest_GET_MAINTENANCE_MODE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_MAINTENANCE_MODE");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_targetPlayerID'.
		/// </summary>
		public LogEventRequest_GET_MAINTENANCE_MODE Set_targetPlayerID( string value )
		{
			request.AddString("targetPlayerID", value);
			return this;
		}
	}

	/// <summary>
	/// Sends collectionName alone, with no entryId, unlike GET_COLLECTION_ENTRY.
	/// </summary>
	public class LogEventRequest_GET_MY_COLLECTION_ENTRY : GSTypedRequest<LogEventRequest_GET_MY_COLLECTION_ENTRY,LogEventResponse>
	{
		public LogEventRequest_GET_MY_COLLECTION_ENTRY() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_MY_COLLECTION_ENTRY");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_collectionName'.
		/// </summary>
		public LogEventRequest_GET_MY_COLLECTION_ENTRY Set_collectionName( string value )
		{
			request.AddString("collectionName", value);
			return this;
		}
	}

	/// <summary>
	/// Sends teamId and targetPlayerId, both strings.
	/// </summary>
	public class LogEventRequest_GET_MY_ORB_DONATIONS : GSTypedRequest<LogEventRequest_GET_MY_ORB_DONATIONS,LogEventResponse>
	{
		public LogEventRequest_GET_MY_ORB_DONATIONS() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_MY_ORB_DONATIONS");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_teamId'.
		/// </summary>
		public LogEventRequest_GET_MY_ORB_DONATIONS Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}

		/// <summary>
		/// Param '_targetPlayerId'.
		/// </summary>
		public LogEventRequest_GET_MY_ORB_DONATIONS Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}
	}

	/// <summary>
	/// Sends lastEventSeen alone, as a number, and no team id of any kind.
	/// </summary>
	public class LogEventRequest_GET_MY_TEAM : GSTypedRequest<LogEventRequest_GET_MY_TEAM,LogEventResponse>
	{
		public LogEventRequest_GET_MY_TEAM() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_MY_TEAM");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_lastEventSeen'.
		/// </summary>
		public LogEventRequest_GET_MY_TEAM Set_lastEventSeen( long value )
		{
			request.AddNumber("lastEventSeen", value);
			return this;
		}
	}

	/// <summary>
	/// Sends targetPlayerId alone as a string.
	/// </summary>
	public class LogEventRequest_GET_PLAYERS_FILES_ID : GSTypedRequest<LogEventRequest_GET_PLAYERS_FILES_ID,LogEventResponse>
	{
		public LogEventRequest_GET_PLAYERS_FILES_ID() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_PLAYERS_FILES_ID");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_targetPlayerId'.
		/// </summary>
		public LogEventRequest_GET_PLAYERS_FILES_ID Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}
	}

	/// <summary>
	/// Sends key alone as a string. SET_PUSH_MESSAGE_FLAG uses the same key field and adds a
	/// numeric state.
	/// </summary>
	public class LogEventRequest_GET_PUSH_MESSAGE_FLAG : GSTypedRequest<LogEventRequest_GET_PUSH_MESSAGE_FLAG,LogEventResponse>
	{
		public LogEventRequest_GET_PUSH_MESSAGE_FLAG() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_PUSH_MESSAGE_FLAG");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_key'.
		/// </summary>
		public LogEventRequest_GET_PUSH_MESSAGE_FLAG Set_key( string value )
		{
			request.AddString("key", value);
			return this;
		}
	}

	/// <summary>
	/// No setters. The request is just its eventKey.
	/// </summary>
	public class LogEventRequest_GET_SERVER_TIME : GSTypedRequest<LogEventRequest_GET_SERVER_TIME,LogEventResponse>
	{
		public LogEventRequest_GET_SERVER_TIME() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_SERVER_TIME");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}
	}

	/// <summary>
	/// Sends targetPlayerId as a string with entryCount and offset as numbers. This is the same
	/// numeric pair as in the list requests above.
	/// </summary>
	public class LogEventRequest_GET_SNAPSHOTS_FOR_PLAYER : GSTypedRequest<LogEventRequest_GET_SNAPSHOTS_FOR_PLAYER,LogEventResponse>
	{
		public LogEventRequest_GET_SNAPSHOTS_FOR_PLAYER() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_SNAPSHOTS_FOR_PLAYER");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_targetPlayerId'.
		/// </summary>
		public LogEventRequest_GET_SNAPSHOTS_FOR_PLAYER Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}

		/// <summary>
		/// Param '_entryCount'.
		/// </summary>
		public LogEventRequest_GET_SNAPSHOTS_FOR_PLAYER Set_entryCount( long value )
		{
			request.AddNumber("entryCount", value);
			return this;
		}

		/// <summary>
		/// Param '_offset'.
		/// </summary>
		public LogEventRequest_GET_SNAPSHOTS_FOR_PLAYER Set_offset( long value )
		{
			request.AddNumber("offset", value);
			return this;
		}
	}

	/// <summary>
	/// Sends collectionName as a string and arrayOfExceptions through AddObject. The second value
	/// must therefore be a GSData object built by the caller, not a plain list.
	/// </summary>
	public class LogEventRequest_GET_SP_AND_SEASON_EVENTS : GSTypedRequest<LogEventRequest_GET_SP_AND_SEASON_EVENTS,LogEventResponse>
	{
		public LogEventRequest_GET_SP_AND_SEASON_EVENTS() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_SP_AND_SEASON_EVENTS");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_collectionName'.
		/// </summary>
		public LogEventRequest_GET_SP_AND_SEASON_EVENTS Set_collectionName( string value )
		{
			request.AddString("collectionName", value);
			return this;
		}

		/// <summary>
		/// Param '_arrayOfExceptions'.
		/// </summary>
		public LogEventRequest_GET_SP_AND_SEASON_EVENTS Set_arrayOfExceptions( GSData value )
		{
			request.AddObject("arrayOfExceptions", value);
			return this;
		}
	}

	/// <summary>
	/// Sends targetPlayerID alone. It matches the key spelling used by SET_USER_BAN.
	/// </summary>
	public class LogEventRequest_GET_USER_BAN : GSTypedRequest<LogEventRequest_GET_USER_BAN,LogEventResponse>
	{
		public LogEventRequest_GET_USER_BAN() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_USER_BAN");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_targetPlayerID'.
		/// </summary>
		public LogEventRequest_GET_USER_BAN Set_targetPlayerID( string value )
		{
			request.AddString("targetPlayerID", value);
			return this;
		}
	}

	/// <summary>
	/// No setters. The request is just its eventKey.
	/// </summary>
	public class LogEventRequest_GET_USER_MESSAGES : GSTypedRequest<LogEventRequest_GET_USER_MESSAGES,LogEventResponse>
	{
		public LogEventRequest_GET_USER_MESSAGES() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GET_USER_MESSAGES");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}
	}

	/// <summary>
	/// Sends teamId, targetPlayerId, messageId and additional, all as strings. The field set is
	/// identical to JOIN_REQUEST_REJECTED, which differs only in its eventKey.
	/// </summary>
	public class LogEventRequest_JOIN_REQUEST_ACCEPTED : GSTypedRequest<LogEventRequest_JOIN_REQUEST_ACCEPTED,LogEventResponse>
	{
		public LogEventRequest_JOIN_REQUEST_ACCEPTED() : base("LogEventRequest")
		{
			request.AddString("eventKey", "JOIN_REQUEST_ACCEPTED");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_teamId'.
		/// </summary>
		public LogEventRequest_JOIN_REQUEST_ACCEPTED Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}

		/// <summary>
		/// Param '_targetPlayerId'.
		/// </summary>
		public LogEventRequest_JOIN_REQUEST_ACCEPTED Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}

		/// <summary>
		/// Param '_messageId'.
		/// </summary>
		public LogEventRequest_JOIN_REQUEST_ACCEPTED Set_messageId( string value )
		{
			request.AddString("messageId", value);
			return this;
		}

		/// <summary>
		/// Param '_additional'.
		/// </summary>
		public LogEventRequest_JOIN_REQUEST_ACCEPTED Set_additional( string value )
		{
			request.AddString("additional", value);
			return this;
		}
	}

	/// <summary>
	/// Same four string fields as JOIN_REQUEST_ACCEPTED, under the rejection key.
	/// </summary>
	public class LogEventRequest_JOIN_REQUEST_REJECTED : GSTypedRequest<LogEventRequest_JOIN_REQUEST_REJECTED,LogEventResponse>
	{
		public LogEventRequest_JOIN_REQUEST_REJECTED() : base("LogEventRequest")
		{
			request.AddString("eventKey", "JOIN_REQUEST_REJECTED");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_teamId'.
		/// </summary>
		public LogEventRequest_JOIN_REQUEST_REJECTED Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}

		/// <summary>
		/// Param '_targetPlayerId'.
		/// </summary>
		public LogEventRequest_JOIN_REQUEST_REJECTED Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}

		/// <summary>
		/// Param '_messageId'.
		/// </summary>
		public LogEventRequest_JOIN_REQUEST_REJECTED Set_messageId( string value )
		{
			request.AddString("messageId", value);
			return this;
		}

		/// <summary>
		/// Param '_additional'.
		/// </summary>
		public LogEventRequest_JOIN_REQUEST_REJECTED Set_additional( string value )
		{
			request.AddString("additional", value);
			return this;
		}
	}

	/// <summary>
	/// Writes teamID and targetPlayerID, both with upper-case ID. Passing a value to
	/// Set_teamId-style keys elsewhere does not fill these, because each class sends only its own
	/// spellings.
	/// </summary>
	public class LogEventRequest_KICK_FROM_CLAN : GSTypedRequest<LogEventRequest_KICK_FROM_CLAN,LogEventResponse>
	{
		public LogEventRequest_KICK_FROM_CLAN() : base("LogEventRequest")
		{
			request.AddString("eventKey", "KICK_FROM_CLAN");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_teamID'.
		/// </summary>
		public LogEventRequest_KICK_FROM_CLAN Set_teamID( string value )
		{
			request.AddString("teamID", value);
			return this;
		}

		/// <summary>
		/// Param '_targetPlayerID'.
		/// </summary>
		public LogEventRequest_KICK_FROM_CLAN Set_targetPlayerID( string value )
		{
			request.AddString("targetPlayerID", value);
			return this;
		}
	}

	/// <summary>
	/// Writes the key playerIdTarget, a word order no other class here uses.
	/// </summary>
	public class LogEventRequest_LOAD_USER_INFO : GSTypedRequest<LogEventRequest_LOAD_USER_INFO,LogEventResponse>
	{
		public LogEventRequest_LOAD_USER_INFO() : base("LogEventRequest")
		{
			request.AddString("eventKey", "LOAD_USER_INFO");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_playerIdTarget'.
		/// </summary>
		public LogEventRequest_LOAD_USER_INFO Set_playerIdTarget( string value )
		{
			request.AddString("playerIdTarget", value);
			return this;
		}
	}

	/// <summary>
	/// Sends teamID and targetPlayerID as strings and leaveClanOnSuccess as a number.
	/// </summary>
	public class LogEventRequest_MIGRATE_CLAN_MASTER : GSTypedRequest<LogEventRequest_MIGRATE_CLAN_MASTER,LogEventResponse>
	{
		public LogEventRequest_MIGRATE_CLAN_MASTER() : base("LogEventRequest")
		{
			request.AddString("eventKey", "MIGRATE_CLAN_MASTER");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_teamID'.
		/// </summary>
		public LogEventRequest_MIGRATE_CLAN_MASTER Set_teamID( string value )
		{
			request.AddString("teamID", value);
			return this;
		}

		/// <summary>
		/// Param '_targetPlayerID'.
		/// </summary>
		public LogEventRequest_MIGRATE_CLAN_MASTER Set_targetPlayerID( string value )
		{
			request.AddString("targetPlayerID", value);
			return this;
		}

		/// <summary>
		/// Param '_leaveClanOnSuccess'.
		/// </summary>
		public LogEventRequest_MIGRATE_CLAN_MASTER Set_leaveClanOnSuccess( long value )
		{
			request.AddNumber("leaveClanOnSuccess", value);
			return this;
		}
	}

	/// <summary>
	/// Sends teamID, teamName, teamDescription, banner and languageCode as strings, and isOpen and
	/// minFame as numbers. Each field is its own setter, so a caller can send only the fields it
	/// sets.
	/// </summary>
	public class LogEventRequest_MODIFY_CLAN_DATA : GSTypedRequest<LogEventRequest_MODIFY_CLAN_DATA,LogEventResponse>
	{
		public LogEventRequest_MODIFY_CLAN_DATA() : base("LogEventRequest")
		{
			request.AddString("eventKey", "MODIFY_CLAN_DATA");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_teamID'.
		/// </summary>
		public LogEventRequest_MODIFY_CLAN_DATA Set_teamID( string value )
		{
			request.AddString("teamID", value);
			return this;
		}

		/// <summary>
		/// Param '_teamName'.
		/// </summary>
		public LogEventRequest_MODIFY_CLAN_DATA Set_teamName( string value )
		{
			request.AddString("teamName", value);
			return this;
		}

		/// <summary>
		/// Param '_teamDescription'.
		/// </summary>
		public LogEventRequest_MODIFY_CLAN_DATA Set_teamDescription( string value )
		{
			request.AddString("teamDescription", value);
			return this;
		}

		/// <summary>
		/// Param '_banner'.
		/// </summary>
		public LogEventRequest_MODIFY_CLAN_DATA Set_banner( string value )
		{
			request.AddString("banner", value);
			return this;
		}

		/// <summary>
		/// Param '_isOpen'.
		/// </summary>
		public LogEventRequest_MODIFY_CLAN_DATA Set_isOpen( long value )
		{
			// IsOpen is typed long, so the caller supplies a number rather than a bool.
			request.AddNumber("isOpen", value);
			return this;
		}

		/// <summary>
		/// Param '_minFame'.
		/// </summary>
		public LogEventRequest_MODIFY_CLAN_DATA Set_minFame( long value )
		{
			request.AddNumber("minFame", value);
			return this;
		}

		/// <summary>
		/// Param '_languageCode'.
		/// </summary>
		public LogEventRequest_MODIFY_CLAN_DATA Set_languageCode( string value )
		{
			request.AddString("languageCode", value);
			return this;
		}
	}

	/// <summary>
	/// Writes upper-case keys: CITY_NAME as a string and SCORE as a number.
	/// </summary>
	public class LogEventRequest_POST_SCORE : GSTypedRequest<LogEventRequest_POST_SCORE,LogEventResponse>
	{
		public LogEventRequest_POST_SCORE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "POST_SCORE");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_CITY_NAME'.
		/// </summary>
		public LogEventRequest_POST_SCORE Set_CITY_NAME( string value )
		{
			request.AddString("CITY_NAME", value);
			return this;
		}

		/// <summary>
		/// Param '_SCORE'.
		/// </summary>
		public LogEventRequest_POST_SCORE Set_SCORE( long value )
		{
			request.AddNumber("SCORE", value);
			return this;
		}
	}

	/// <summary>
	/// Sends batchId alone as a string.
	/// </summary>
	public class LogEventRequest_REPLACE_BATCH_UPLOAD : GSTypedRequest<LogEventRequest_REPLACE_BATCH_UPLOAD,LogEventResponse>
	{
		public LogEventRequest_REPLACE_BATCH_UPLOAD() : base("LogEventRequest")
		{
			request.AddString("eventKey", "REPLACE_BATCH_UPLOAD");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_batchId'.
		/// </summary>
		public LogEventRequest_REPLACE_BATCH_UPLOAD Set_batchId( string value )
		{
			request.AddString("batchId", value);
			return this;
		}
	}

	/// <summary>
	/// Sends sourcePlayerId alone as a string.
	/// </summary>
	public class LogEventRequest_REPLACE_PLAYER_FILES : GSTypedRequest<LogEventRequest_REPLACE_PLAYER_FILES,LogEventResponse>
	{
		public LogEventRequest_REPLACE_PLAYER_FILES() : base("LogEventRequest")
		{
			request.AddString("eventKey", "REPLACE_PLAYER_FILES");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_sourcePlayerId'.
		/// </summary>
		public LogEventRequest_REPLACE_PLAYER_FILES Set_sourcePlayerId( string value )
		{
			request.AddString("sourcePlayerId", value);
			return this;
		}
	}

	/// <summary>
	/// Sends teamId and customMessage as strings, and totalRequested and cooldown as numbers.
	/// Neither number is checked here for zero or sign.
	/// </summary>
	public class LogEventRequest_REQUEST_ORBS : GSTypedRequest<LogEventRequest_REQUEST_ORBS,LogEventResponse>
	{
		public LogEventRequest_REQUEST_ORBS() : base("LogEventRequest")
		{
			request.AddString("eventKey", "REQUEST_ORBS");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_teamId'.
		/// </summary>
		public LogEventRequest_REQUEST_ORBS Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}

		/// <summary>
		/// Param '_customMessage'.
		/// </summary>
		public LogEventRequest_REQUEST_ORBS Set_customMessage( string value )
		{
			request.AddString("customMessage", value);
			return this;
		}

		/// <summary>
		/// Param '_totalRequested'.
		/// </summary>
		public LogEventRequest_REQUEST_ORBS Set_totalRequested( long value )
		{
			request.AddNumber("totalRequested", value);
			return this;
		}

		/// <summary>
		/// Param '_cooldown'.
		/// </summary>
		public LogEventRequest_REQUEST_ORBS Set_cooldown( long value )
		{
			request.AddNumber("cooldown", value);
			return this;
		}
	}

	/// <summary>
	/// DeleteResults is typed long. RETRIEVE_ONGOING_MATCHES below sends its similar
	/// wantToDeleteResults field as a string, so the two fields are not sent in the same form.
	/// </summary>
	public class LogEventRequest_RETRIEVE_MATCH_RESULTS : GSTypedRequest<LogEventRequest_RETRIEVE_MATCH_RESULTS,LogEventResponse>
	{
		public LogEventRequest_RETRIEVE_MATCH_RESULTS() : base("LogEventRequest")
		{
			request.AddString("eventKey", "RETRIEVE_MATCH_RESULTS");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_deleteResults'.
		/// </summary>
		public LogEventRequest_RETRIEVE_MATCH_RESULTS Set_deleteResults( long value )
		{
			request.AddNumber("deleteResults", value);
			return this;
		}
	}

	/// <summary>
	/// Sends wantToDeleteResults as a string. It is passed through unchanged, so a value like "1"
	/// goes out as text.
	/// </summary>
	public class LogEventRequest_RETRIEVE_ONGOING_MATCHES : GSTypedRequest<LogEventRequest_RETRIEVE_ONGOING_MATCHES,LogEventResponse>
	{
		public LogEventRequest_RETRIEVE_ONGOING_MATCHES() : base("LogEventRequest")
		{
			request.AddString("eventKey", "RETRIEVE_ONGOING_MATCHES");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_wantToDeleteResults'.
		/// </summary>
		public LogEventRequest_RETRIEVE_ONGOING_MATCHES Set_wantToDeleteResults( string value )
		{
			request.AddString("wantToDeleteResults", value);
			return this;
		}
	}

	/// <summary>
	/// Sends playerID alone, with upper-case ID.
	/// </summary>
	public class LogEventRequest_RETRIEVE_USER_NAME : GSTypedRequest<LogEventRequest_RETRIEVE_USER_NAME,LogEventResponse>
	{
		public LogEventRequest_RETRIEVE_USER_NAME() : base("LogEventRequest")
		{
			request.AddString("eventKey", "RETRIEVE_USER_NAME");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_playerID'.
		/// </summary>
		public LogEventRequest_RETRIEVE_USER_NAME Set_playerID( string value )
		{
			request.AddString("playerID", value);
			return this;
		}
	}

	/// <summary>
	/// Sends the attacker's and the defender's fields as mirrored sets, plus match-wide fields.
	/// Several numeric-looking stats take strings (CityLevel, Fame, Metalevel,
	/// RemainingLifePercentage, TotalPower), while PlayerPower and CombatPowerMean take longs.
	/// Set_attackerFame("1200") sends the text 1200, whereas Set_attackerFameDiff(35) sends the
	/// number 35.
	/// </summary>
	public class LogEventRequest_SAVE_MATCH_RESULT : GSTypedRequest<LogEventRequest_SAVE_MATCH_RESULT,LogEventResponse>
	{
		public LogEventRequest_SAVE_MATCH_RESULT() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SAVE_MATCH_RESULT");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_attackerId'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_attackerId( string value )
		{
			request.AddString("attackerId", value);
			return this;
		}

		/// <summary>
		/// Param '_attackerCityLevel'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_attackerCityLevel( string value )
		{
			// CityLevel is typed string, so the caller must format the level as text before
			// passing it in.
			request.AddString("attackerCityLevel", value);
			return this;
		}

		/// <summary>
		/// Param '_attackerFame'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_attackerFame( string value )
		{
			request.AddString("attackerFame", value);
			return this;
		}

		/// <summary>
		/// Param '_attackerMetalevel'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_attackerMetalevel( string value )
		{
			request.AddString("attackerMetalevel", value);
			return this;
		}

		/// <summary>
		/// Param '_attackerName'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_attackerName( string value )
		{
			request.AddString("attackerName", value);
			return this;
		}

		/// <summary>
		/// Param '_attackerRemainingLifePercentage'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_attackerRemainingLifePercentage( string value )
		{
			// The percentage is sent as text in whatever format the caller produces. This class
			// does no rounding or scaling.
			request.AddString("attackerRemainingLifePercentage", value);
			return this;
		}

		/// <summary>
		/// Param '_attackerTotalPower'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_attackerTotalPower( string value )
		{
			request.AddString("attackerTotalPower", value);
			return this;
		}

		/// <summary>
		/// Param '_attackerPlayerPower'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_attackerPlayerPower( long value )
		{
			// PlayerPower is typed long and goes out as a number, unlike TotalPower above.
			request.AddNumber("attackerPlayerPower", value);
			return this;
		}

		/// <summary>
		/// Param '_attackerCombatPowerMean'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_attackerCombatPowerMean( long value )
		{
			request.AddNumber("attackerCombatPowerMean", value);
			return this;
		}

		/// <summary>
		/// Param '_defenderId'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_defenderId( string value )
		{
			request.AddString("defenderId", value);
			return this;
		}

		/// <summary>
		/// Param '_defenderCityLevel'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_defenderCityLevel( string value )
		{
			// The defender setters mirror the attacker ones key for key, with the same types.
			request.AddString("defenderCityLevel", value);
			return this;
		}

		/// <summary>
		/// Param '_defenderFame'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_defenderFame( string value )
		{
			request.AddString("defenderFame", value);
			return this;
		}

		/// <summary>
		/// Param '_defenderMetalevel'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_defenderMetalevel( string value )
		{
			request.AddString("defenderMetalevel", value);
			return this;
		}

		/// <summary>
		/// Param '_defenderName'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_defenderName( string value )
		{
			request.AddString("defenderName", value);
			return this;
		}

		/// <summary>
		/// Param '_defenderRemainingLifePercentage'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_defenderRemainingLifePercentage( string value )
		{
			request.AddString("defenderRemainingLifePercentage", value);
			return this;
		}

		/// <summary>
		/// Param '_defenderTotalPower'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_defenderTotalPower( string value )
		{
			request.AddString("defenderTotalPower", value);
			return this;
		}

		/// <summary>
		/// Param '_defenderPlayerPower'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_defenderPlayerPower( long value )
		{
			request.AddNumber("defenderPlayerPower", value);
			return this;
		}

		/// <summary>
		/// Param '_defenderCombatPowerMean'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_defenderCombatPowerMean( long value )
		{
			request.AddNumber("defenderCombatPowerMean", value);
			return this;
		}

		/// <summary>
		/// Param '_revengeTaken'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_revengeTaken( long value )
		{
			// RevengeTaken and rewardClaimed are typed long, so the caller passes numbers for
			// them.
			request.AddNumber("revengeTaken", value);
			return this;
		}

		/// <summary>
		/// Param '_rewardClaimed'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_rewardClaimed( long value )
		{
			request.AddNumber("rewardClaimed", value);
			return this;
		}

		/// <summary>
		/// Param '_uploadId'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_uploadId( string value )
		{
			request.AddString("uploadId", value);
			return this;
		}

		/// <summary>
		/// Param '_eventId'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_eventId( string value )
		{
			request.AddString("eventId", value);
			return this;
		}

		/// <summary>
		/// Param '_winnerId'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_winnerId( string value )
		{
			// WinnerId is a free string. Nothing here checks that it matches the attackerId or the
			// defenderId set on the same instance.
			request.AddString("winnerId", value);
			return this;
		}

		/// <summary>
		/// Param '_ongoingMatchId'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_ongoingMatchId( string value )
		{
			request.AddString("ongoingMatchId", value);
			return this;
		}

		/// <summary>
		/// Param '_gameVersion'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_gameVersion( string value )
		{
			// GameVersion is sent as text and compatibilityVersion as a number. Both can be set on
			// the same request and travel under their own keys.
			request.AddString("gameVersion", value);
			return this;
		}

		/// <summary>
		/// Param '_compatibilityVersion'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_compatibilityVersion( long value )
		{
			request.AddNumber("compatibilityVersion", value);
			return this;
		}

		/// <summary>
		/// Param '_shieldTimeMultiplier'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_shieldTimeMultiplier( string value )
		{
			// ShieldTimeMultiplier is typed string, so a fractional multiplier is formatted by the
			// caller.
			request.AddString("shieldTimeMultiplier", value);
			return this;
		}

		/// <summary>
		/// Param '_matchSnapshotId'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_matchSnapshotId( string value )
		{
			request.AddString("matchSnapshotId", value);
			return this;
		}

		/// <summary>
		/// Param '_matchDifficulty'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_matchDifficulty( string value )
		{
			request.AddString("matchDifficulty", value);
			return this;
		}

		/// <summary>
		/// Param '_attackerFameDiff'.
		/// </summary>
		public LogEventRequest_SAVE_MATCH_RESULT Set_attackerFameDiff( long value )
		{
			// AttackerFameDiff is the only fame field here typed long. Attacker and defender fame
			// themselves go out as strings.
			request.AddNumber("attackerFameDiff", value);
			return this;
		}
	}

	/// <summary>
	/// Sends attackerId, defenderId and matchSnapshotUploadId, all strings.
	/// </summary>
	public class LogEventRequest_SAVE_ONGOING_MATCH : GSTypedRequest<LogEventRequest_SAVE_ONGOING_MATCH,LogEventResponse>
	{
		public LogEventRequest_SAVE_ONGOING_MATCH() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SAVE_ONGOING_MATCH");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_attackerId'.
		/// </summary>
		public LogEventRequest_SAVE_ONGOING_MATCH Set_attackerId( string value )
		{
			request.AddString("attackerId", value);
			return this;
		}

		/// <summary>
		/// Param '_defenderId'.
		/// </summary>
		public LogEventRequest_SAVE_ONGOING_MATCH Set_defenderId( string value )
		{
			request.AddString("defenderId", value);
			return this;
		}

		/// <summary>
		/// Param '_matchSnapshotUploadId'.
		/// </summary>
		public LogEventRequest_SAVE_ONGOING_MATCH Set_matchSnapshotUploadId( string value )
		{
			request.AddString("matchSnapshotUploadId", value);
			return this;
		}
	}

	/// <summary>
	/// Sends gameData as a string and level, fame, prestige, power, progress, cityLevel and
	/// fileSize as numbers. Nothing here derives fileSize from gameData, so the caller must keep
	/// the two consistent itself.
	/// </summary>
	public class LogEventRequest_SAVE_SNAPSHOT : GSTypedRequest<LogEventRequest_SAVE_SNAPSHOT,LogEventResponse>
	{
		public LogEventRequest_SAVE_SNAPSHOT() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SAVE_SNAPSHOT");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_gameData'.
		/// </summary>
		public LogEventRequest_SAVE_SNAPSHOT Set_gameData( string value )
		{
			// The whole game data travels as one string under this key. This class does not
			// encode, compress or split it.
			request.AddString("gameData", value);
			return this;
		}

		/// <summary>
		/// Param '_level'.
		/// </summary>
		public LogEventRequest_SAVE_SNAPSHOT Set_level( long value )
		{
			request.AddNumber("level", value);
			return this;
		}

		/// <summary>
		/// Param '_fame'.
		/// </summary>
		public LogEventRequest_SAVE_SNAPSHOT Set_fame( long value )
		{
			request.AddNumber("fame", value);
			return this;
		}

		/// <summary>
		/// Param '_prestige'.
		/// </summary>
		public LogEventRequest_SAVE_SNAPSHOT Set_prestige( long value )
		{
			request.AddNumber("prestige", value);
			return this;
		}

		/// <summary>
		/// Param '_power'.
		/// </summary>
		public LogEventRequest_SAVE_SNAPSHOT Set_power( long value )
		{
			request.AddNumber("power", value);
			return this;
		}

		/// <summary>
		/// Param '_progress'.
		/// </summary>
		public LogEventRequest_SAVE_SNAPSHOT Set_progress( long value )
		{
			request.AddNumber("progress", value);
			return this;
		}

		/// <summary>
		/// Param '_cityLevel'.
		/// </summary>
		public LogEventRequest_SAVE_SNAPSHOT Set_cityLevel( long value )
		{
			request.AddNumber("cityLevel", value);
			return this;
		}

		/// <summary>
		/// Param '_fileSize'.
		/// </summary>
		public LogEventRequest_SAVE_SNAPSHOT Set_fileSize( long value )
		{
			request.AddNumber("fileSize", value);
			return this;
		}
	}

	/// <summary>
	/// Mixes many strings and numbers with one nested object, multiplayerEvents. Force is typed
	/// string here but long in END_CLAN_WAR and HEARTBEAT.
	/// </summary>
	public class LogEventRequest_SAVE_USER_INFO : GSTypedRequest<LogEventRequest_SAVE_USER_INFO,LogEventResponse>
	{
		public LogEventRequest_SAVE_USER_INFO() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SAVE_USER_INFO");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_fame'.
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_fame( long value )
		{
			request.AddNumber("fame", value);
			return this;
		}

		/// <summary>
		/// Param '_level'.
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_level( long value )
		{
			request.AddNumber("level", value);
			return this;
		}

		/// <summary>
		/// Param '_nationality'.
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_nationality( string value )
		{
			request.AddString("nationality", value);
			return this;
		}

		/// <summary>
		/// Param '_playerPower'.
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_playerPower( long value )
		{
			request.AddNumber("playerPower", value);
			return this;
		}

		/// <summary>
		/// Param '_XP'.
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_XP( long value )
		{
			request.AddNumber("XP", value);
			return this;
		}

		/// <summary>
		/// Param '_deviceName'.
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_deviceName( string value )
		{
			request.AddString("deviceName", value);
			return this;
		}

		/// <summary>
		/// Param '_customUserName'.
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_customUserName( string value )
		{
			request.AddString("customUserName", value);
			return this;
		}

		/// <summary>
		/// Param '_multiplayerEvents'.
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_multiplayerEvents( GSData value )
		{
			// MultiplayerEvents is added with AddObject, so the caller builds the GSData that goes
			// under this key.
			request.AddObject("multiplayerEvents", value);
			return this;
		}

		/// <summary>
		/// Param '_division'.
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_division( long value )
		{
			request.AddNumber("division", value);
			return this;
		}

		/// <summary>
		/// Param '_force'.
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_force( string value )
		{
			// Unlike the numeric force of the clan-war events, this force is sent as text.
			request.AddString("force", value);
			return this;
		}

		/// <summary>
		/// Param '_compatibilityVersion'.
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_compatibilityVersion( long value )
		{
			// CompatibilityVersion is a number while gameVersion is a string, matching the types
			// used in SAVE_MATCH_RESULT.
			request.AddNumber("compatibilityVersion", value);
			return this;
		}

		/// <summary>
		/// Param '_gameDataUploadId'.
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_gameDataUploadId( string value )
		{
			request.AddString("gameDataUploadId", value);
			return this;
		}

		/// <summary>
		/// Param '_gameVersion'.
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_gameVersion( string value )
		{
			request.AddString("gameVersion", value);
			return this;
		}

		/// <summary>
		/// Param '_gladiatorsName'.
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_gladiatorsName( string value )
		{
			request.AddString("gladiatorsName", value);
			return this;
		}

		/// <summary>
		/// Param '_deviceId'.
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_deviceId( string value )
		{
			request.AddString("deviceId", value);
			return this;
		}

		/// <summary>
		/// Param '_manteinancePlayerId'.
		/// </summary>
		public LogEventRequest_SAVE_USER_INFO Set_manteinancePlayerId( string value )
		{
			// The key is written with the exact spelling manteinancePlayerId shown here.
			request.AddString("manteinancePlayerId", value);
			return this;
		}
	}

	/// <summary>
	/// Sends targetPlayerId and gameData as strings, the same numeric stats as SAVE_SNAPSHOT and a
	/// numeric timestamp. It has no fileSize field.
	/// </summary>
	public class LogEventRequest_SEND_RECOVERY_SNAPSHOT : GSTypedRequest<LogEventRequest_SEND_RECOVERY_SNAPSHOT,LogEventResponse>
	{
		public LogEventRequest_SEND_RECOVERY_SNAPSHOT() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SEND_RECOVERY_SNAPSHOT");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_targetPlayerId'.
		/// </summary>
		public LogEventRequest_SEND_RECOVERY_SNAPSHOT Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}

		/// <summary>
		/// Param '_gameData'.
		/// </summary>
		public LogEventRequest_SEND_RECOVERY_SNAPSHOT Set_gameData( string value )
		{
			request.AddString("gameData", value);
			return this;
		}

		/// <summary>
		/// Param '_level'.
		/// </summary>
		public LogEventRequest_SEND_RECOVERY_SNAPSHOT Set_level( long value )
		{
			request.AddNumber("level", value);
			return this;
		}

		/// <summary>
		/// Param '_fame'.
		/// </summary>
		public LogEventRequest_SEND_RECOVERY_SNAPSHOT Set_fame( long value )
		{
			request.AddNumber("fame", value);
			return this;
		}

		/// <summary>
		/// Param '_prestige'.
		/// </summary>
		public LogEventRequest_SEND_RECOVERY_SNAPSHOT Set_prestige( long value )
		{
			request.AddNumber("prestige", value);
			return this;
		}

		/// <summary>
		/// Param '_power'.
		/// </summary>
		public LogEventRequest_SEND_RECOVERY_SNAPSHOT Set_power( long value )
		{
			request.AddNumber("power", value);
			return this;
		}

		/// <summary>
		/// Param '_progress'.
		/// </summary>
		public LogEventRequest_SEND_RECOVERY_SNAPSHOT Set_progress( long value )
		{
			request.AddNumber("progress", value);
			return this;
		}

		/// <summary>
		/// Param '_cityLevel'.
		/// </summary>
		public LogEventRequest_SEND_RECOVERY_SNAPSHOT Set_cityLevel( long value )
		{
			request.AddNumber("cityLevel", value);
			return this;
		}

		/// <summary>
		/// Param '_timestamp'.
		/// </summary>
		public LogEventRequest_SEND_RECOVERY_SNAPSHOT Set_timestamp( long value )
		{
			// The timestamp is a plain number supplied by the caller. This class does not fill it
			// from the clock.
			request.AddNumber("timestamp", value);
			return this;
		}
	}

	/// <summary>
	/// Sends teamId, targetPlayerId and role, all as strings. Role is free text and is not checked
	/// against any list here.
	/// </summary>
	public class LogEventRequest_SET_CLAN_ROLE : GSTypedRequest<LogEventRequest_SET_CLAN_ROLE,LogEventResponse>
	{
		public LogEventRequest_SET_CLAN_ROLE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SET_CLAN_ROLE");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_teamId'.
		/// </summary>
		public LogEventRequest_SET_CLAN_ROLE Set_teamId( string value )
		{
			request.AddString("teamId", value);
			return this;
		}

		/// <summary>
		/// Param '_targetPlayerId'.
		/// </summary>
		public LogEventRequest_SET_CLAN_ROLE Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}

		/// <summary>
		/// Param '_role'.
		/// </summary>
		public LogEventRequest_SET_CLAN_ROLE Set_role( string value )
		{
			request.AddString("role", value);
			return this;
		}
	}

	/// <summary>
	/// Sends collectionName and entryId as strings and body as a GSData object. These are the same
	/// keys as GET_COLLECTION_ENTRY, plus the body.
	/// </summary>
	public class LogEventRequest_SET_COLLECTION_ENTRY : GSTypedRequest<LogEventRequest_SET_COLLECTION_ENTRY,LogEventResponse>
	{
		public LogEventRequest_SET_COLLECTION_ENTRY() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SET_COLLECTION_ENTRY");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_collectionName'.
		/// </summary>
		public LogEventRequest_SET_COLLECTION_ENTRY Set_collectionName( string value )
		{
			request.AddString("collectionName", value);
			return this;
		}

		/// <summary>
		/// Param '_entryId'.
		/// </summary>
		public LogEventRequest_SET_COLLECTION_ENTRY Set_entryId( string value )
		{
			request.AddString("entryId", value);
			return this;
		}

		/// <summary>
		/// Param '_body'.
		/// </summary>
		public LogEventRequest_SET_COLLECTION_ENTRY Set_body( GSData value )
		{
			// The body is whatever GSData the caller built, placed under the body key without
			// inspection.
			request.AddObject("body", value);
			return this;
		}
	}

	/// <summary>
	/// Sends type as a string and version and autoIncrement as numbers. AutoIncrement is typed
	/// long, so the caller passes a number rather than a bool.
	/// </summary>
	public class LogEventRequest_SET_DATA_VERSION : GSTypedRequest<LogEventRequest_SET_DATA_VERSION,LogEventResponse>
	{
		public LogEventRequest_SET_DATA_VERSION() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SET_DATA_VERSION");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_type'.
		/// </summary>
		public LogEventRequest_SET_DATA_VERSION Set_type( string value )
		{
			request.AddString("type", value);
			return this;
		}

		/// <summary>
		/// Param '_version'.
		/// </summary>
		public LogEventRequest_SET_DATA_VERSION Set_version( long value )
		{
			request.AddNumber("version", value);
			return this;
		}

		/// <summary>
		/// Param '_autoIncrement'.
		/// </summary>
		public LogEventRequest_SET_DATA_VERSION Set_autoIncrement( long value )
		{
			request.AddNumber("autoIncrement", value);
			return this;
		}
	}

	/// <summary>
	/// Sends forcedUpdate and gameVersion, both as strings. ForcedUpdate therefore goes out as
	/// text, not as a number.
	/// </summary>
	public class LogEventRequest_SET_FORCE_UPDATE : GSTypedRequest<LogEventRequest_SET_FORCE_UPDATE,LogEventResponse>
	{
		public LogEventRequest_SET_FORCE_UPDATE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SET_FORCE_UPDATE");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_forcedUpdate'.
		/// </summary>
		public LogEventRequest_SET_FORCE_UPDATE Set_forcedUpdate( string value )
		{
			request.AddString("forcedUpdate", value);
			return this;
		}

		/// <summary>
		/// Param '_gameVersion'.
		/// </summary>
		public LogEventRequest_SET_FORCE_UPDATE Set_gameVersion( string value )
		{
			request.AddString("gameVersion", value);
			return this;
		}
	}

	/// <summary>
	/// Sends messageId and type as strings, and seen, consumed, deleted and timestamp as numbers.
	/// The three state fields are separate setters, so a caller can send any subset of them.
	/// </summary>
	public class LogEventRequest_SET_IMPORTANT_MESSAGE_STATE : GSTypedRequest<LogEventRequest_SET_IMPORTANT_MESSAGE_STATE,LogEventResponse>
	{
		public LogEventRequest_SET_IMPORTANT_MESSAGE_STATE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SET_IMPORTANT_MESSAGE_STATE");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_messageId'.
		/// </summary>
		public LogEventRequest_SET_IMPORTANT_MESSAGE_STATE Set_messageId( string value )
		{
			request.AddString("messageId", value);
			return this;
		}

		/// <summary>
		/// Param '_seen'.
		/// </summary>
		public LogEventRequest_SET_IMPORTANT_MESSAGE_STATE Set_seen( long value )
		{
			request.AddNumber("seen", value);
			return this;
		}

		/// <summary>
		/// Param '_consumed'.
		/// </summary>
		public LogEventRequest_SET_IMPORTANT_MESSAGE_STATE Set_consumed( long value )
		{
			request.AddNumber("consumed", value);
			return this;
		}

		/// <summary>
		/// Param '_deleted'.
		/// </summary>
		public LogEventRequest_SET_IMPORTANT_MESSAGE_STATE Set_deleted( long value )
		{
			request.AddNumber("deleted", value);
			return this;
		}

		/// <summary>
		/// Param '_timestamp'.
		/// </summary>
		public LogEventRequest_SET_IMPORTANT_MESSAGE_STATE Set_timestamp( long value )
		{
			request.AddNumber("timestamp", value);
			return this;
		}

		/// <summary>
		/// Param '_type'.
		/// </summary>
		public LogEventRequest_SET_IMPORTANT_MESSAGE_STATE Set_type( string value )
		{
			request.AddString("type", value);
			return this;
		}
	}

	/// <summary>
	/// Sends playerID as a string, and maintenanceActivated and resetForce as numbers.
	/// </summary>
	public class LogEventRequest_SET_MAINTENANCE_MODE : GSTypedRequest<LogEventRequest_SET_MAINTENANCE_MODE,LogEventResponse>
	{
		public LogEventRequest_SET_MAINTENANCE_MODE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SET_MAINTENANCE_MODE");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_playerID'.
		/// </summary>
		public LogEventRequest_SET_MAINTENANCE_MODE Set_playerID( string value )
		{
			request.AddString("playerID", value);
			return this;
		}

		/// <summary>
		/// Param '_maintenanceActivated'.
		/// </summary>
		public LogEventRequest_SET_MAINTENANCE_MODE Set_maintenanceActivated( long value )
		{
			request.AddNumber("maintenanceActivated", value);
			return this;
		}

		/// <summary>
		/// Param '_resetForce'.
		/// </summary>
		public LogEventRequest_SET_MAINTENANCE_MODE Set_resetForce( long value )
		{
			request.AddNumber("resetForce", value);
			return this;
		}
	}

	/// <summary>
	/// Sends key as a string and state as a number. This is the write side of the key read by
	/// GET_PUSH_MESSAGE_FLAG.
	/// </summary>
	public class LogEventRequest_SET_PUSH_MESSAGE_FLAG : GSTypedRequest<LogEventRequest_SET_PUSH_MESSAGE_FLAG,LogEventResponse>
	{
		public LogEventRequest_SET_PUSH_MESSAGE_FLAG() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SET_PUSH_MESSAGE_FLAG");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_key'.
		/// </summary>
		public LogEventRequest_SET_PUSH_MESSAGE_FLAG Set_key( string value )
		{
			request.AddString("key", value);
			return this;
		}

		/// <summary>
		/// Param '_state'.
		/// </summary>
		public LogEventRequest_SET_PUSH_MESSAGE_FLAG Set_state( long value )
		{
			request.AddNumber("state", value);
			return this;
		}
	}

	/// <summary>
	/// Sends targetPlayerID, banReasonKey and banTypeKey as strings, and banned and minutes as
	/// numbers. Minutes is sent as given, with no bound here.
	/// </summary>
	public class LogEventRequest_SET_USER_BAN : GSTypedRequest<LogEventRequest_SET_USER_BAN,LogEventResponse>
	{
		public LogEventRequest_SET_USER_BAN() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SET_USER_BAN");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_targetPlayerID'.
		/// </summary>
		public LogEventRequest_SET_USER_BAN Set_targetPlayerID( string value )
		{
			request.AddString("targetPlayerID", value);
			return this;
		}

		/// <summary>
		/// Param '_banned'.
		/// </summary>
		public LogEventRequest_SET_USER_BAN Set_banned( long value )
		{
			request.AddNumber("banned", value);
			return this;
		}

		/// <summary>
		/// Param '_minutes'.
		/// </summary>
		public LogEventRequest_SET_USER_BAN Set_minutes( long value )
		{
			request.AddNumber("minutes", value);
			return this;
		}

		/// <summary>
		/// Param '_banReasonKey'.
		/// </summary>
		public LogEventRequest_SET_USER_BAN Set_banReasonKey( string value )
		{
			request.AddString("banReasonKey", value);
			return this;
		}

		/// <summary>
		/// Param '_banTypeKey'.
		/// </summary>
		public LogEventRequest_SET_USER_BAN Set_banTypeKey( string value )
		{
			request.AddString("banTypeKey", value);
			return this;
		}
	}

	/// <summary>
	/// Hours is typed string, so a whole or fractional hour count is formatted by the caller.
	/// TargetPlayerId is also a string.
	/// </summary>
	public class LogEventRequest_SUBTRACT_SHIELD : GSTypedRequest<LogEventRequest_SUBTRACT_SHIELD,LogEventResponse>
	{
		public LogEventRequest_SUBTRACT_SHIELD() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SUBTRACT_SHIELD");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_hours'.
		/// </summary>
		public LogEventRequest_SUBTRACT_SHIELD Set_hours( string value )
		{
			request.AddString("hours", value);
			return this;
		}

		/// <summary>
		/// Param '_targetPlayerId'.
		/// </summary>
		public LogEventRequest_SUBTRACT_SHIELD Set_targetPlayerId( string value )
		{
			request.AddString("targetPlayerId", value);
			return this;
		}
	}

	/// <summary>
	/// No setters. The request is just its eventKey.
	/// </summary>
	public class LogEventRequest_TEST_EVENT : GSTypedRequest<LogEventRequest_TEST_EVENT,LogEventResponse>
	{
		public LogEventRequest_TEST_EVENT() : base("LogEventRequest")
		{
			request.AddString("eventKey", "TEST_EVENT");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}
	}

	/// <summary>
	/// Sends ongoingMatchId and combatSimulationDataJson, both strings. The JSON must already be
	/// serialised by the caller, because this class sends the text unchanged.
	/// </summary>
	public class LogEventRequest_UPDATE_ONGOING_MATCH_SIMULATION_DATA : GSTypedRequest<LogEventRequest_UPDATE_ONGOING_MATCH_SIMULATION_DATA,LogEventResponse>
	{
		public LogEventRequest_UPDATE_ONGOING_MATCH_SIMULATION_DATA() : base("LogEventRequest")
		{
			request.AddString("eventKey", "UPDATE_ONGOING_MATCH_SIMULATION_DATA");
		}

		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response as GSData);
		}

		/// <summary>
		/// Param '_ongoingMatchId'.
		/// </summary>
		public LogEventRequest_UPDATE_ONGOING_MATCH_SIMULATION_DATA Set_ongoingMatchId( string value )
		{
			request.AddString("ongoingMatchId", value);
			return this;
		}

		/// <summary>
		/// Param '_combatSimulationDataJson'.
		/// </summary>
		public LogEventRequest_UPDATE_ONGOING_MATCH_SIMULATION_DATA Set_combatSimulationDataJson( string value )
		{
			request.AddString("combatSimulationDataJson", value);
			return this;
		}
	}

	/// <summary>
	/// Reads the CLAN_RANKING leaderboard; the short code is fixed here like the event keys above.
	/// </summary>
	public class LeaderboardDataRequest_CLAN_RANKING : GSTypedRequest<LeaderboardDataRequest_CLAN_RANKING,LeaderboardDataResponse_CLAN_RANKING>
	{
		/// <summary>
		/// This is the only constructor here that passes LeaderboardDataRequest to the base instead
		/// of LogEventRequest. It therefore sends no eventKey.
		/// </summary>
		public LeaderboardDataRequest_CLAN_RANKING() : base("LeaderboardDataRequest")
		{
			// The short code is fixed, so this class can only ever read CLAN_RANKING. For other
			// boards, GET_LAST_LEADERBOARD takes the short code from the caller.
			request.AddString("leaderboardShortCode", "CLAN_RANKING");
		}

		/// <summary>
		/// Wraps the reply in the CLAN_RANKING response subclass, with the same as cast as the
		/// other requests. A reply that is not a GSData gives null.
		/// </summary>
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LeaderboardDataResponse_CLAN_RANKING(response as GSData);
		}

		/// <summary>
		/// The maximum number of entries to return.
		/// </summary>
		public LeaderboardDataRequest_CLAN_RANKING SetEntryCount( long entryCount )
		{
			// Its name has no underscore, unlike the Set_ setters above. It still chains the same
			// way, writing entryCount as a number and returning this instance.
			request.AddNumber("entryCount", entryCount);
			return this;
		}
	}
}

namespace GameSparks.Api.Responses{
	/// <summary>
	/// Response to LeaderboardDataRequest_CLAN_RANKING; the entries are read from BaseData ("data").
	/// </summary>
	public class LeaderboardDataResponse_CLAN_RANKING : LeaderboardDataResponse
	{
		/// <summary>
		/// Passes the data straight to LeaderboardDataResponse and adds no members. This type
		/// exists so the request above has its own response type argument.
		/// </summary>
		public LeaderboardDataResponse_CLAN_RANKING(GSData data) : base(data)
		{
		}
	}
}
