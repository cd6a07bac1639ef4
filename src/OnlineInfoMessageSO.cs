using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// A plain information message: only its localisation keys.
/// </summary>
public class OnlineInfoMessageSO : OnlineMessagesSO
{
    public override string GenerateJson()
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        body.Add("titleKey", this.titleKey);
        body.Add("messageKey", this.messageKey);
        body.Add("sourceKey", this.sourceKey);
        return JsonConvert.SerializeObject(body);
    }
}
