/*
 * Shows the buildings CityManager offers for the selected tab's category. The rows are rebuilt
 * from a template on every tab change and on every open. currentTab remembers the last tab, so a
 * reopen lands on it. A row's build callback closes this window without animation and hands the
 * building to CityManager to place.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The construction window: a tab per building category listing the catalogue buildings; building
/// one closes the window and starts placing it.
/// </summary>
public class FENLAREXBuildingsWindow : FENLAREXWindow
{
    public RebornButton[] buttons;
    /// <summary>
    /// This array runs parallel to buttons: the index of the clicked button picks the category, so
    /// it needs at least as many entries as there are buttons.
    /// </summary>
    public BuildingCategories[] tabCategories;
    public FENLAREXBuildingInfo infoTemplate;

    private readonly List<FENLAREXBuildingInfo> infos = new List<FENLAREXBuildingInfo>();
    private int currentTab;

    protected override void OnEnable()
    {
        base.OnEnable();
        foreach (RebornButton tab in this.buttons)
        {
            // Tab handlers are attached on enable and removed on disable, so a disabled window
            // does not handle tab clicks.
            tab.OnClickEvent += this.OnTabClicked;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        foreach (RebornButton tab in this.buttons)
        {
            tab.OnClickEvent -= this.OnTabClicked;
        }
    }

    public override void Open()
    {
        base.Open();
        this.ShowTab(this.currentTab);
    }

    private void OnTabClicked(GameObject _source)
    {
        for (int i = 0; i < this.buttons.Length; i++)
        {
            // The clicked object is matched by index, and that index serves as both the tab number
            // and the category index.
            if (this.buttons[i].gameObject == _source)
            {
                this.ShowTab(i);
            }
        }
    }

    private void ShowTab(int _tab)
    {
        this.currentTab = _tab;
        foreach (FENLAREXBuildingInfo info in this.infos)
        {
            Destroy(info.gameObject);
        }
        this.infos.Clear();

        // The template is active only while cloning, so the copies start visible and the template
        // itself stays hidden.
        this.infoTemplate.gameObject.SetActive(true);
        foreach (Building building in CityManager.Instance.GetAvailableBuildings(this.tabCategories[_tab]))
        {
            FENLAREXBuildingInfo info = Instantiate(this.infoTemplate, this.infoTemplate.transform.parent, false);
            info.Setup(building, this.OnBuild);
            this.infos.Add(info);
        }
        this.infoTemplate.gameObject.SetActive(false);
    }

    /// <summary>
    /// The entry of a catalogue building in the current tab, or null.
    /// </summary>
    public FENLAREXBuildingInfo SearchBuildingInfo(string _originalPrefabName)
    {
        // Only rows built for the tab currently shown are searched, by comparing each row
        // building's original prefab name.
        return this.infos.Find(x => x.Building.GetOriginalPrefabName() == _originalPrefabName);
    }

    private void OnBuild(FENLAREXBuildingInfo _info)
    {
        this.Close(false);
        CityManager.Instance.PlaceTempBuilding(_info.Building);
    }
}
