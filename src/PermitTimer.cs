/*
 * Each frame, while race permits are below the maximum, grants any permits now due and exposes the
 * minutes and seconds until the next one. At the maximum, both values read zero. Times are seconds
 * from the start of the year on the local clock. The stored permit gap is in milliseconds, hence
 * the divisions by 1000.
 */
using System;
using UnityEngine;
using P31;

public class PermitTimer : MonoBehaviour
{	
	private int m_MinutesToWait;
	private int m_SecondsToWait;
	
	public int minutesToWait
	{
		get
		{
			return m_MinutesToWait;
		}
	}
	
	public int secondsToWait
	{
		get
		{
			return m_SecondsToWait;
		}
	}
    
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (PlayerProgress.GetRacePermits() < PlayerProgress.GetMaxRacePermits() )
		{
			System.DateTime now = System.DateTime.Now;
			
			int timeNow = now.DayOfYear * 24 * 60 * 60 
						+ now.TimeOfDay.Hours * 60 * 60
						+ now.TimeOfDay.Minutes * 60
						+ now.TimeOfDay.Seconds;
						
			int timeForNextPermit = PlayerProgress.GetTimeForNextPermit();
			
			if (timeNow > timeForNextPermit)
			{
				int delta = timeNow - timeForNextPermit;
				// Grants one permit for passing the due time plus one per full gap after it. A 600
				// s gap and a delta of 1300 give div = 2 + 1 = 3, which is then capped at the
				// maximum.
				int div = delta / ( PlayerProgress.GetTimeGapForPermits() / 1000 );
				div++;
				
				if ( PlayerProgress.GetRacePermits() + div > PlayerProgress.GetMaxRacePermits() )
				{
					div = PlayerProgress.GetMaxRacePermits() - PlayerProgress.GetRacePermits();
				}
				
				PlayerProgress.SetRacePermits( PlayerProgress.GetRacePermits() + div );
				
				timeForNextPermit = timeNow + PlayerProgress.GetTimeGapForPermits() / 1000;
				PlayerProgress.SetTimeForNextPermit( timeForNextPermit );
			}
			
			int timeToWait = timeForNextPermit - timeNow;
			// Clamps the wait to one gap if the stored due time lies further ahead than that.
			if ( timeToWait > PlayerProgress.GetTimeGapForPermits() / 1000 )
			{
				timeForNextPermit = timeNow + PlayerProgress.GetTimeGapForPermits() / 1000;
				PlayerProgress.SetTimeForNextPermit( timeForNextPermit );
			
				timeToWait = PlayerProgress.GetTimeGapForPermits() / 1000;
			}
			
			int mins = timeToWait/60;
			int secs = timeToWait - ( mins * 60 );
			
			m_MinutesToWait = mins;
			m_SecondsToWait = secs;
		}
		else 
		{
			m_MinutesToWait = 0;
			m_SecondsToWait = 0;
		}
	}
}
