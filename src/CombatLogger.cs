using System.Text;
using UnityEngine;

/// <summary>
/// Keeps a text log of the current combat's decisions (the skills AI writes to it); cleared
/// when a combat starts.
/// </summary>
public class CombatLogger : DRAVOLIN.Singleton<CombatLogger>
{
    public static CombatLogger Instance
    {
        get { return instance; }
    }

    [SerializeField]
    private bool printToConsole;

    private StringBuilder log = new StringBuilder();

    public void ClearLog()
    {
        this.log.Length = 0;
    }

    public void Log(string _text)
    {
        this.log.AppendLine(_text);
        if (this.printToConsole)
        {
            Debug.Log("[Combat] " + _text);
        }
    }

    public string GetLog()
    {
        return this.log.ToString();
    }
}
