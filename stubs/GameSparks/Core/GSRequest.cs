// Stand-in for the GameSparks SDK's GSRequest (a request's data plus its callback), GSTypedRequest (the
// base of the typed and generated requests) and GSTypedResponse (a response read through its data).
// Sending goes through GS.Send, which answers through the callback on a later frame.
using System;
using System.Collections.Generic;

namespace GameSparks.Core
{
    public class GSRequest
    {
        internal readonly GSRequestData data;
        internal Action<GSObject> callback;

        /// <summary>A request of the given type ("@class" is "." + type).</summary>
        public GSRequest(string _requestType)
        {
            this.data = new GSRequestData();
            this.data.AddString("@class", "." + _requestType);
        }

        /// <summary>A request built by hand: the data carries its own "@class".</summary>
        public GSRequest(IDictionary<string, object> _data)
        {
            this.data = new GSRequestData(_data);
        }

        public void AddString(string _key, string _value)
        {
            this.data.AddString(_key, _value);
        }

        public void AddNumber(string _key, long _value)
        {
            this.data.AddNumber(_key, _value);
        }

        public void AddBoolean(string _key, bool _value)
        {
            this.data.AddBoolean(_key, _value);
        }

        public void AddObject(string _key, GSData _value)
        {
            this.data.AddObject(_key, _value);
        }

        public void SetCallback(Action<GSObject> _callback)
        {
            this.callback = _callback;
        }
    }

    public abstract class GSTypedRequest<RequestType, ResponseType> where ResponseType : GSTypedResponse
    {
        protected GSRequest request;

        public GSTypedRequest(string _requestType)
        {
            this.request = new GSRequest(_requestType);
        }

        /// <summary>Wraps the raw answer in the typed response the callback expects.</summary>
        protected abstract GSTypedResponse BuildResponse(GSObject _response);

        public RequestType SetScriptData(GSRequestData _scriptData)
        {
            this.request.AddObject("scriptData", _scriptData);
            return (RequestType)(object)this;
        }

        /// <summary>Sends the request; the callback gets the answer (an error response when the service is unavailable).</summary>
        public void Send(Action<ResponseType> _callback)
        {
            this.request.SetCallback(response =>
            {
                if (_callback != null)
                {
                    _callback((ResponseType)this.BuildResponse(response));
                }
            });
            GS.Send(this.request);
        }
    }

    public class GSTypedResponse
    {
        protected GSData response;

        public GSTypedResponse(GSData _response)
        {
            this.response = _response ?? new GSData();
        }

        public GSData BaseData
        {
            get { return this.response; }
        }

        public bool HasErrors
        {
            get { return this.response.ContainsKey("error"); }
        }

        public GSData Errors
        {
            get { return this.response.GetGSData("error"); }
        }

        public GSData ScriptData
        {
            get { return this.response.GetGSData("scriptData"); }
        }

        public string JSONString
        {
            get { return this.response.JSON; }
        }

        public IDictionary<string, object> JSONData
        {
            get { return this.response.JSONData; }
        }
    }
}
