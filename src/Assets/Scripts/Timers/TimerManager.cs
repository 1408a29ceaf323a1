using UnityEngine;
using System.Collections.Generic;

public static class TimerManager
{
    // Initializing an intial list, which will be increased if more needed based 
    // on intitial amount sent.
    static List<TimerClass> timerList;
    #region manager controls
    /// <summary>
    /// Must run before any other method here except CheckIfTimerManagerWasInitiated, which
    /// tolerates the null list. Calling it again replaces the list without stopping the old timers.
    /// </summary>
    public static void InitTimerManager(int amountOfTimers)
    {
        timerList = new List<TimerClass>();
        for (int i = 0; i < amountOfTimers; i++)
        {
            TimerClass timer = new TimerClass();
            timer.isActive = false;
            timerList.Add(timer);
        }
    }
	// destroy the timers but make sure to clean up all the delegates and all the destroyed timers at the same time
	// this helps prevent some unnecessary clutter/uncleaned memory that can show up later
	public static void DestroyAndCleanUp()
	{
		int t = timerList.Count;
		for (int i = 0; i < t; i++)
		{
			if (timerList[i] != null)
			{
				timerList[i].StopTimer();
				timerList[i].setTimerCompletedCallback(null);
				timerList[i].setTimerCompletedWithParameters(null, null);
			}
		}
        timerList.Clear();
    }
	/// <summary>
	/// Also false after DestroyAndCleanUp, which empties the list, or after initialising with zero
	/// timers.
	/// </summary>
	public static bool CheckIfTimerManagerWasInitiated()
	{
		if (timerList == null)
		{
			return false;
		}
		if(timerList.Count > 0) 
		{
			return true;
		}
		return false;
	}
    public static void PauseAllTimers(bool theValue)
    {
        int t = timerList.Count;
        for (int i = 0; i < t; i++)
        {
            TimerClass tempTimer = timerList[i];
            tempTimer.PauseTimer(theValue);
        }
    }
    public static void StopAllTimers()
    {
        int t = timerList.Count;
        for (int i = 0; i < t; i++)
        {
            TimerClass tempTimer = timerList[i];
            tempTimer.StopTimer();
			tempTimer.setTimerCompletedCallback(null);
			tempTimer.setTimerCompletedWithParameters(null, null);
		}
    }
    public static void StopTimer(TimerClass.EvntTimerCompleted newcallback)
    {
        int t = timerList.Count;
        for (int i = 0; i < t; i++)
        {
            TimerClass tempTimer = timerList[i];
            if (tempTimer.GetTimerIsActive())
            {
                // Delegates are equal when they have the same method on the same target. Every
                // active match is stopped, not just the first.
                if (tempTimer.E_EvntTimerCompleted == newcallback)
                {
                    tempTimer.setTimerCompletedCallback(null);
					tempTimer.setTimerCompletedWithParameters(null, null);
					tempTimer.StopTimer();
                }
            }
        }
    }
    public static void StopTimerWithParametersCallback(TimerClass.EvntTimerCompletedParameters newcallback)
    {
        int t = timerList.Count;
        for (int i = 0; i < t; i++)
        {
            TimerClass tempTimer = timerList[i];
            if (tempTimer.GetTimerIsActive())
            {
                if (tempTimer.E_EvntTimerCompletedParameters == newcallback)
                {
                    tempTimer.setTimerCompletedCallback(null);
					tempTimer.setTimerCompletedWithParameters(null, null);
					tempTimer.StopTimer();
                }
            }
        }
    }
	// makeshift getter for timer that is not active
	public static TimerClass GetUnusedTimer() 
	{
		// The returned timer is not reserved, so the next call or a StartTimer can hand it out
		// again until it is started. Returns null when all timers are active, paused ones
		// included.
		int t = timerList.Count;
		for (int i = 0; i < t; ++i )
		{
			TimerClass tempTimer = timerList[i];
			if (tempTimer.GetTimerIsActive() == false) 
			{
				return tempTimer;
			}
		}
		return null;
	}
    public static bool StartTimer(float timerValue, TimerClass.EvntTimerCompleted newcallback)
    {
        bool foundAll = false; // determining if we looked at all timers, so that we can create a new one if needed
		int t = timerList.Count;
		for (int i = 0; i < t; i++)
        {
            TimerClass tempTimer = timerList[i];
			if (tempTimer.GetTimerIsActive() == false)
            {
                // Both delegates are cleared so that a parameter callback left from an earlier use
                // does not fire alongside the new one.
                tempTimer.setTimerCompletedWithParameters(null, null);
				tempTimer.setTimerCompletedCallback(null); 
                //reset any old delegates just to make sure we accidentally call something we do not want to call
                // set the delegate to the newly sent callback
				tempTimer.setTimerCompletedCallback(newcallback); 
				tempTimer.StartTimer(timerValue,true);
                return true;
            }
            else
            {
                foundAll = true;
            }
        }
        // The loop returns on the first inactive timer, so reaching here means every timer is busy
        // (foundAll is set) or the list is empty. A timer is therefore always added, and false is
        // never returned.
        if (foundAll || t == 0)
        {
            TimerClass newTimer = new TimerClass();
            newTimer.isActive = false;
            timerList.Add(newTimer);
            newTimer.setTimerCompletedCallback(newcallback);
            newTimer.StartTimer(timerValue, true);
            return true; // we got one
        }
        return false; // we did not find one
    }
	public static bool StartTimer(float timerValue, TimerClass.EvntTimerCompletedParameters newcallback,params object[] args)
	{
		bool foundAll = false; // determining if we looked at all timers, so that we can create a new one if needed
		int t = timerList.Count;
		for (int i = 0; i < t; i++)
		{
            TimerClass tempTimer = timerList[i];
			if (tempTimer.GetTimerIsActive() == false)
			{
				tempTimer.setTimerCompletedWithParameters(null, null);
				tempTimer.setTimerCompletedCallback(null);
				//reset any old delegates just to make sure we accidentally call something we do not want to call
				// set the delegate to the newly sent callback
				tempTimer.setTimerCompletedWithParameters(newcallback, args);
				tempTimer.StartTimer(timerValue,true);
				return true;
			}
			else
			{
				foundAll = true;
			}
		}
        if (foundAll || t == 0)
        {
            TimerClass newTimer = new TimerClass();
            newTimer.isActive = false;
            timerList.Add(newTimer);
            newTimer.setTimerCompletedWithParameters(newcallback, args);
            newTimer.StartTimer(timerValue, true);
            return true; // we got one
        }
        return false; // we did not find one
	}
	#endregion
	#region updating
    public static void UpdateTimers()
    {
        // Count is read once, so a timer added by a callback during this pass first counts down
        // next frame. The firing timer is still active during its own callbacks, so they cannot be
        // handed it.
        int t = timerList.Count;
        for (int i = 0; i < t; ++i)
        {
            TimerClass tempTimer = timerList[i];
            if (tempTimer.isActive)
                tempTimer.UpdateTimer();
        }
    }
	#endregion
}
