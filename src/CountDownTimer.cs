/*
 * Counts down the given seconds once per frame in the first child Text as minutes:seconds, then
 * shows 0:00 and runs the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CountDownTimer : MonoBehaviour
{
    public delegate void doAfter();
    public void StartTimer(float second, doAfter func)
    {
        StartCoroutine(countDown(second, GetComponentInChildren<Text>(), func));
    }
    IEnumerator countDown(float time, Text text, doAfter func)
    {
        while (time>0)
        {
            // Truncates the time first, so 125.7 seconds shows 2:05.
            text.text = string.Format("{0}:{1:00}", (int)time / 60, (int)time%60);
            yield return null;
            time -= Time.deltaTime;
        }
        text.text = "0:00";
        func();
    } 
}
