/*
 * Shows an integer as text and can count up to a new value over about twenty frames. Number always
 * holds the target value. A coroutine then rewrites the displayed text frame by frame from the old
 * value to the new one. The format string and number-format provider are used both for the final
 * text and for each step.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

[AddComponentMenu("K HUD/KCounterText")]
public class KCounterText : KText
{
    private enum UpdateMode
    {
        Replace,
        Increase
    }

    private int _number;
    private string _format = "0";
    NumberFormatInfo _provider;

    public int Number
    {
        get { return _number; }
        set
        {
            _number = value;
            // A null provider makes ToString use the current culture's number format.
            Text = value.ToString(_format, _provider);
        }
    }
   
    public void SetFormat(string format, NumberFormatInfo provider)
    {
        _format = format;
        _provider = provider;
    }
    
    public void SetFormat(string format)
    {
        _format = format;
    }

    public void UpdateCounter(int newValue)
    {
        StartCoroutine(UpdateCounterCool(newValue, UpdateMode.Replace));
    }

    public void IncreaseCounterBy(int value)
    {
        StartCoroutine(UpdateCounterCool(value, UpdateMode.Increase));
    }

    /// <summary>
    /// The new format stays in place for every later update, not just this call.
    /// </summary>
    public void IncreaseCounterBy(int value, string format)
    {
        _format = format;
        IncreaseCounterBy(value);
    }
    
    IEnumerator UpdateCounterCool(int value, UpdateMode mode) 
    {
        float progress = 0;
        // The start is the last target. So if a second call arrives mid-animation, it counts from
        // the previous target, not from the number on screen.
        int startingValue = Number;
        int finalValue;
        if(mode == UpdateMode.Increase) 
        {
            finalValue = startingValue + value;
        } 
        else 
        {
            finalValue = value;
        }
        
        // Number jumps to the target at once, so reads during the animation already return the
        // final value.
        Number = finalValue;

        while(progress <= 1) 
        {
            // Each frame advances 0.05 of the way, and Lerp clamps at 1. For example, counting
            // from 100 by 50 shows about 102.5 on the first frame and 150 by the end.
            progress += 0.05f;
            
            float res = Mathf.Lerp(startingValue, finalValue, progress); 
            // Negative in-between values are shown as "0".
            Text = res < 0 ? "0" : res.ToString(_format, _provider);
            yield return null;
        }
    }
}
