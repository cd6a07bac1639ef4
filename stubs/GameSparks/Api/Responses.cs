// Stand-in for the GameSparks SDK's responses the game reads: typed views over the answer's data
// (errors under "error", script data under "scriptData", plus each response's own fields).
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class AuthenticationResponse : GSTypedResponse
    {
        public AuthenticationResponse(GSData _data) : base(_data) { }

        /// <summary>
        /// The SDK's AuthenticationResponse also offers AuthToken, DisplayName, NewPlayer and
        /// SwitchSummary; this stub reads only userId.
        /// </summary>
        public string UserId { get { return this.response.GetString("userId"); } }
    }

    /// <summary>The sign-in answer as the game keeps it (built from any sign-in response's data).</summary>
    public class ServerTimedAuthenticationResponse : AuthenticationResponse
    {
        public ServerTimedAuthenticationResponse(GSData _data) : base(_data) { }
    }

    public class RegistrationResponse : GSTypedResponse
    {
        public RegistrationResponse(GSData _data) : base(_data) { }

        /// <summary>
        /// The SDK's RegistrationResponse also offers AuthToken, DisplayName and NewPlayer; this
        /// stub reads only userId.
        /// </summary>
        public string UserId { get { return this.response.GetString("userId"); } }
    }

    public class SocialDisconnectResponse : GSTypedResponse
    {
        public SocialDisconnectResponse(GSData _data) : base(_data) { }
    }

    public class PushRegistrationResponse : GSTypedResponse
    {
        public PushRegistrationResponse(GSData _data) : base(_data) { }
    }

    public class LogEventResponse : GSTypedResponse
    {
        public LogEventResponse(GSData _data) : base(_data) { }
    }

    public class LogChallengeEventResponse : GSTypedResponse
    {
        public LogChallengeEventResponse(GSData _data) : base(_data) { }
    }

    /// <summary>Base of the game's generated leaderboard responses; entries under "data".</summary>
    public class LeaderboardDataResponse : GSTypedResponse
    {
        public LeaderboardDataResponse(GSData _data) : base(_data) { }
    }

    public class GetPropertyResponse : GSTypedResponse
    {
        public GetPropertyResponse(GSData _data) : base(_data) { }

        public GSData Property { get { return this.response.GetGSData("property"); } }
    }

    public class UploadUrlResponse : GSTypedResponse
    {
        public UploadUrlResponse(GSData _data) : base(_data) { }

        public string Url { get { return this.response.GetString("url"); } }
    }

    public class GetUploadedResponse : GSTypedResponse
    {
        public GetUploadedResponse(GSData _data) : base(_data) { }

        public string Url { get { return this.response.GetString("url"); } }
    }

    public class DismissMessageResponse : GSTypedResponse
    {
        public DismissMessageResponse(GSData _data) : base(_data) { }
    }

    public class CreateTeamResponse : GSTypedResponse
    {
        public CreateTeamResponse(GSData _data) : base(_data) { }

        public string TeamId { get { return this.response.GetString("teamId"); } }
    }

    public class JoinTeamResponse : GSTypedResponse
    {
        public JoinTeamResponse(GSData _data) : base(_data) { }
    }

    public class LeaveTeamResponse : GSTypedResponse
    {
        public LeaveTeamResponse(GSData _data) : base(_data) { }
    }

    public class DropTeamResponse : GSTypedResponse
    {
        public DropTeamResponse(GSData _data) : base(_data) { }
    }

    public class GetTeamResponse : GSTypedResponse
    {
        public GetTeamResponse(GSData _data) : base(_data) { }
    }

    public class ListTeamChatResponse : GSTypedResponse
    {
        public ListTeamChatResponse(GSData _data) : base(_data) { }
    }

    public class SendTeamChatMessageResponse : GSTypedResponse
    {
        public SendTeamChatMessageResponse(GSData _data) : base(_data) { }
    }
}
