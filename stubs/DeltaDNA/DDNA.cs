// Stand-in for the DeltaDNA analytics SDK (DeltaDNA.DDNA, Engagement, Singleton): records nothing;
// an engagement request answers with an empty decision (no parameters), as when no campaign applies, unless a test set
// DDNA.EngagementHandler (stand-in only), which answers as the campaign service would, from the decision point.
using System;
using System.Collections.Generic;

namespace DeltaDNA
{
    public class Singleton<T> where T : class, new()
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new T();
                }
                return instance;
            }
        }
    }

    public class Engagement
    {
        public string DecisionPoint { get; private set; }

        public Engagement(string _decisionPoint)
        {
            this.DecisionPoint = _decisionPoint;
        }
    }

    public class DDNA
    {
        /// <summary>Stand-in only: a test's campaign service (null: every decision is empty).</summary>
        public static Func<Engagement, Dictionary<string, object>> EngagementHandler;

        static DDNA() { UnityEngine.EngineLoop.OnReset += () => EngagementHandler = null; }

        public void RequestEngagement(Engagement _engagement, Action<Dictionary<string, object>> _callback)
        {
            if (_callback != null)
            {
                _callback((EngagementHandler != null ? EngagementHandler(_engagement) : null) ?? new Dictionary<string, object>());
            }
        }
    }
}
