/*
 * Wraps an object array in a class so it passes by reference.
 */
using UnityEngine;

public class TimerCallBackData
{
    public object[] dataCallback;
}
