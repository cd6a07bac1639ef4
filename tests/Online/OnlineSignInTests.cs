/*
 * Checks sign-in at boot and later authentications. Each test adjusts the .AuthenticationRequest
 * or .RegistrationRequest answers and boots. It then inspects the requests recorded by Sent, the
 * user id stored in the save and the online manager's state. Device sign-in uses the device
 * identifier as user name, and that identifier plus GameFSM's gamePWD as password.
 */
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>ONLINE-1: signing in at boot (device, first-time registration, refused, offline), as admin, and push registration.</summary>
    public class OnlineSignInTests : OnlineTestBase
    {
        /// <summary>
        /// Read on each use, so it always matches what the client sends.
        /// </summary>
        private static string Device
        {
            get { return SystemInfo.deviceUniqueIdentifier; }
        }

        [Fact]
        public void DeviceSignInAtBoot_StoresServerPlayerIdAndRegistersPush()
        {
            this.BootOnline();

            GSRequestData auth = Assert.Single(this.Sent(".AuthenticationRequest"));
            Assert.Equal(Device, auth.GetString("userName"));
            Assert.Equal(Device + GameFSM.Instance.gamePWD, auth.GetString("password"));
            Assert.Equal(GameFSM.Instance.DeviceUniqueIdentifier, auth.GetGSData("scriptData").GetString("deviceId"));
            // The expected id is ID- plus the signed-in user name.
            Assert.Equal("ID-" + Device, GameFSM.userSaveGame.GetUserInfo().GetUserId(false));
            Assert.Equal(LoginTypeEnum.Device, FENLAREXOnlineManager.Instance.LoginType);
            Assert.True(FENLAREXOnlineManager.Instance.IsReady());

            PushRegistrationResponse push = null;
            // The token goes out as pushId, and the callback receives the response.
            FENLAREXOnlineManager.Instance.InitializePushNotifications("token-1", _r => push = _r);
            EngineLoop.Step(2);
            Assert.Equal("token-1", Assert.Single(this.Sent(".PushRegistrationRequest")).GetString("pushId"));
            Assert.False(push.HasErrors);
        }

        [Fact]
        public void UnknownDevice_IsRegisteredThenSignedIn()
        {
            // Authentication fails until a registration has been recorded, then succeeds with an
            // id built from the user name. The client must therefore register and authenticate a
            // second time.
            this.answers[".AuthenticationRequest"] = _r => this.Sent(".RegistrationRequest").Count == 0
                ? Error("UNRECOGNISED")
                : Json("{'userId': 'NEW-" + _r.GetString("userName") + "'}");

            this.BootOnline();

            GSRequestData registration = Assert.Single(this.Sent(".RegistrationRequest"));
            Assert.Equal(Device, registration.GetString("userName"));
            Assert.Equal(Device + GameFSM.Instance.gamePWD, registration.GetString("password"));
            // Two authentications: the refused one and the one after registration.
            Assert.Equal(2, this.Sent(".AuthenticationRequest").Count);
            Assert.Equal("NEW-" + Device, GameFSM.userSaveGame.GetUserInfo().GetUserId(false));
        }

        [Fact]
        public void AdminSignIn_IsMarkedAsAdminAndSignsInAsUserPass()
        {
            this.BootOnline();
            ServerTimedAuthenticationResponse answer = null;

            FENLAREXOnlineManager.Instance.AuthenticateAsAdmin("support", "secret", _r => answer = _r);
            EngineLoop.Step(2);

            // Index 1 is the admin sign-in; index 0 is the device sign-in at boot.
            GSRequestData auth = this.Sent(".AuthenticationRequest")[1];
            Assert.Equal("support", auth.GetString("userName"));
            Assert.Equal("secret", auth.GetString("password"));
            Assert.Equal("true", auth.GetGSData("scriptData").GetString("ghAdmin"));
            // The id follows the ID- plus user name form.
            Assert.Equal("ID-support", answer.UserId);
            Assert.Equal(LoginTypeEnum.UserPass, FENLAREXOnlineManager.Instance.LoginType);
        }

        [Fact]
        public void RefusedSignIn_StoresNoIdAndAsksNothingMore()
        {
            // Every authentication fails, so neither a registration nor a clan read may follow.
            this.answers[".AuthenticationRequest"] = _r => Error("NOT_AUTHORISED");

            this.BootOnline();

            Assert.Empty(this.Sent(".RegistrationRequest"));
            Assert.Empty(this.Sent("GET_MY_TEAM"));
            Assert.Null(GameFSM.userSaveGame.GetUserInfo().GetUserId(false));
            Assert.False(FENLAREXOnlineManager.Instance.IsReady());
        }

        [Fact]
        public void Offline_BootTakesTheOfflinePathWithoutSignIn()
        {
            // Offline, the online step waits its 10 s for the service before going on.
            this.Boot(1500);

            Assert.False(FENLAREXOnlineManager.Instance.IsAvailable());
            Assert.Null(GameFSM.userSaveGame.GetUserInfo().GetUserId(false));
            // Boot must have moved past the splash scene even without sign-in.
            Assert.NotEqual("Splash", SceneManager.GetActiveScene().name);
        }
    }
}
