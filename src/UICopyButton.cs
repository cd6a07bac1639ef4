/*
 * Attaches a click handler to the required Button when the component wakes; the handler's body is
 * empty.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UICopyButton : MonoBehaviour
{
    [SerializeField] private Text target;

    private void Awake()
    {
        Button button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
	}
	
    private void OnClick()
    {
    }
}
