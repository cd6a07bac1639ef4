// Stand-in for the Helpshift support SDK: plain; install records the keys, metadata is kept, conversations and FAQ
// sections open nothing (no support service here).
using System.Collections.Generic;

namespace Helpshift
{
    public class HelpshiftSdk
    {
        private static HelpshiftSdk instance;

        public bool installed;
        public Dictionary<string, object> metaData = new Dictionary<string, object>();
        public string lastShown;

        public static HelpshiftSdk getInstance()
        {
            if (instance == null)
            {
                instance = new HelpshiftSdk();
            }
            return instance;
        }

        public void install(string _apiKey, string _domainName, string _appId, Dictionary<string, object> _config)
        {
            this.installed = true;
        }

        public void updateMetaData(Dictionary<string, object> _metaData)
        {
            this.metaData = new Dictionary<string, object>(_metaData);
        }

        public void showConversation(Dictionary<string, object> _config)
        {
            this.lastShown = "conversation";
        }

        public void showFAQSection(string _sectionId, Dictionary<string, object> _config)
        {
            this.lastShown = "faq:" + _sectionId;
        }
    }
}
