// Stand-in for the GameSparks SDK's GS (the service connection). The game's server is not rebuilt:
// GS.Available is false unless a request handler is set (GS.RequestHandler, stand-in only, set by
// tests; the project ships none). A sent request answers on a later frame through its callback: with
// no handler an error response ({"error": {"message": "unavailable"}}), else the handler's answer.
// Tests deliver server messages to the static listeners with GS.DeliverMessage (stand-in only).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameSparks.Core
{
    public static class GS
    {
        private static Func<GSRequestData, GSData> requestHandler;
        private static bool disconnected;
        private static bool platformStarted;
        private static GSDispatcher dispatcher;

        static GS()
        {
            // A reset of the engine (between tests) drops pending answers and the connection state; the handler stays.
            EngineLoop.OnReset += () =>
            {
                dispatcher = null;
                disconnected = false;
                platformStarted = false;
                Authenticated = false;
            };
        }

        /// <summary>Stand-in only: answers each request's data ("@class" and attributes) with the response data. Tests set it.</summary>
        public static Func<GSRequestData, GSData> RequestHandler
        {
            get { return requestHandler; }
            set
            {
                bool wasAvailable = Available;
                requestHandler = value;
                if (platformStarted && wasAvailable != Available)
                {
                    NotifyAvailable(Available);
                }
            }
        }

        public static Action<bool> GameSparksAvailable { get; set; }

        /// <summary>Called with the player id after a successful sign-in.</summary>
        public static Action<string> GameSparksAuthenticated { get; set; }

        public static bool Available
        {
            get { return requestHandler != null && !disconnected; }
        }

        public static bool Authenticated { get; private set; }

        /// <summary>The platform started (DefaultPlatform.Init; again after a Disconnect, which connects afresh): tells the
        /// listeners whether the service is there.</summary>
        internal static void StartPlatform()
        {
            platformStarted = true;
            disconnected = false;
            if (Available)
            {
                NotifyAvailable(true);
            }
        }

        private static void NotifyAvailable(bool _available)
        {
            Enqueue(() =>
            {
                if (GameSparksAvailable != null)
                {
                    GameSparksAvailable(_available);
                }
            });
        }

        /// <summary>Forgets the signed-in player and connects afresh.</summary>
        public static void Reset()
        {
            Authenticated = false;
            disconnected = false;
        }

        public static void Disconnect()
        {
            bool wasAvailable = Available;
            disconnected = true;
            Authenticated = false;
            if (wasAvailable && GameSparksAvailable != null)
            {
                GameSparksAvailable(false);
            }
        }

        public static void Send(GSRequest _request)
        {
            GSData answer;
            if (!Available)
            {
                answer = ErrorData("unavailable");
            }
            else
            {
                GSRequestData sent = new GSRequestData((IDictionary<string, object>)GSJson.Copy(_request.data));
                answer = requestHandler(sent) ?? ErrorData("timeout");
            }
            string requestClass = _request.data.GetString("@class") ?? string.Empty;
            Dictionary<string, object> responseData = GSJson.Nest(answer.BaseData);
            if (!responseData.ContainsKey("@class"))
            {
                responseData["@class"] = requestClass.EndsWith("Request") ? requestClass.Substring(0, requestClass.Length - "Request".Length) + "Response" : requestClass;
            }
            GSObject response = new GSObject(responseData);
            Action<GSObject> callback = _request.callback;
            Enqueue(() =>
            {
                if (!response.ContainsKey("error") && IsSignIn(requestClass))
                {
                    Authenticated = true;
                    if (GameSparksAuthenticated != null)
                    {
                        GameSparksAuthenticated(response.GetString("userId"));
                    }
                }
                if (callback != null)
                {
                    callback(response);
                }
            });
        }

        /// <summary>Stand-in only: delivers a server message (its "@class", e.g. ".ScriptMessage" with "extCode",
        /// ".TeamChatMessage", ".UploadCompleteMessage") to the static listeners of its message class.</summary>
        public static void DeliverMessage(GSData _message)
        {
            GameSparks.Api.Messages.GSMessage message = GameSparks.Api.Messages.GSMessage.Create(_message);
            if (message != null)
            {
                message.NotifyListeners();
            }
        }

        private static bool IsSignIn(string _requestClass)
        {
            return _requestClass == ".AuthenticationRequest" || _requestClass == ".DeviceAuthenticationRequest"
                || _requestClass == ".FacebookConnectRequest" || _requestClass == ".RegistrationRequest";
        }

        private static GSData ErrorData(string _message)
        {
            Dictionary<string, object> error = new Dictionary<string, object>();
            error["message"] = _message;
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["error"] = error;
            return new GSData(data);
        }

        private static void Enqueue(Action _action)
        {
            if (dispatcher == null)
            {
                GameObject go = new GameObject("[GameSparks]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                dispatcher = go.AddComponent<GSDispatcher>();
            }
            dispatcher.queue.Add(_action);
        }
    }

    /// <summary>Hands the answers to their callbacks on the next frame, as a network answer would come.</summary>
    public class GSDispatcher : MonoBehaviour
    {
        internal readonly List<Action> queue = new List<Action>();

        private void Update()
        {
            Action[] pending = this.queue.ToArray();
            this.queue.Clear();
            foreach (Action action in pending)
            {
                action();
            }
        }
    }
}
