using UnityEngine;


/// <summary>
/// Renders one weapon model into the window's thumbnail.
/// </summary>
public class SeasonEventMerchantWindowWeapons : MonoBehaviour
{
    const string THUMBNAIL_NAME = "DEFAULT_PORTRAIT";
    
    /// <summary>
    /// Instantiates a 3d model and captures it creating a thumbnail to display in the window.
    /// </summary>
    public void Initialize(string _path)
    {
        EquipableItemData data = new EquipableItemData(_path);

        FENLAREXEquipableItemManager.Instance.CreateItemAsync(data, (item) =>
        {
            if (item == null)
            {
                return;
            }

            // If the window was destroyed during loading, the model is destroyed as well.
            if (this == null)
            {
                Destroy(item.gameObject);
                return;
            }

            // If the slot was hidden during loading, the model is destroyed instead of captured.
            if (!gameObject.activeSelf)
            {
                Destroy(item);
                return;
            }

            GetComponent<Thumbnail>().TakeSnapshot(item.name, item.gameObject, THUMBNAIL_NAME);

        });
    }

    public void OnDestroy() 
    {
        StopAllCoroutines();
    }
}
