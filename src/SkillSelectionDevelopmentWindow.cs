/*
 * Provides a developer picker that lists the skills a fighter may have in one slot and swaps the
 * chosen one into its FighterData. Open loads every active or passive skill asset and keeps those
 * whose ID appears in the fighter's character info. It clones a row per kept skill from a template
 * and attaches select, unselect and close handlers that capture the slot's current skill and
 * level. A static field tracks the highlighted row across all row instances. Close destroys the
 * rows, drops all handlers and unloads unused assets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillSelectionDevelopmentRow : MonoBehaviour
{
    public Image icon;
    public Text nameLabel;
    public Text descriptionLabel;
    public Image background;
    public Button button;

    /// <summary>
    /// This field is shared by every row instance, so selecting one row greys out whichever row was
    /// highlighted before.
    /// </summary>
    static SkillSelectionDevelopmentRow currentSelected;

    public void Initialize(SkillScriptableObject _skill)
    {
        icon.sprite = _skill.spriteIcon;
        nameLabel.text = RebornLocalization.Get(_skill.nameKey);
        // Descriptions are always shown with level 0 values, not with the fighter's current level.
        descriptionLabel.text = _skill.GetLocalizedDescriptionWithValues(0);
    }

    public void Select()
    {
        if(currentSelected != null)
        {
            currentSelected.Unselect();
        }

        currentSelected = this;
        background.color = Color.yellow;
    }

    private void Unselect()
    {
        background.color = Color.grey;
    }
}

public class SkillSelectionDevelopmentWindow : MonoBehaviour
{
    public Button selectButton;
    public Button unselectButton;
    public Button closeButton;

    public SkillSelectionDevelopmentRow skillRowTemplate;
    /// <summary>
    /// Holds the rows cloned by Open; Close destroys them and empties the list.
    /// </summary>
    List<SkillSelectionDevelopmentRow> createdRows = new List<SkillSelectionDevelopmentRow>();

    private SkillScriptableObject selectedSkill;
    public void Open(FighterData _myFighter, SkillScriptableObject _currentSkill, int _currentSkillLevel, bool _passive)
    {
        gameObject.SetActive(true);
        selectedSkill = null;
        List<SkillScriptableObject> skills = new List<SkillScriptableObject>();

        if(_passive == true)
        {
            skills.AddRange(Resources.LoadAll<SkillScriptableObject>("Skills/Passive/"));
        }
        else
        {
            skills.AddRange(Resources.LoadAll<SkillScriptableObject>("Skills/Active/"));
        }

        // Assets whose name contains an underscore are dropped before the fighter's own list is
        // checked.
        skills.RemoveAll(x => x.name.Contains("_"));

        // The template is switched on only while it is cloned, so each copy starts active; it is
        // hidden again after the loop.
        skillRowTemplate.gameObject.SetActive(true);

        FighterManager.GladiatorClass fighterClass = FighterManager.Instance.GetFighterClass(_myFighter.type);
        FighterManager.CharacterInfo characterInfo = fighterClass.GetCharacterInfo(_myFighter.visualPrefab);
        // A skill gets a row only if its ID matches an entry in the character info's list for this
        // kind, active or passive; the inner loop is a linear ID search.
        List<StaticLootItem> skillList = !_passive ? characterInfo.availableActiveSkills : characterInfo.availablePassiveSkills;

        foreach(SkillScriptableObject skill in skills)
        {
            bool ok = false;
            foreach(StaticLootItem item in skillList){
                if(item.ID == skill.ID())
                {
                    ok = true;
                    break;
                }
            }

            if(!ok){
                continue;
            }

            // This per-iteration copy is what the click handler captures; the handler sets the
            // pending choice and highlights this row.
            SkillScriptableObject auxSkill = skill;
            SkillSelectionDevelopmentRow newRow = Instantiate(skillRowTemplate);
            newRow.transform.SetParent(skillRowTemplate.transform.parent, false);
            newRow.Initialize(auxSkill);
            createdRows.Add(newRow);
            newRow.button.onClick.AddListener(() => {
                selectedSkill = auxSkill;
                newRow.Select();
            });
        }

        skillRowTemplate.gameObject.SetActive(false);

        // Nothing happens until a row has been clicked. The slot's current skill is removed, and
        // the new skill is added at the level the slot had, so a swap keeps the level; an empty
        // slot passes 0.
        selectButton.onClick.AddListener(() => {
            if (selectedSkill == null)
                return;

            if (_currentSkill != null)
            {
                if (_myFighter.SkillExist(_currentSkill.ID(), _passive))
                    _myFighter.RemoveSkill(_currentSkill.ID(), _passive); 
            }

            // An existing copy of the new skill is removed first so
            // AddNewSkill never adds it twice.
            if (_myFighter.SkillExist(selectedSkill.ID(), _passive))
                _myFighter.RemoveSkill(selectedSkill.ID(), _passive);

            _myFighter.AddNewSkill(selectedSkill.ID(), _passive, _currentSkillLevel);
            Close();
            FighterDeveloperWindow.Reset();
        });

        // Unselect acts only when the slot held a skill; for an empty slot the button does nothing
        // and the window stays open.
        unselectButton.onClick.AddListener(() => {
            if (_currentSkill != null)
            {
                if (_myFighter.SkillExist(_currentSkill.ID(), _passive))
                    _myFighter.RemoveSkill(_currentSkill.ID(), _passive);
                Close();
                FighterDeveloperWindow.Reset();
            }
        });

        closeButton.onClick.AddListener(() => { Close(); });
    }

    public void Close()
    {
        selectButton.onClick.RemoveAllListeners();
        closeButton.onClick.RemoveAllListeners();
        unselectButton.onClick.RemoveAllListeners();

        foreach (SkillSelectionDevelopmentRow row in createdRows)
        {
            row.button.onClick.RemoveAllListeners();
            Destroy(row.gameObject);
        }

        createdRows.Clear();

        gameObject.SetActive(false);

        // Runs after the rows are destroyed, so skill assets loaded by Open that nothing else
        // references can be released.
        Resources.UnloadUnusedAssets();
    }
}
