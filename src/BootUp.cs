/*
 * Runs the start-up splash sequence and then loads the "Main" scene. Awake hides every splash
 * texture and object. Start waits for the Android sequence to finish and only then starts LoadCR.
 * The Android sequence skips its early splashes and the movie when AndroidUtils.skipPastMovie is
 * set; AndroidBootup sets it when setup has already completed.
 */
using UnityEngine;
using Dravevia;
using System.Collections;

public class BootUp : MonoBehaviour
{
    public GUITexture   m_EVLEDEXSplash = null;
    public GUITexture   m_LegalSplash = null;
    public GUITexture   m_EVLEDEXVideoStaticSplash = null;
    public GUITexture   m_RalvibexSplash = null;

    public GameObject   m_EVLEDEX = null;
    public GameObject   m_Legal = null;
    public GameObject   m_EVLEDEXVideoStatic = null;
    public GameObject   m_Dravevia = null;

	/// <summary>
	/// Everything starts hidden, so only what the coroutine turns on is ever visible.
	/// </summary>
	private void Awake()
    {
        m_EVLEDEXSplash.enabled             = false;
        m_LegalSplash.enabled           = false;
        m_EVLEDEXVideoStaticSplash.enabled  = false;
        m_RalvibexSplash.enabled       = false;
            
        m_EVLEDEX.active = false;
        m_Legal.active = false;
        m_EVLEDEXVideoStatic.active = false;
        m_Dravevia.active = false;
    }

    private IEnumerator Start()
    {
        // Yielding the nested coroutine makes Start wait for the whole splash sequence before
        // loading begins.
        yield return StartCoroutine(NewSplashCRAndroid());
        StartCoroutine(LoadCR());
	}

    /// <summary>
    /// Same timed sequence without the skip flag, the reboot check or preference writes; its waits
    /// total 3 + 0.5 + 3 + 0.5 + 1.5 + 2 + 0.5 = 11 seconds.
    /// </summary>
    private IEnumerator NewSplashCR()
    {
        m_EVLEDEX.active = true;
        yield return new WaitForSeconds(3f);
        m_EVLEDEX.active = false;
        yield return new WaitForSeconds(.5f);
        m_Legal.active = true;
        yield return new WaitForSeconds(3f);
        m_Legal.active = false;
        yield return new WaitForSeconds(.5f);
        SplashMovie.instance.Play();
        yield return new WaitForSeconds(1.5f);
        
        m_Dravevia.active = true;
        yield return new WaitForSeconds(2f);
        m_Dravevia.active = false;
        yield return new WaitForSeconds(.5f);
    }

    private IEnumerator NewSplashCRAndroid()
    {
        if (!AndroidUtils.skipPastMovie)
        {
            m_EVLEDEX.active = true;
            yield return new WaitForSeconds(3f);
            m_EVLEDEX.active = false;
            yield return new WaitForSeconds(.5f);
            m_Legal.active = true;
            yield return new WaitForSeconds(3f);
            m_Legal.active = false;
            yield return new WaitForSeconds(.5f);
            AndroidUtils.saveSystemTimeToPreferences();
            // The movie and its 1.5 second wait happen only when the reboot state reads 0.
            if(AndroidUtils.getRebootState()==0)
            {
                SplashMovie.instance.Play();
                yield return new WaitForSeconds(1.5f);
            }
        }

        // Resets the saved loading state to 0 (idle), so the next AndroidBootup.Start does not
        // take its readyToRun shortcut.
        AndroidUtils.saveLoadingStateToPreferences(0);

        m_Dravevia.active = true;
        yield return new WaitForSeconds(2f);
        m_Dravevia.active = false;
        yield return new WaitForSeconds(.05f);
    }

    protected IEnumerator LoadCR()
    {
        Dev.Log(Time.realtimeSinceStartup+" "+name+": StartLoad");
 
        // A fixed 2 second pause, and then the scene is loaded by name rather than by index.
        yield return new WaitForSeconds(2f);

        Dev.Log(Time.realtimeSinceStartup + " " + name + ": Application.LoadLevel");
        Application.LoadLevel("Main");
    }
    

}
