public class TutorialWindow : FENLAREXWindow
{
    /// <summary>
    /// Opens the window.
    /// </summary>
    public override void Open()
    {
        base.Open();
        // Set after base.Open, so whatever Open sets is overridden and a background click does not
        // close the tutorial window.
        this.closeIfBackgroundIsClicked = false;
    }

    /// <summary>
    /// Closes the window.
    /// </summary>
    public override void Close(bool _withAnimation=true)
    {
        base.Close(_withAnimation);
    }
}
