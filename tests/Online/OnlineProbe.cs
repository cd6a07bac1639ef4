using System;
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class OnlineProbe : GameTest
    {
        private readonly ITestOutputHelper output;
        public OnlineProbe(ITestOutputHelper _output) { this.output = _output; }

        [Fact]
        public void Probe()
        {
            List<string> log = new List<string>();
            GS.RequestHandler = r =>
            {
                log.Add(r.JSON);
                string cls = r.GetString("@class");
                Dictionary<string, object> d = new Dictionary<string, object>();
                if (cls == ".AuthenticationRequest") d["userId"] = "U-" + r.GetString("userName");
                d["scriptData"] = new Dictionary<string, object>();
                return new GSData(d);
            };
            this.Boot();
            foreach (string l in log) this.output.WriteLine(l);
            this.output.WriteLine("scene " + SceneManager.GetActiveScene().name);
            this.output.WriteLine("uid " + (GameFSM.userSaveGame == null ? "nosave" : GameFSM.userSaveGame.GetUserInfo().GetUserId(false)));
        }
    }
}
