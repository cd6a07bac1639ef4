/*
 * Polls Application.internetReachability in a loop coroutine started on enable, waiting
 * checkInterval real seconds between checks. It raises the static found or lost callback when the
 * result differs from the last one seen. The nullable lastState keeps that result between checks,
 * and Reset clears it so the next check acts as a first one. A first check can report a lost
 * connection but never a found one.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Watches the device's reachability every few seconds (or at once with ForceCheck) and raises
/// OnInternetConnectionFound / OnInternetConnectionLost when it changes.
/// </summary>
public class InternetConnectionChecker : MonoBehaviour
{
    public delegate void InternetConnectionFound();
    public delegate void InternetConnectionLost();

    public static InternetConnectionFound OnInternetConnectionFound;
    public static InternetConnectionLost OnInternetConnectionLost;

    public float checkInterval = 5f;

    /// <summary>
    /// Null until the first check finishes, or after Reset.
    /// </summary>
    private bool? lastState;

    public bool InternetAvailable { get; private set; }
    public bool DoingCheck { get; private set; }

    private void OnEnable()
    {
        // Every enable starts another loop coroutine.
        this.StartCoroutine(this.CheckLoop());
    }

    public void ForceCheck()
    {
        // Runs beside the loop, so two checks can overlap; both write the same state.
        this.StartCoroutine(this.Check());
    }

    /// <summary>
    /// Forgets the known state, so the next check reports whatever it finds.
    /// </summary>
    public void Reset()
    {
        this.lastState = null;
    }

    private IEnumerator CheckLoop()
    {
        while (true)
        {
            yield return this.Check();
            // Realtime wait, so Time.timeScale does not stretch the interval.
            yield return new WaitForSecondsRealtime(this.checkInterval);
        }
    }

    private IEnumerator Check()
    {
        this.DoingCheck = true;
        // Waits one frame before reading, so DoingCheck stays true for at least a frame.
        yield return null;
        bool available = Application.internetReachability != NetworkReachability.NotReachable;
        this.InternetAvailable = available;
        this.DoingCheck = false;

        // An unchanged result raises nothing. Comparing a null lastState with a bool is false, so
        // a first check always goes on.
        if (this.lastState == available)
        {
            yield break;
        }
        bool hadState = this.lastState.HasValue;
        this.lastState = available;
        // Example: a first check that finds the network has hadState false and raises nothing,
        // while a first check that finds no network still raises lost.
        if (available && hadState && OnInternetConnectionFound != null)
        {
            OnInternetConnectionFound();
        }
        else if (!available && OnInternetConnectionLost != null)
        {
            OnInternetConnectionLost();
        }
    }
}
