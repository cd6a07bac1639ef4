using System;
using UnityEngine;

/// <summary>
/// Base of the on-screen (IMGUI) developer panels: draws the panel's content in an area that can
/// be dragged around by its title bar.
/// </summary>
public abstract class DraggableGUI : MonoBehaviour
{
    [SerializeField]
    protected string title = string.Empty;
    [SerializeField]
    protected Rect area = new Rect(10f, 10f, 600f, 400f);
    /// <summary>
    /// Height of the title bar the panel is dragged by.
    /// </summary>
    [SerializeField]
    protected float dragBarHeight = 25f;

    private bool initialized;
    private bool dragging;
    private Vector2 lastMousePosition;

    /// <summary>
    /// Runs once, before the panel is drawn the first time.
    /// </summary>
    protected virtual void Init()
    {
        this.initialized = true;
    }

    private void OnGUI()
    {
        if (!this.initialized)
        {
            this.Init();
        }

        GUILayout.BeginArea(this.area);
        GUILayout.Label(this.title, GUILayout.Height(this.dragBarHeight));
        this.DrawContent();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Draws the panel; subclasses draw their content and then call this, which moves the panel
    /// while the mouse drags its title bar.
    /// </summary>
    protected virtual void DrawContent()
    {
        // GUI coordinates count y from the top of the screen, the mouse from the bottom.
        Vector2 mouse = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        Rect dragBar = new Rect(this.area.x, this.area.y, this.area.width, this.dragBarHeight);

        if (!Input.GetMouseButton(0))
        {
            this.dragging = false;
        }
        else if (!this.dragging && dragBar.Contains(mouse))
        {
            this.dragging = true;
            this.lastMousePosition = mouse;
        }

        if (this.dragging)
        {
            this.area.position += mouse - this.lastMousePosition;
            this.lastMousePosition = mouse;
        }
    }

    /// <summary>
    /// Draws a toggle indented by _indent of the screen width (bold when asked). When the player
    /// changes it, _onChanged gets the row index and the new value and returns the value to keep.
    /// </summary>
    protected bool DrawToggle(bool _value, string _label, float _indent, int _index, Func<int, bool, bool> _onChanged, bool _bold)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Space(Screen.width * _indent);
        FontStyle previousStyle = GUI.skin.toggle.fontStyle;
        if (_bold)
        {
            GUI.skin.toggle.fontStyle = FontStyle.Bold;
        }
        bool newValue = GUILayout.Toggle(_value, _label);
        GUI.skin.toggle.fontStyle = previousStyle;
        GUILayout.EndHorizontal();

        if (newValue != _value && _onChanged != null)
        {
            newValue = _onChanged(_index, newValue);
        }
        return newValue;
    }
}
