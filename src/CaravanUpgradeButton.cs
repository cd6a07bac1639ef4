using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The 3D caravan at the end of the highest unlocked path: it shows the caravan level the next
/// path needs and takes the player to the city, where the caravan is upgraded.
/// </summary>
public class CaravanUpgradeButton : MonoBehaviour
{
    public RebornButton btn;
    public Text nextLevelTxt;

    public MissionPath Path { get; private set; }

    private void Awake()
    {
        if (this.btn != null)
        {
            this.btn.OnClickEvent += this.OnCaravanTouch;
        }
    }

    public void Initialize(MissionPath _path)
    {
        this.Path = _path;

        MissionPath[] paths = MapManager.Instance.paths;
        int index = System.Array.IndexOf(paths, _path);
        if (this.nextLevelTxt != null && index >= 0 && index + 1 < paths.Length)
        {
            this.nextLevelTxt.text = paths[index + 1].availableAtCaravanDistance.ToString();
        }
    }

    private void OnCaravanTouch(GameObject _source)
    {
        EventTracker.Instance.UIInteraction("GoTo", "CaravanUpgrade", "3DButton");
        GameFSM.Instance.GoToCityScene();
    }
}
