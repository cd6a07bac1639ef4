/*
 * Each call to OpenWindonw spawns one chest under each chest placeholder and one single-player
 * event object under each event placeholder, placed at the placeholder's origin. Repeated calls
 * add more copies, since nothing here removes earlier ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class TestWindows : MonoBehaviour
{
    public GameObject singlePlayerEvent;
    public GameObject chest;
    public List<GameObject> chestPlaceHolder = new List<GameObject>();
    public List<GameObject> singlePlayerPlaceHolders = new List<GameObject>();

    public void OpenWindonw()
    {
        for (int i = 0; i < chestPlaceHolder.Count; i++)
        {
            GameObject instance = Instantiate(chest);
            // SetParent keeps the world position, so the local position is reset to zero
            // afterwards.
            instance.transform.SetParent(chestPlaceHolder[i].transform);
            instance.transform.localPosition = new Vector3(0, 0, 0);
        }

        for (int i = 0; i < singlePlayerPlaceHolders.Count; i++)
        {
            GameObject instance = Instantiate(singlePlayerEvent);
            instance.transform.SetParent(singlePlayerPlaceHolders[i].transform);
            instance.transform.localPosition = new Vector3(0, 0, 0);
        }
        
    }
}
