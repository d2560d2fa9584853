/*
 * Tilts the clacker with the wheel's rotation and plays one click per segment. A job running
 * RotateCR is resumed and paused as the component is enabled and disabled, and Create parents the
 * clacker to the wheel's container.
 */
using UnityEngine;
using System.Collections;

public class STWClacker : MonoBehaviour
{
	public NuiControlRenderer m_BlendRenderer;

	private STWWheel m_STWWheel;
	private Job m_RotateJob;
	private NuiContainer m_Container;

	void Awake()
	{
		m_STWWheel = GetComponent<STWWheel>();
		m_RotateJob = Job.Create(RotateCR());
	}

	void OnEnable()
	{
		m_RotateJob.RunOrResume();
	}

	void OnDisable()
	{
		m_RotateJob.Pause();
	}

	public void Create()
	{	// container
		m_Container = NuiContainer.Create("clacker", new Vector2(-351f, -135f));
		m_Container.parent = m_STWWheel.container;

		// picture
		NuiPicture picture = NuiPicture.Create("picture", m_BlendRenderer, new Vector2(15f, 0f), "STW_Clacker_Normal.png", Dravevia.UIDEPTH.M4);
		picture.parent = m_Container;
	}

	IEnumerator RotateCR()
	{
		float rot = 0;
		int soundState = 0;
	
		while(true)
		{
			// The wheel has 20 segments of 18 degrees each, so r is the position within the
			// current segment. For example, a rotation of 40 gives r = 4.
			float r = Mathf.Repeat(m_STWWheel.rotation, 360f / 20f);
			
			if (r < 4f)
			{	// Against the stop.
				rot = 0f;
			}
			else if (r < 12f)
			{	// Sweeping up.
				// For example, r = 8 gives t = 0.5 and a tilt of -13 degrees.
				float t = 1f-((12f-r)/8f);
				rot = Mathf.Lerp(0f, -26f, t);
			}
			else if (r < 16f)
			{	// Dropping down.
				float t = 1f-((16f-r)/4f);
				rot = Mathf.Lerp(-26f, 0f, t);
			}
			else
			{	rot = 0f;
			}
			
			m_Container.localRotation = rot;

			// State 2 blocks repeat clicks until r leaves the 4 to 13 band and resets the state to
			// 0.
			if (r >= 4f && r <= 13 && soundState == 0)
			{	soundState = 1;
			}
			else if(r >= 13f || r <= 4)
			{	soundState = 0;
			}
			
			if(soundState == 1)
			{	SFX.instance.Play ("stw_wheel_click");
				soundState = 2;
			}

			yield return null;
		}
	}
}
