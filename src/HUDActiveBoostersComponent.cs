/*
 * Shows this HUD element only while BoosterManager reports active boosters, checking about once a
 * second from Update. It also hides the particle effect while windows are open.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDActiveBoostersComponent : MonoBehaviour
{
    public ParticleSystem activeBoosterParticles;

    private float timeCounter;

    private void Update()
    {
        // Countdown in seconds: a check runs when it reaches zero, then it resets to 1. With 0.4 s
        // frames it goes 0.6, 0.2, -0.2, so the check happens on the third frame.
        timeCounter -= Time.deltaTime;

        if(timeCounter <= 0.0f)
        {
            CheckActiveBoosters();
            timeCounter = 1.0f;
        }
    }

    private void OnEnable()
    {
        // Restarting the countdown here means the first check comes about one second after
        // enabling.
        timeCounter = 1.0f;

        FENLAREXWindow.OnWindowsOpen += FENLAREXWindow_OnWindowsOpen;
        FENLAREXWindow.OnWindowsClose += FENLAREXWindow_OnWindowsClose;
    }

    private void OnDisable()
    {
        FENLAREXWindow.OnWindowsOpen -= FENLAREXWindow_OnWindowsOpen;
        FENLAREXWindow.OnWindowsClose -= FENLAREXWindow_OnWindowsClose;
    }

    void FENLAREXWindow_OnWindowsClose()
    {
        activeBoosterParticles.gameObject.SetActive(true);
    }

    void FENLAREXWindow_OnWindowsOpen()
    {
        activeBoosterParticles.gameObject.SetActive(false);
    }

    public void CheckActiveBoosters()
    {
        List<ConsumableBoosterPrefab> activeBoosters = BoosterManager.Instance.GetActiveBoosters();

        // A null list and an empty list both hide the element.
        if(activeBoosters != null && activeBoosters.Count > 0)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
