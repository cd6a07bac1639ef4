/*
 * Holds a single string identifier for one entry.
 */
using UnityEngine;

public class CollectionEntry
{
    public string id;
}
