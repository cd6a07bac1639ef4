/*
 * URL message asset whose GenerateJson returns the stored URL unchanged.
 */
using UnityEngine;

public class OnlineUrlMessageSO : OnlineMessagesSO {

    public string url;

    void Start () {
		
	}
	
	void Update () {
		
	}

    public override string GenerateJson()
    {
        return url;
    }

}
