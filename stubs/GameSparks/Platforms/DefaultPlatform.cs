// Stand-in for the GameSparks SDK's DefaultPlatform (the component that starts the service): Init
// starts the stand-in service, which reports available only when a test has set GS.RequestHandler.
using GameSparks.Core;
using UnityEngine;

namespace GameSparks.Platforms
{
    public class DefaultPlatform : MonoBehaviour
    {
        public void Init()
        {
            GS.StartPlatform();
        }
    }
}
