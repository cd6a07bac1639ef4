/// <summary>
/// A tooltip button whose title and description are localisation keys (or texts) set by its
/// owner.
/// </summary>
public class GeneralTitleAndDescriptionTooltipButton : FENLAREXTooltipButton
{
    public string titleKey;
    public string descriptionKey;

    public override string GetTitle()
    {
        return string.IsNullOrEmpty(this.titleKey) ? null : RebornLocalization.Get(this.titleKey);
    }

    public override string GetDescription()
    {
        return string.IsNullOrEmpty(this.descriptionKey) ? null : RebornLocalization.Get(this.descriptionKey);
    }
}
