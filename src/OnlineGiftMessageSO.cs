using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// A gift message: a chest with its rewards, plus optional single gifts.
/// </summary>
public class OnlineGiftMessageSO : OnlineMessagesSO
{
    /// <summary>
    /// Base of a single gift sent along with the chest; the admin tools send none.
    /// </summary>
    [Serializable]
    public class OnlineGiftMessageBase
    {
    }

    public string chestModelPath;
    public ChestReward.ChestRewardInfo chestReward;
    public OnlineGiftMessageBase[] gifts;

    /// <summary>
    /// The gift payload: chest model, chest rewards and gifts.
    /// </summary>
    public override string GenerateJson()
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        body.Add("chestModelPath", this.chestModelPath);
        body.Add("chestReward", this.chestReward);
        body.Add("gifts", this.gifts);
        return JsonConvert.SerializeObject(body);
    }
}
