using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the game's windows: Open shows the window on top of its siblings with an optional
/// background (a RebornButton that closes the window when closeIfBackgroundIsClicked), Close hides
/// it. The open windows are tracked so the game knows when none is open.
/// </summary>
public class FENLAREXWindow : MonoBehaviour
{
    private static List<FENLAREXWindow> openedWindows = new List<FENLAREXWindow>();

    public static Action OnWindowsOpen;
    public static Action OnWindowsClose;

    public RebornButton closeButton;
    public GameObject backgroundPrefab;
    public bool closeIfBackgroundIsClicked = true;
    public bool popUpWindow;
    public bool hidden;

    protected GameObject instancedBackground;

    private bool opening;

    public event Action OnClose;

    public bool IsOpened { get; private set; }

    protected virtual void Awake()
    {
        if (this.closeButton != null)
        {
            this.closeButton.OnClickEvent += this.HandleCloseButton;
        }
        this.CreateBackground();
        // A window is closed until it is opened: one that wakes closed hides itself (one woken by
        // its first Open stays open).
        if (!this.opening)
        {
            this.gameObject.SetActive(false);
        }
    }

    protected virtual void OnEnable()
    {
    }

    /// <summary>
    /// A window disabled or destroyed while open (e.g. by a scene change) stops counting as open.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (this.IsOpened)
        {
            this.IsOpened = false;
            this.HideBackground();
            Unregister(this);
        }
    }

    public virtual void Open()
    {
        this.opening = true;
        this.gameObject.SetActive(true);
        this.opening = false;
        this.transform.SetAsLastSibling();
        this.ShowBackground();
        if (!this.IsOpened)
        {
            this.IsOpened = true;
            openedWindows.Add(this);
            if (openedWindows.Count == 1 && OnWindowsOpen != null)
            {
                OnWindowsOpen();
            }
        }
    }

    public virtual void Close(bool _withAnimation = true)
    {
        bool wasOpened = this.IsOpened;
        this.IsOpened = false;
        this.HideBackground();
        this.gameObject.SetActive(false);
        if (wasOpened)
        {
            Unregister(this);
            if (this.OnClose != null)
            {
                this.OnClose();
            }
        }
    }

    public void ToggleCloseIfBackgroundClicked(bool _close)
    {
        this.closeIfBackgroundIsClicked = _close;
    }

    public static int GetOpenedWindows()
    {
        openedWindows.RemoveAll(x => x == null);
        return openedWindows.Count;
    }

    /// <summary>
    /// The window opened last (null when none is open).
    /// </summary>
    public static FENLAREXWindow GetCurrentOpenedWindow()
    {
        return GetOpenedWindows() > 0 ? openedWindows[openedWindows.Count - 1] : null;
    }

    public static void CloseAll(FENLAREXWindow _except = null)
    {
        List<FENLAREXWindow> windows = new List<FENLAREXWindow>(openedWindows);
        for (int i = windows.Count - 1; i >= 0; i--)
        {
            if (windows[i] != null && windows[i] != _except)
            {
                windows[i].Close(false);
            }
        }
    }

    /// <summary>
    /// Forgets every window and listener (on a game restart).
    /// </summary>
    public static void Reset()
    {
        openedWindows.Clear();
        OnWindowsOpen = null;
        OnWindowsClose = null;
    }

    private static void Unregister(FENLAREXWindow _window)
    {
        if (openedWindows.Remove(_window) && openedWindows.Count == 0 && OnWindowsClose != null)
        {
            OnWindowsClose();
        }
    }

    private void HandleCloseButton(GameObject _source)
    {
        this.Close(true);
    }

    private void HandleBackgroundClicked(GameObject _source)
    {
        if (this.closeIfBackgroundIsClicked)
        {
            this.Close(true);
        }
    }

    /// <summary>
    /// The background is made once, with the window, and kept hidden while the window is closed: a
    /// tutorial may set its button before the window opens.
    /// </summary>
    private void CreateBackground()
    {
        if (this.backgroundPrefab == null || this.instancedBackground != null)
        {
            return;
        }
        this.instancedBackground = Instantiate(this.backgroundPrefab, this.transform.parent);
        this.instancedBackground.SetActive(false);
        RebornButton button = this.instancedBackground.GetComponent<RebornButton>();
        if (button != null)
        {
            button.OnClickEvent += this.HandleBackgroundClicked;
        }
    }

    /// <summary>
    /// Shows the background just under the window.
    /// </summary>
    private void ShowBackground()
    {
        this.CreateBackground();
        if (this.instancedBackground != null)
        {
            this.instancedBackground.transform.SetAsLastSibling();
            this.transform.SetAsLastSibling();
            this.instancedBackground.SetActive(true);
        }
    }

    private void HideBackground()
    {
        if (this.instancedBackground != null)
        {
            this.instancedBackground.SetActive(false);
        }
    }
}
