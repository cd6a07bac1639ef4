/*
 * Abstract component whose subclasses supply an id string and an active-task limit.
 */
using UnityEngine;

public abstract class AbstractEntity : MonoBehaviour
{
	public abstract int GetMaxActivesTasks();
	
	public abstract string GetId();
}
