/*
 * Keeps one AudioSource silent or at the effects volume, depending on broadcasts. Pause, Completed
 * and Failed set a paused flag, while unpause, Play and Restart clear it. Update rewrites the
 * volume every frame, so a change to sfxVolume is heard while unpaused.
 */
using UnityEngine;

public class ModifySpotFXVolume : CustomMonoBehaviour, IBroadcastListener
{
		public AudioSource sourceIn;
		
		private bool m_Paused;

		private void Start()
		{
			broadcasts = new string[] { "StuntBroadcast", "PauseStateChangedBroadcast"};
			listenToBroadcasts = true;
			// Starts paused, so the source stays silent until Play, Restart or an unpause arrives.
			m_Paused = true;
		}

		private void Update()
		{
			if(m_Paused)
			{
				sourceIn.volume = 0;
			}

			else
			{
				sourceIn.volume = Settings.comp.sfxVolume;
			}
		}
	
		public bool Listen(IBroadcast broadcast)
		{
		
			if(broadcast.name == "PauseStateChangedBroadcast")
			{
				bool state = (bool)broadcast.content;
				
				if(state == true)
				{
					m_Paused = true;
				}
				
				else // Unpaused
				{
					m_Paused = false;
				}
			}
			
			if(broadcast.name == "StuntBroadcast")
			{
				StuntBroadcast.Content state =  (StuntBroadcast.Content) broadcast.content;
				
				if(state == StuntBroadcast.Content.Play)
				{
					m_Paused = false;
				}
				
				if(state == StuntBroadcast.Content.Completed)
				{
					m_Paused = true;
				}
				
				if(state == StuntBroadcast.Content.Restart)
				{
					m_Paused = false;
				}
				
				if(state == StuntBroadcast.Content.Failed)
				{
					m_Paused = true;
				}
				
			}

		return false;
				
		}
}
