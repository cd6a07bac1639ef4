using UnityEngine;

/// <summary>
/// The merchant's stall: selecting it opens the merchant window. While locked it shows its awning
/// ("tordo") objects, which an animation takes away.
/// </summary>
public class Merchant : Building
{
    public GameObject[] objectsToEnableWhenLocked;
    public Animator animator;
    public string tordoTrigger = "Tordo";

    public void ToggleObjectsToEnableWhenLocked(bool _locked)
    {
        foreach (GameObject o in this.objectsToEnableWhenLocked)
        {
            o.SetActive(_locked);
        }
    }

    public void TordoAnimation()
    {
        if (this.animator != null)
        {
            this.animator.SetTrigger(this.tordoTrigger);
        }
    }
}
