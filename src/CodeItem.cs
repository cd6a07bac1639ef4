/*
 * Base for MonoBehaviours that pair a serializable item data object with its prefab asset. On
 * Start, the subclass's Initialize fills whichever half is missing, using the prefab's
 * infoPrefabPath when a prefab is assigned and the existing data otherwise.
 */
using UnityEngine;

public abstract class CodeItem<T, E>: MonoBehaviour where T: GenericItemData, new() where E: GenericItemPrefab
{             
    public T itemData;
    public E itemPrefab;

    public abstract void Initialize(string _objPath);
    public abstract void Initialize(T _itemData);

    protected virtual void Start()
    {
        if(itemPrefab != null)
        {
            Initialize(itemPrefab.infoPrefabPath);
        }
        else if(itemData != null)
        {
            Initialize(itemData);
        }                
    }

    public GenericItemData GetItemData()
    {
        return itemData;
    }    

    public GenericItemPrefab GetItemSO()
    {
        return itemPrefab;
    }
}
