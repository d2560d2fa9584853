/*
 * Wraps the TwitterAndroid plugin behind a scene singleton. Start waits for the config,
 * initialises the plugin with the app key and secret, and only then sets the flag that CanPost
 * returns. Callers set textToPost, and optionally imageToPost, before calling Post. Post runs a
 * coroutine that logs in if needed, waits for the login and posts either the text alone or the
 * text with the image, then reports the post to analytics.
 */
using UnityEngine;

///-----------------------------------------------------------------------------

public class TwitterWrapper : MonoBehaviour
{
  public string textToPost    { set { m_TextToPost  = value; } }
  public byte[] imageToPost   { set { m_ImageToPost = value; } }

  static readonly int MaxStatusLength = 140;
  static TwitterWrapper m_Instance = null;

  string m_TextToPost;
  bool   m_CanPost    = false;
  byte[] m_ImageToPost = null;

  public static TwitterWrapper instance
  {
    get { return m_Instance; }
  }

  void Awake()
  {
    m_Instance = this;

    // Outside development builds, the TwitterEventListener found among the children is disabled.
    if (!Debug.isDebugBuild)
    {
      TwitterEventListener tel = GetComponentInChildren<TwitterEventListener>();

      tel.enabled = false;
    }
  }

  System.Collections.IEnumerator Start()
  {
    yield return StartCoroutine(Dravevia.ConfigHandler.WaitUntilReady());

    string key      = Dravevia.ConfigHandler.GetString("TwitterAppKey");
    string secret   = Dravevia.ConfigHandler.GetString("TwitterAppSecret");

    TwitterAndroid.init(key, secret);

    // Until Start reaches this line, CanPost returns false.
    m_CanPost = _CanUserTweet();
  }

  //-----------------------------------------------------------------------------

  void _Login()
  {
    Analytics.instance.NoGameEndOnApplicationPause();

    Dev.Log("TwitterAndroid.login");

    TwitterAndroid.showLoginDialog();
  }

  void _Logout()
  {
    Dev.Log("TwitterAndroid.logout");

    TwitterAndroid.logout();
  }

  bool _IsLoggedIn()
  {
    return TwitterAndroid.isLoggedIn();
  }

  bool _IsTweetSheetSupported()
  {
    return true;
  }

  bool _CanUserTweet()
  {
    return true;
  }

  void _PostStatusUpdate(string status)
  {
    // Status text longer than 140 characters fails this assertion.
    Dev.Assert(status.Length <= MaxStatusLength);

    Dev.Log("TwitterAndroid.postStatusUpdate: {0}", status);

    TwitterAndroid.postUpdate(status);
  }

  void _PostStatusUpdateWithImage(string status, string path)
  {
    Dev.Assert(status.Length <= MaxStatusLength);
  }

  void _PostStatusUpdateWithImage(string status, byte[] image)
  {
    Dev.Assert(status.Length <= MaxStatusLength);

    Dev.Log("TwitterAndroid.postStatusUpdate: {0} ", status);

    TwitterAndroid.postUpdateWithImage(status, image);
  }

  public bool CanPost()
  {
    return m_CanPost;
  }

  public void Post()
  {
    if (_CanUserTweet())
    {
      Dev.Log("Twitter.Post: User can tweet");

      // Restarting cancels any earlier post coroutine that is still waiting for the login.
      StopAllCoroutines();

      if (!string.IsNullOrEmpty(m_TextToPost))
      {
        Dev.Log(Time.frameCount + " Starting PostCoroutine.");

        StartCoroutine(PostCoroutine());
      }
    }
    else
    {
      Dev.Log("Twitter.Post: User cannot tweet");
    }
  }

  System.Collections.IEnumerator PostCoroutine()
  {
    if (!_IsLoggedIn())
    {
      Dev.Log("Not logged in to Twitter.  Trying to login now.");

      _Login();
    }

    // timeOut drops by 1 after each one-second wait, and the loop quits only once it is below
    // zero: 10, 9, …, 0, then -1. The wait therefore lasts up to 11 seconds.
    float timeOut = 10.0f;
    while (!_IsLoggedIn())
    {
      float wait = 1.0f;

      yield return new WaitForSeconds(wait);

      timeOut -= wait;
      if (timeOut < 0.0f)
      {
        Dev.Log("Timed out.");

        yield break;
      }

      Dev.Log("Still trying to log in to Twitter.");
    }

    if (_IsLoggedIn())
    {
      Dev.Log("Logged in to Twitter.");

      Dev.Log("Posting status update '" + m_TextToPost + "' to Twitter.");

      // With text but no image, the plain update is sent; null text ends the coroutine without
      // reporting to analytics.
      if (m_TextToPost != null && m_ImageToPost == null)
      {
        _PostStatusUpdate(m_TextToPost);
      }
      else if (m_TextToPost != null && m_ImageToPost != null)
      {
        _PostStatusUpdateWithImage(m_TextToPost, m_ImageToPost);
      }
      else
      {
        yield break;
      }

	  Game.comp.analytics.TwitterPost();
    }
  }
}
