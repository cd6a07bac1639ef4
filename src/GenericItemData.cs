/*
 * Base item record. Each construction assigns a new GUID string as id, so two items built from the
 * same objPath still get distinct ids.
 */
using System;

[Serializable]
public class GenericItemData
{
    public string id;    
    public string objPath;
    
    public GenericItemData()
    {
        id = System.Guid.NewGuid().ToString();
    }

    public GenericItemData(string _objPath)
    {
        id = System.Guid.NewGuid().ToString();
        objPath = _objPath;
    }
}
