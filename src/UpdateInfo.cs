using System;

/// <summary>
/// The server's forced-update answer, kept in the local user data.
/// </summary>
[Serializable]
public class UpdateInfo
{
    public bool isRequired;
    public string minimumVersion = string.Empty;
    public bool playForbidden;

    public UpdateInfo()
    {
    }
}
