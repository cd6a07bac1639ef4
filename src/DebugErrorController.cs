/*
 * Shows an on-screen error badge that survives scene loads. Each received log of type Error,
 * Assert or Exception whose text lacks "[ERROR]" bumps a counter, shows the canvas and restarts
 * the pop animation. The canvas hides and the count resets only after timeVisible seconds pass
 * with no new error.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class DebugErrorController : MonoBehaviour
{
    public Canvas canvas;
    public Text counter;
    public Image image;
    private float timeVisible = 10;
    private int numberOfErrors;

    void Awake(){
        DontDestroyOnLoad(gameObject);
        Application.logMessageReceived += OnCapturedLog;
        canvas.enabled = false;
    }

    void OnCapturedLog(string _condition, string _stacktrace, LogType _type){
        bool useMessage = true;
        useMessage = !_condition.Contains("[ERROR]");
        if(_type == LogType.Log || _type == LogType.Warning){
            useMessage = false;
        }
        if(!useMessage){
            return;
        }
        numberOfErrors ++;
        counter.text = numberOfErrors.ToString();
        canvas.enabled = true;
        StopAllCoroutines();
        StartCoroutine(DoAnim());
    }

    IEnumerator DoAnim(){
        image.transform.localScale = Vector3.one * 2;
        float counterTime = 0;
        // The scale moves from 2 to 1 at 3 units of vector length per second, which takes about
        // 0.58 s for a length of √3. That time counts toward timeVisible.
        while((image.transform.localScale.x - 1) > 0.01f){
            image.transform.localScale = Vector3.MoveTowards(image.transform.localScale, Vector3.one, Time.deltaTime * 3);
            yield return new WaitForEndOfFrame();
            counterTime += Time.deltaTime;
        }
        while(counterTime < timeVisible){
            yield return new WaitForEndOfFrame();
            counterTime += Time.deltaTime;
        }
        canvas.enabled = false;
        numberOfErrors = 0;
    }
}
