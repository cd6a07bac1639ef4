using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The row of stages of a chained event: one node per stage the HQ level lets play, marked as won,
/// current or still to come (its "Number" child), with its "Chest" child shown on the stages with a
/// special reward. When interactable a node opens that stage's details.
/// </summary>
public class ChainedModule : MonoBehaviour
{
    private const string NUMBER_CHILD = "Number";
    private const string CHEST_CHILD = "Chest";

    public GameObject stageNodeTemplate;
    public Text fighterRestrictionLabel;
    public Color wonColor = Color.green;
    public Color currentColor = Color.yellow;
    public Color lockedColor = Color.gray;

    private readonly List<GameObject> nodes = new List<GameObject>();

    /// <summary>
    /// _currentStage is the stage being (or to be) played; the fighter restriction index selects
    /// the round whose class limits the current node shows.
    /// </summary>
    public void Initialize(SerializableChainedMatch _match, int _currentStage, int _roundFighterRestrictionIndex, bool _interactable, int _hqLevel)
    {
        foreach (GameObject node in this.nodes)
        {
            Destroy(node);
        }
        this.nodes.Clear();
        this.stageNodeTemplate.SetActive(false);

        int number = 0;
        for (int i = 0; i < _match.stages.Length; i++)
        {
            SerializableChainedMatch.Stage stage = _match.stages[i];
            if (!stage.StageCanBePlayed(i, _hqLevel))
            {
                continue;
            }
            number++;

            GameObject node = Instantiate(this.stageNodeTemplate);
            node.transform.SetParent(this.stageNodeTemplate.transform.parent, false);
            node.SetActive(true);
            this.nodes.Add(node);

            Transform numberChild = node.transform.Find(NUMBER_CHILD);
            Text label = numberChild != null ? numberChild.GetComponent<Text>() : null;
            if (label != null)
            {
                label.text = number.ToString();
                label.color = i < _currentStage ? this.wonColor : i == _currentStage ? this.currentColor : this.lockedColor;
            }

            Transform chest = node.transform.Find(CHEST_CHILD);
            if (chest != null)
            {
                chest.gameObject.SetActive(stage.hasSpecialReward);
            }

            if (i == _currentStage && stage.fighterClassRestrictions != null && stage.fighterClassRestrictions.Length > _roundFighterRestrictionIndex && this.fighterRestrictionLabel != null)
            {
                FighterClassRestrictionsSV restriction = stage.fighterClassRestrictions[_roundFighterRestrictionIndex];
                this.fighterRestrictionLabel.text = restriction.quantity > 0 ? restriction.quantity.ToString() : string.Empty;
            }

            RebornButton button = node.GetComponent<RebornButton>();
            if (button != null)
            {
                button.interactable = _interactable;
                int stageIndex = i;
                if (_interactable)
                {
                    button.OnClickEvent += (GameObject _source) => MapHud.Instance.stageInfoWindow.Open(_match, stageIndex, _hqLevel);
                }
            }
        }
    }
}
