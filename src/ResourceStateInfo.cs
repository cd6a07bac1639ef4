/*
 * Shows the current amount of one resource type with its icon. The number uses one color when
 * positive and another when zero or below. Awake fills it in once and, if autoCheck is set,
 * subscribes to resource changes; OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourceStateInfo : MonoBehaviour {
  public Image icon;
  public Text value;
  public ResourceTypes type;
  public Color positiveQuantity;
  public Color zeroQuantity;
  public bool autoCheck;

  #region Unity Methods

  public void Awake() {
    icon.sprite = FENLAREXResourcesManager.Instance.GetResourceIcon(type).sprite;
    UpdateQuantity(type, 0, 0, transform);

    if (autoCheck && FENLAREXResourcesManager.Instance != null) {
      FENLAREXResourcesManager.Instance.OnResourcesModified += UpdateQuantity;
    }
  }

  public void OnDestroy() {
    if (FENLAREXResourcesManager.Instance != null) {
      FENLAREXResourcesManager.Instance.OnResourcesModified -= UpdateQuantity;
    }
  }

  #endregion

  #region Public Methods

  public void UpdateQuantity(ResourceTypes _resource, int _oldQuantity, int _newQuantity, Transform _source) {
    // Ignores the event arguments and rereads the configured type, so a change to any resource
    // refreshes this display.
    int finalResource = FENLAREXResourcesManager.Instance.GetResource(type);
    value.text = finalResource.ToString();
    if (finalResource > 0) {
      this.value.color = positiveQuantity;
    } else {
      this.value.color = zeroQuantity;
    }
  }

  #endregion
}
