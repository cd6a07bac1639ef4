using UnityEngine;

/// <summary>
/// The clan chat panel, opened from the chat button.
/// </summary>
public class UIClanChat : MonoBehaviour
{
    public bool IsOpen
    {
        get { return this.gameObject.activeSelf; }
    }

    public void Open()
    {
        this.gameObject.SetActive(true);
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }
}
