/*
 * Builds a grid of statue choices each time the window opens, with one row per orb color and one
 * statue entry per orb size in that row, plus an orb icon showing the player's quantity for each
 * color and size pair. Open clones the templates under each template's parent and keeps the clones
 * in instancedRows and orbIconPairs, so Close can destroy them and leave empty lists for the next
 * Open. A clicked statue entry asks the statue's task property whether it can be built. If it can,
 * the statue is placed as a temporary building and the window closes; otherwise a localized error
 * is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class FENLAREXSculptorWindow : FENLAREXWindow
{
    public OrbsDefinition orbsDefinition;
    public FENLAREXSculptorRow rowTemplate;
    public Text maxCapacityTitle;
    public Text maxCapacity;

    public FENLAREXOrbIconPair orbPairTemplate;

    /// <summary>
    /// Rows created by Open. Each row owns its statue entries, and Close destroys those entries
    /// before the row itself.
    /// </summary>
    private List<FENLAREXSculptorRow> instancedRows = new List<FENLAREXSculptorRow>();
    /// <summary>
    /// One icon pair per non-NONE color and size combination, kept flat here rather than under a
    /// row.
    /// </summary>
    private List<FENLAREXOrbIconPair> orbIconPairs = new List<FENLAREXOrbIconPair>();

    private Sculptor sculptorBuilding;

    protected override void Awake()
    {
        base.Awake();

        // Keeps the template hidden so it never shows as an extra row; Open turns it on only while
        // cloning.
        rowTemplate.gameObject.SetActive(false);
    }

    public void Open(Sculptor _sculptorBuilding)
    {
        base.Open();

        EventTracker.Instance.UIInteraction("View", name, "Window");

        sculptorBuilding = _sculptorBuilding;

        var orbTypesArray = Enum.GetValues(typeof(OrbManager.OrbColor));
        var orbSizesArray = Enum.GetValues(typeof(OrbManager.OrbSize));

        // Instantiate copies the active state, so both templates stay active during cloning to
        // make every clone come out visible; they are hidden again at the end of Open.
        rowTemplate.gameObject.SetActive(true);
        orbPairTemplate.gameObject.SetActive(true);
        foreach (OrbManager.OrbColor color in orbTypesArray)
        {
            if (color == OrbManager.OrbColor.NONE)
            {
                continue;
            }
            FENLAREXSculptorRow instancedRow = Instantiate(rowTemplate);
            // Passing false keeps the clone's local layout values, so it lays out like the
            // template inside the same container.
            instancedRow.transform.SetParent(rowTemplate.transform.parent, false);
            instancedRows.Add(instancedRow);

            string tileDescriptionString = string.Format("{0}: {1}", OrbManager.GetLocalizedColor(color), OrbManager.GetLoclaizedDescription(color));
            instancedRow.rowTitleAndDesc.text = tileDescriptionString;
            RebornLocalizationExt.ArabicFix(instancedRow.rowTitleAndDesc);
            // The arrow takes the SMALL-size tint of the row's color, whatever sizes the row
            // lists.
            var itemColor = orbsDefinition.GetRgbColor(color, OrbManager.OrbSize.SMALL);
            instancedRow.arrow.color = itemColor;

            // Active only while this row's entries are cloned, and hidden again after the size
            // loop.
            instancedRow.statueTemplate.gameObject.SetActive(true);

            foreach (OrbManager.OrbSize size in orbSizesArray)
            {
                if (size == OrbManager.OrbSize.NONE)
                {
                    continue;
                }
                // With C non-NONE colors and S non-NONE sizes, Open creates C rows, C×S statue
                // entries and C×S icon pairs.
                FENLAREXSculptorStatueInfo newStatueInfo = Instantiate(instancedRow.statueTemplate);
                newStatueInfo.transform.SetParent(instancedRow.statueTemplate.transform.parent, false);
                instancedRow.instancedStatuesInfo.Add(newStatueInfo);

                SculptorStatue statue = _sculptorBuilding.GetStatue(color, size);
                newStatueInfo.Initialize(statue);

                newStatueInfo.OnClickEvent += NewStatueInfo_OnClickEvent;

                FENLAREXOrbIconPair iconPair = Instantiate(orbPairTemplate);
                iconPair.transform.SetParent(orbPairTemplate.transform.parent, false);
                // The quantity is read once at Open and is not refreshed while the window stays
                // open.
                iconPair.Set(color, size, OrbManager.Instance.GetOrbQuantity(color, size));
                orbIconPairs.Add(iconPair);
            }

            instancedRow.statueTemplate.gameObject.SetActive(false);
        }
        int maxStatues = _sculptorBuilding.GetMaxStatues();

        // Counts every SculptorStatue entity in the city, so with 3 built and a maximum of 5 the
        // label reads "3/5".
        List<SculptorStatue> statues = CityManager.Instance.GetEntitiesOfType<SculptorStatue>();
        int builtStatues = statues.Count;



        maxCapacity.text = string.Format("{0}/{1}", builtStatues, maxStatues);

        orbPairTemplate.gameObject.SetActive(false);
        rowTemplate.gameObject.SetActive(false);
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        for (int i = 0; i < instancedRows.Count; i++)
        {
            for (int k = 0; k < instancedRows[i].instancedStatuesInfo.Count; k++)
            {
                Destroy(instancedRows[i].instancedStatuesInfo[k].gameObject);
            }
            instancedRows[i].instancedStatuesInfo.Clear();

            Destroy(instancedRows[i].gameObject);
        }
        instancedRows.Clear();

        for (int i = 0; i < orbIconPairs.Count; i++)
        {
            Destroy(orbIconPairs[i].gameObject);
        }
        orbIconPairs.Clear();
    }

    /// <summary>
    /// The statue is read back from the clicked GameObject's component, so each entry only needs to
    /// report itself as the source.
    /// </summary>
    private void NewStatueInfo_OnClickEvent(GameObject _source)
    {
        FENLAREXSculptorStatueInfo ssi = _source.GetComponent<FENLAREXSculptorStatueInfo>();
        string building_not_available_error_key = string.Empty;
        // CanCreateTask fills the out key with the localization key of the reason when it returns
        // false.
        bool canCreateTask = ssi.Statue.statueTaskProperty.CanCreateTask(ssi.Statue, 0, out building_not_available_error_key);
        if (canCreateTask)
        {
            CityManager.Instance.PlaceTempBuilding(ssi.Statue);
            // Closes without animation so the temporary placement is visible straight away.
            this.Close(false);
        }
        else
        {
            ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(building_not_available_error_key), true);
        }
    }
}
