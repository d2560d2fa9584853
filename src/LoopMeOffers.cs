using UnityEngine;

public class LoopMeOffers : MonoBehaviour{
	private static LoopMeOffers m_Component = null;
	public static LoopMeOffers comp { get{ return m_Component; } }
	
	public LoopMe LoopMeClass;
    // Use this for initialization
    void Start()
    {
        m_Component = this;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Show only calls Load on the assigned LoopMe object; it fails if LoopMeClass is not set in
    /// the inspector.
    /// </summary>
    public void Show()
    {
        LoopMeClass.Load();
    }

}
