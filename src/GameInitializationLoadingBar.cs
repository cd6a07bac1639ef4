/*
 * Drives a Slider from the game's initialization progress while enabled, starting at 0 and
 * clamping each reported value to the range 0 to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameInitializationLoadingBar : MonoBehaviour
{
    private Slider mySlider;

    void Awake()
    {
        mySlider = GetComponent<Slider>();
        mySlider.value = 0;
    }

    private void OnEnable()
    {
        GameFSM.OnInitializationProgressChange += GameFSM_OnInitializationProgressChange;
    }

    private void OnDisable()
    {
        GameFSM.OnInitializationProgressChange -= GameFSM_OnInitializationProgressChange;
    }

    private void GameFSM_OnInitializationProgressChange(float _percentage)
    {
        mySlider.value = Mathf.Clamp01(_percentage);
    }

    void Update()
    {
    }
}
