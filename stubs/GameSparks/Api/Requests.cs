// Stand-in for the GameSparks SDK's built-in requests the game sends (sign-in, registration, log
// events, properties, uploads, teams and team chat, push, social, messages). Each builds its real
// request data ("@class" plus the attributes its setters set) and is answered through GS.Send.
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    /// <summary>
    /// Typed request builders that each pass their request name to the base class, write attributes
    /// into the request data through chained setters, and wrap the reply in the matching response
    /// type.
    /// </summary>
    public class AuthenticationRequest : GSTypedRequest<AuthenticationRequest, AuthenticationResponse>
    {
        public AuthenticationRequest() : base("AuthenticationRequest") { }

        protected override GSTypedResponse BuildResponse(GSObject _response) { return new AuthenticationResponse(_response); }

        public AuthenticationRequest SetUserName(string _userName) { this.request.AddString("userName", _userName); return this; }

        public AuthenticationRequest SetPassword(string _password) { this.request.AddString("password", _password); return this; }
    }

    public class RegistrationRequest : GSTypedRequest<RegistrationRequest, RegistrationResponse>
    {
        public RegistrationRequest() : base("RegistrationRequest") { }

        protected override GSTypedResponse BuildResponse(GSObject _response) { return new RegistrationResponse(_response); }

        public RegistrationRequest SetUserName(string _userName) { this.request.AddString("userName", _userName); return this; }

        public RegistrationRequest SetDisplayName(string _displayName) { this.request.AddString("displayName", _displayName); return this; }

        public RegistrationRequest SetPassword(string _password) { this.request.AddString("password", _password); return this; }
    }

    public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
    {
        public FacebookConnectRequest() : base("FacebookConnectRequest") { }

        protected override GSTypedResponse BuildResponse(GSObject _response) { return new AuthenticationResponse(_response); }

        public FacebookConnectRequest SetAccessToken(string _accessToken) { this.request.AddString("accessToken", _accessToken); return this; }

        public FacebookConnectRequest SetSwitchIfPossible(bool _switchIfPossible) { this.request.AddBoolean("switchIfPossible", _switchIfPossible); return this; }

        public FacebookConnectRequest SetDoNotLinkToCurrentPlayer(bool _doNotLink) { this.request.AddBoolean("doNotLinkToCurrentPlayer", _doNotLink); return this; }
    }

    public class SocialDisconnectRequest : GSTypedRequest<SocialDisconnectRequest, SocialDisconnectResponse>
    {
        public SocialDisconnectRequest() : base("SocialDisconnectRequest") { }

        protected override GSTypedResponse BuildResponse(GSObject _response) { return new SocialDisconnectResponse(_response); }

        public SocialDisconnectRequest SetSystemId(string _systemId) { this.request.AddString("systemId", _systemId); return this; }
    }

    public class PushRegistrationRequest : GSTypedRequest<PushRegistrationRequest, PushRegistrationResponse>
    {
        public PushRegistrationRequest() : base("PushRegistrationRequest") { }

        protected override GSTypedResponse BuildResponse(GSObject _response) { return new PushRegistrationResponse(_response); }

        public PushRegistrationRequest SetPushId(string _pushId) { this.request.AddString("pushId", _pushId); return this; }
    }

    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        public LogEventRequest() : base("LogEventRequest") { }

        protected override GSTypedResponse BuildResponse(GSObject _response) { return new LogEventResponse(_response); }

        public LogEventRequest SetEventKey(string _eventKey) { this.request.AddString("eventKey", _eventKey); return this; }

        /// <summary>
        /// In this stub an event attribute can only be a string or a long; the GameSparks SDK also
        /// accepts other value types here, such as GSData.
        /// </summary>
        public LogEventRequest SetEventAttribute(string _attribute, string _value) { this.request.AddString(_attribute, _value); return this; }

        public LogEventRequest SetEventAttribute(string _attribute, long _value) { this.request.AddNumber(_attribute, _value); return this; }
    }

    public class GetPropertyRequest : GSTypedRequest<GetPropertyRequest, GetPropertyResponse>
    {
        public GetPropertyRequest() : base("GetPropertyRequest") { }

        protected override GSTypedResponse BuildResponse(GSObject _response) { return new GetPropertyResponse(_response); }

        public GetPropertyRequest SetPropertyShortCode(string _shortCode) { this.request.AddString("propertyShortCode", _shortCode); return this; }
    }

    public class GetUploadUrlRequest : GSTypedRequest<GetUploadUrlRequest, UploadUrlResponse>
    {
        public GetUploadUrlRequest() : base("GetUploadUrlRequest") { }

        protected override GSTypedResponse BuildResponse(GSObject _response) { return new UploadUrlResponse(_response); }

        public GetUploadUrlRequest SetUploadData(GSRequestData _uploadData) { this.request.AddObject("uploadData", _uploadData); return this; }
    }

    public class GetUploadedRequest : GSTypedRequest<GetUploadedRequest, GetUploadedResponse>
    {
        public GetUploadedRequest() : base("GetUploadedRequest") { }

        protected override GSTypedResponse BuildResponse(GSObject _response) { return new GetUploadedResponse(_response); }

        public GetUploadedRequest SetUploadId(string _uploadId) { this.request.AddString("uploadId", _uploadId); return this; }
    }

    public class DismissMessageRequest : GSTypedRequest<DismissMessageRequest, DismissMessageResponse>
    {
        public DismissMessageRequest() : base("DismissMessageRequest") { }

        protected override GSTypedResponse BuildResponse(GSObject _response) { return new DismissMessageResponse(_response); }

        public DismissMessageRequest SetMessageId(string _messageId) { this.request.AddString("messageId", _messageId); return this; }
    }

    public class CreateTeamRequest : GSTypedRequest<CreateTeamRequest, CreateTeamResponse>
    {
        public CreateTeamRequest() : base("CreateTeamRequest") { }

        protected override GSTypedResponse BuildResponse(GSObject _response) { return new CreateTeamResponse(_response); }

        public CreateTeamRequest SetTeamName(string _teamName) { this.request.AddString("teamName", _teamName); return this; }

        public CreateTeamRequest SetTeamType(string _teamType) { this.request.AddString("teamType", _teamType); return this; }
    }

    public class JoinTeamRequest : GSTypedRequest<JoinTeamRequest, JoinTeamResponse>
    {
        public JoinTeamRequest() : base("JoinTeamRequest") { }

        protected override GSTypedResponse BuildResponse(GSObject _response) { return new JoinTeamResponse(_response); }

        public JoinTeamRequest SetTeamId(string _teamId) { this.request.AddString("teamId", _teamId); return this; }

        public JoinTeamRequest SetTeamType(string _teamType) { this.request.AddString("teamType", _teamType); return this; }
    }

    public class LeaveTeamRequest : GSTypedRequest<LeaveTeamRequest, LeaveTeamResponse>
    {
        public LeaveTeamRequest() : base("LeaveTeamRequest") { }

        protected override GSTypedResponse BuildResponse(GSObject _response) { return new LeaveTeamResponse(_response); }

        public LeaveTeamRequest SetTeamId(string _teamId) { this.request.AddString("teamId", _teamId); return this; }

        public LeaveTeamRequest SetTeamType(string _teamType) { this.request.AddString("teamType", _teamType); return this; }
    }

    public class DropTeamRequest : GSTypedRequest<DropTeamRequest, DropTeamResponse>
    {
        public DropTeamRequest() : base("DropTeamRequest") { }

        protected override GSTypedResponse BuildResponse(GSObject _response) { return new DropTeamResponse(_response); }

        public DropTeamRequest SetTeamId(string _teamId) { this.request.AddString("teamId", _teamId); return this; }

        public DropTeamRequest SetTeamType(string _teamType) { this.request.AddString("teamType", _teamType); return this; }
    }

    public class GetTeamRequest : GSTypedRequest<GetTeamRequest, GetTeamResponse>
    {
        public GetTeamRequest() : base("GetTeamRequest") { }

        protected override GSTypedResponse BuildResponse(GSObject _response) { return new GetTeamResponse(_response); }

        public GetTeamRequest SetTeamId(string _teamId) { this.request.AddString("teamId", _teamId); return this; }

        public GetTeamRequest SetTeamType(string _teamType) { this.request.AddString("teamType", _teamType); return this; }
    }

    public class ListTeamChatRequest : GSTypedRequest<ListTeamChatRequest, ListTeamChatResponse>
    {
        public ListTeamChatRequest() : base("ListTeamChatRequest") { }

        protected override GSTypedResponse BuildResponse(GSObject _response) { return new ListTeamChatResponse(_response); }

        public ListTeamChatRequest SetTeamId(string _teamId) { this.request.AddString("teamId", _teamId); return this; }

        public ListTeamChatRequest SetTeamType(string _teamType) { this.request.AddString("teamType", _teamType); return this; }

        public ListTeamChatRequest SetEntryCount(long _entryCount) { this.request.AddNumber("entryCount", _entryCount); return this; }
    }

    public class SendTeamChatMessageRequest : GSTypedRequest<SendTeamChatMessageRequest, SendTeamChatMessageResponse>
    {
        public SendTeamChatMessageRequest() : base("SendTeamChatMessageRequest") { }

        protected override GSTypedResponse BuildResponse(GSObject _response) { return new SendTeamChatMessageResponse(_response); }

        public SendTeamChatMessageRequest SetTeamId(string _teamId) { this.request.AddString("teamId", _teamId); return this; }

        public SendTeamChatMessageRequest SetTeamType(string _teamType) { this.request.AddString("teamType", _teamType); return this; }

        public SendTeamChatMessageRequest SetMessage(string _message) { this.request.AddString("message", _message); return this; }
    }
}
