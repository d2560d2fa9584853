/*
 * Singleton whose Play shows one fixed movie fullscreen on black, unscaled and cancellable by
 * input, then disables this component.
 */
using UnityEngine;
using System.Collections.Generic;

public class SplashMovie : MonoBehaviour
{
	[System.Serializable]
	public class Movie
	{
		public RuntimePlatform m_Platform;
		public int m_ScreenWidth;
		public int m_ScreenHeight;
		public string m_Name = string.Empty;
	}
	
	static SplashMovie m_Instance;
	
	public List<SplashMovie.Movie> m_MovieList = new List<SplashMovie.Movie>();
	
	public static SplashMovie instance
	{
		get { return m_Instance; }
	}
	
	void Awake()
	{
		m_Instance = this;	
	}
	
	void Start()
	{
	}
	
	public void Play()
	{
		string movieName = null;
		
		movieName = "EVLEDEX_Masterbrand_Animation_Retina_Landscape.mp4";
		
		if(movieName != null)
		{
			Handheld.PlayFullScreenMovie(movieName, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.None);
		}
		
		enabled = false;
	}
}
