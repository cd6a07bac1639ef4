/*
 * Preview window for a gladiator unlock group. Open looks up the group's fighter class and
 * character, then lists the character's active and then passive skills as icons at their highest
 * level. It also fills the stat bars and the best and worst stat highlights, sets up an embedded
 * unlock tile, and chooses which description and HQ-requirement texts are visible from the unlock
 * state. Skill icons come from a pool of iconSkillDefault clones that is hidden and reused on each
 * opening and never destroyed. The table and group are stored so the parameterless Open can show
 * the same group again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PreviewGladiatorWindow : FENLAREXWindow {


	/// <summary>
	/// Localization key whose [VALUE] placeholder receives the required HQ level.
	/// </summary>
	private const string UNLOCK_NEW_FIGHTER_CLASS_MIN_HQ = "UNLOCK_NEW_FIGHTER_CLASS_MIN_HQ";
	
	[SerializeField] private Text title;
    [SerializeField] private Image iconClass;
    [SerializeField] private Text infoText;
    [SerializeField] private Text infoTextUnlock;
    [SerializeField] private Text unlockText;
    [SerializeField] private Text unlockTextRed;
    [SerializeField] private FighterDetailSkill iconSkillDefault;
    [SerializeField] private GladiatorUnlockedUI gladiatorUnlockedUI;
    [SerializeField] private IconAndBarStats lifeBar;
    [SerializeField] private IconAndBarStats speedBar;
    [SerializeField] private IconAndBarStats attackBar;
    [SerializeField] private IconAndBarStats defenseBar;

    [SerializeField] private HighLightsStats bestStat;
    [SerializeField] private HighLightsStats worstStat;

    /// <summary>
    /// Kept from the last parameterized Open and reused by the parameterless overload.
    /// </summary>
    private FighterTypeUnlockSO fighterUnlockTable;
    private FighterTypeUnlockSO.UnlockGroupSerializableContent unlockGroupContent;

    private List<SkillScriptableObject> skills = new List<SkillScriptableObject>();
    private List<FighterDetailSkill> iconSkillList = new List<FighterDetailSkill>();

    public override void Open() {
        base.Open();
        Open(fighterUnlockTable, unlockGroupContent);
    }

    public void Open(FighterTypeUnlockSO _fighterUnlockTable, FighterTypeUnlockSO.UnlockGroupSerializableContent _unlockGroupContent) {
        base.Open();

        fighterUnlockTable = _fighterUnlockTable;
        unlockGroupContent = _unlockGroupContent;

        FighterManager.GladiatorClass fighterclass = FighterManager.Instance.GetFighterClass(_unlockGroupContent.fighterType);

        iconClass.sprite = FighterManager.Instance.GetClassSprite(fighterclass.gladiatorType);

        string characterName = string.Empty;

        // Takes the visual prefab name of the first table entry with the same group; with no
        // match, the name is still empty when passed to GetCharacterInfo.
        for (int i = 0; i < _fighterUnlockTable.unlockContent.Length; i++) {
            bool isPrefabGroup = _fighterUnlockTable.unlockContent[i].unlockGroup == _unlockGroupContent.unlockGroup;
            if (isPrefabGroup) {
                characterName = _fighterUnlockTable.unlockContent[i].visualPrefab;
                break;
            }
        }

        FighterManager.CharacterInfo characterInfo = fighterclass.GetCharacterInfo(characterName);

        // Every pooled icon is hidden before new ones are handed out, so icons from a previous
        // group with more skills do not stay visible.
        SetIconsToInactive();

        skills.Clear();

        SkillScriptableObject skill;

        // Active skills go in before passive ones, and the icon order follows this list.
        for (int i = 0; i < characterInfo.availableActiveSkills.Count; i++) {
            skill = FighterManager.Instance.LoadSkill(characterInfo.availableActiveSkills[i].ID);
            skills.Add(skill);
        }

        for (int i = 0; i < characterInfo.availablePassiveSkills.Count; i++) {
            skill = FighterManager.Instance.LoadSkill(characterInfo.availablePassiveSkills[i].ID, true);
            skills.Add(skill);
        }

        for (int i = 0; i < skills.Count; i++) {
            FighterDetailSkill _icon = GetIconFromPool();
            // The last index of levels is the highest level, so each skill is shown at its
            // maximum.
            _icon.Initialize(skills[i], skills[i].levels.Length - 1);
        }


        infoText.text = RebornLocalization.Get(characterInfo.descriptionKey);
        RebornLocalizationExt.ArabicFix(infoText);
        title.text = RebornLocalization.Get(_unlockGroupContent.unlockGroup.ToString());
        RebornLocalizationExt.ArabicFix(title);
        gladiatorUnlockedUI.Initialize(_fighterUnlockTable, _unlockGroupContent);

        // Stat bars take the group's preview values directly as slider values, with no icon, so
        // their current icons stay.
        lifeBar.SetData(_unlockGroupContent.previewLifeStat);
        speedBar.SetData(_unlockGroupContent.previewAgility);
        attackBar.SetData(_unlockGroupContent.previewOffensive);
        defenseBar.SetData(_unlockGroupContent.previewDefensive);

        bestStat.statImage.sprite = _unlockGroupContent.bestStatSprite;
        bestStat.statDesc.text = RebornLocalization.Get(_unlockGroupContent.bestStatKey);
        RebornLocalizationExt.ArabicFix(bestStat.statDesc);


        worstStat.statImage.sprite = _unlockGroupContent.worstStatSprite;
        worstStat.statDesc.text = RebornLocalization.Get(_unlockGroupContent.worstStatKey);
        RebornLocalizationExt.ArabicFix(worstStat.statDesc);

        infoText.text = RebornLocalization.Get(characterInfo.descriptionKey);
        RebornLocalizationExt.ArabicFix(infoText);

        infoTextUnlock.text = RebornLocalization.Get(characterInfo.descriptionKey);
        RebornLocalizationExt.ArabicFix(infoTextUnlock);


        // Unlocked groups show only the plain description. Locked groups get the HQ requirement in
        // two texts, and the group list below picks which pair is shown.
        if (IsTypeUnlock(_fighterUnlockTable, _unlockGroupContent.unlockGroup)) {
            infoText.gameObject.SetActive(true);
            unlockText.gameObject.SetActive(false);
            infoTextUnlock.gameObject.SetActive(false);
            unlockTextRed.gameObject.SetActive(false);
        } else {

            bool shouldShowUnlockText = false;

            // These are the same groups that keep the unlock button on the tile. They show the
            // description with the normal requirement text; every other locked group shows the
            // alternate description with the red requirement text.
            switch (_unlockGroupContent.unlockGroup) {
                case FighterTypeUnlockSO.UnlockGroup.SS_FEMALE:
                case FighterTypeUnlockSO.UnlockGroup.TH_FEMALE:
                case FighterTypeUnlockSO.UnlockGroup.TH_DUMB:
                case FighterTypeUnlockSO.UnlockGroup.DW_MALE:
                case FighterTypeUnlockSO.UnlockGroup.SP_FEMALE: {
                    shouldShowUnlockText = true;
                    break;
                }
            }

            string requiredHqLevel = _fighterUnlockTable.RequiredHqLevel(_unlockGroupContent.unlockGroup).ToString();
            // Both texts get the same string; for example, a requirement of 7 puts "7" in place of
            // [VALUE].
            unlockText.text = RebornLocalization.GetAndReplace(UNLOCK_NEW_FIGHTER_CLASS_MIN_HQ, "[VALUE]", requiredHqLevel);
            RebornLocalizationExt.ArabicFix(unlockText);
            unlockTextRed.text = RebornLocalization.GetAndReplace(UNLOCK_NEW_FIGHTER_CLASS_MIN_HQ, "[VALUE]", requiredHqLevel);
            RebornLocalizationExt.ArabicFix(unlockTextRed);

            if (!shouldShowUnlockText) {
                infoText.gameObject.SetActive(false);
                unlockText.gameObject.SetActive(false);
                infoTextUnlock.gameObject.SetActive(true);
                unlockTextRed.gameObject.SetActive(true);
            } else {
                infoText.gameObject.SetActive(true);
                unlockText.gameObject.SetActive(true);
                infoTextUnlock.gameObject.SetActive(false);
                unlockTextRed.gameObject.SetActive(false);
            }

        }

        // This check runs last, so coming-soon groups never show a requirement text, whichever
        // branch ran above.
        if (_fighterUnlockTable.IsComingSoon(_unlockGroupContent.unlockGroup) == true) {
            unlockText.gameObject.SetActive(false);
            unlockTextRed.gameObject.SetActive(false);
        }

        // Moves the skill icons' container back to its local origin so each opening starts from
        // the same place.
        iconSkillDefault.transform.parent.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Returns the first inactive pooled icon, or clones iconSkillDefault under the same parent and
    /// adds the clone to the pool; either way the icon is activated before it is returned.
    /// </summary>
    private FighterDetailSkill GetIconFromPool() {

        FighterDetailSkill _icon = null;

        for (int i = 0; i < iconSkillList.Count; i++) {
            if (!iconSkillList[i].gameObject.activeSelf) {
                _icon = iconSkillList[i];
                break;
            }
        }

        if (_icon == null) {

            Transform parent = iconSkillDefault.transform.parent;

            _icon = (FighterDetailSkill) Instantiate(iconSkillDefault, parent);
            iconSkillList.Add(_icon);
        }

        _icon.gameObject.SetActive(true);

        return _icon;
    }

    private void SetIconsToInactive() {
        for (int i = 0; i < iconSkillList.Count; i++) {
            iconSkillList[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same rule as the tile: a type is unlocked when the HQ level meets the requirement or the
    /// in-app flag is set.
    /// </summary>
    private bool IsTypeUnlock(FighterTypeUnlockSO _fighterUnlockTable, FighterTypeUnlockSO.UnlockGroup _type) {
        int hqLevel = GameFSM.gameData.GetHqLevel();
        int requiredHqLevel = _fighterUnlockTable.RequiredHqLevel(_type);
        bool isUnlockByInApp = _fighterUnlockTable.IsUnlockByInApp(_type);

        return requiredHqLevel <= hqLevel || isUnlockByInApp;
    }
}
