/*
 * A countdown timer that only advances when its owner calls UpdateTimer each frame. Each call adds
 * the frame's delta time, and once the count reaches the waiting time the timer resets the count
 * and fires the plain callback, then the parameter callback with the stored data, then
 * deactivates. Start methods arm it, StopTimer disarms it, and PauseTimer freezes the count
 * without disarming.
 */
using UnityEngine;

public class TimerClass
{
	// Delegates needed to send out calls back to any class
	public delegate void EvntTimerCompleted();
	public EvntTimerCompleted E_EvntTimerCompleted;
	
	public delegate void EvntTimerCompletedParameters(TimerCallBackData callback);
	public EvntTimerCompletedParameters E_EvntTimerCompletedParameters;
	
	private float timer = 0;
	public bool isActive = false;
	private bool isPaused = false;
	private float waitingTime = 2;
	private TimerCallBackData timerCallback = new TimerCallBackData();
	public TimerClass()
	{

	}
	public void setTimerCompletedCallback(EvntTimerCompleted newcallback)
	{
		E_EvntTimerCompleted = newcallback;
	}
	public void setTimerCompletedWithParameters(EvntTimerCompletedParameters newcallback,params object[] args)
	{
		E_EvntTimerCompletedParameters = newcallback;
		timerCallback.dataCallback = args;
	}
	public bool GetTimerIsActive()
	{
		return isActive;
	}
	public float GetTimerValue()
	{
		return timer;
	}
	public float GetWaitingTimer()
	{
		return waitingTime;
	}
	public TimerCallBackData ReturnTimerData()
	{
		return timerCallback;
	}
	public void PauseTimer(bool thePause)
	{
		isPaused = thePause;
	}
	public void StartTimer(float waitValue, bool _isActive)
	{
		waitingTime = waitValue;
		timer = 0;
		isActive = _isActive;
	}
	public void StartTimerParameters(float waitValue,bool _isActive, params object[] args)
	{
		waitingTime = waitValue;
		timerCallback.dataCallback = args;
		timer = 0;
		isActive = _isActive;
	}
	public void StopTimer()
	{
		isActive = false;
		// A stopped timer keeps a 99999-second wait and a zero count until a start call sets a
		// real wait again.
		waitingTime = 99999;
		timer = 0;
	}
	public void UpdateTimer()
	{
		if (isActive && !isPaused)
		{
			timer += Time.deltaTime;
			if (timer >= waitingTime)
			{
				timer = 0;
				if (E_EvntTimerCompleted != null)
				{
					E_EvntTimerCompleted();
				}
				if (E_EvntTimerCompletedParameters != null)
				{
					E_EvntTimerCompletedParameters(timerCallback);
				}
				// Deactivation comes after both callbacks, so the timer still reports active while
				// they run.
				isActive = false;
			}
		}
	}
}
