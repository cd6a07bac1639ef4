// Stand-in helper (no such class in Unity): the engine parts that move on by themselves each frame (Animator,
// ParticleSystem, VideoPlayer) are stepped here, after the scripts' Update, through the engine loop's OnUpdate hook.
namespace UnityEngine
{
    internal interface IFrameUpdated
    {
        void FrameUpdate();
    }

    internal static class FrameUpdates
    {
        static FrameUpdates()
        {
            EngineLoop.OnUpdate += Run;
        }

        /// <summary>Called by each such component as it is made, so the hook is in place before its first frame.</summary>
        internal static void Ensure() { }

        private static void Run()
        {
            foreach (Object o in Object.FindObjectsOfType(typeof(IFrameUpdated)))
            {
                try
                {
                    ((IFrameUpdated)o).FrameUpdate();
                }
                catch (System.Exception e)
                {
                    EngineLoop.ReportException(e);
                }
            }
        }
    }
}
