/*
 * Builds a prize wheel of twenty segments from STWData and animates it toward a chosen segment.
 * Create lays out the backs, one labelled segment every 18 degrees with a pin each, and a fixed
 * centre cap; STWData.segments must hold exactly NumSegments entries, in wheel order. A caller
 * requests a spin by setting target and then spin. SpinCR runs as a Job that follows the
 * component's enable state and touches the spinning container on its first step, so Create has to
 * run before then. It moves through Ready, Spinning and Done, calling onSpinStarted when it
 * accepts a request and onSpinFinished when the wheel stops.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

[RequireComponent(typeof(STW))]
[RequireComponent(typeof(STWData))]

public class STWWheel : MonoBehaviour
{
	/// <summary>
	/// Unknown is the default until SpinCR first runs; after that the state cycles Ready, Spinning,
	/// Done and back to Ready.
	/// </summary>
	public enum State
	{
		Unknown,
		Ready,
		Spinning,
		Done,
	}

	public Action onSpinStarted;
	public Action<int> onSpinFinished;

	public NuiControlRenderer m_BlendRenderer;
	public NuiControlRenderer m_FontRenderer;

	public AnimationCurve m_Curve;
	public AnimationCurve m_Curve1;

	/// <summary>
	/// Read only while Ready. It is cleared when a spin starts and again when one finishes, so a
	/// request made mid-spin is dropped.
	/// </summary>
	public bool spin = false;
	/// <summary>
	/// Segment index from 0 to 19, read once when a spin is accepted.
	/// </summary>
	public int target = 0;

	State m_State;

	STW m_STW;
	STWData m_STWData;
	
	Job m_SpinJob;

	NuiContainer m_Container;
	NuiContainer m_SpinningWheel;

	/// <summary>
	/// Twenty segments of 18 degrees fill the circle; both the layout and the spin target rely on
	/// that 18.
	/// </summary>
	const int NumSegments = 20;

	Dictionary<STW.PrizeType, string> pngNames;

	public float m_BaseSpeed = 150.0f;
	/// <summary>
	/// Scales peak speed as m_BaseSpeed × (1 + power / 4). The defaults give 150 × 1.125 = 168.75
	/// degrees per second before the curve.
	/// </summary>
	public float power = 0.5f;
	/// <summary>
	/// Evaluated at the fraction of the spin covered so far, from 0 to 1, to scale speed. It has to
	/// stay above zero before 1, or the wheel never reaches its target.
	/// </summary>
	public AnimationCurve m_Curve2;

	string TOKEN = "TOKEN";
	string SPIN_X = "SPIN_x";
	string HIRE_THE_STIG = "HIRE_STIG";
	
	public State state { get { return m_State; } }
	public NuiContainer container { get { return m_Container; } }
	public float rotation { get { return m_SpinningWheel.localRotation; } }

	void Awake()
	{
		// Maps each prize type to its segment texture; Create asserts that every segment's type is
		// present.
		pngNames = new Dictionary<STW.PrizeType, string>();
		pngNames.Add(STW.PrizeType.dollars, "STW_Segment_StigDollar_Normal.png");
		pngNames.Add(STW.PrizeType.hire_the_stig, "STW_Segment_Stig_Normal.png");
		pngNames.Add(STW.PrizeType.nuts, "STW_Segment_Nuts_Normal.png");
		pngNames.Add(STW.PrizeType.permits, "STW_Segment_Permit_Normal.png");
		pngNames.Add(STW.PrizeType.spins, "STW_Segment_Spin_Normal.png");
		pngNames.Add(STW.PrizeType.token, "STW_Segment_TokenA_Normal.png");

		m_STW = GetComponent<STW>();
		m_STWData = GetComponent<STWData>();

		if(Dravevia.TextHandler.isReady)
		{
			TOKEN = Dravevia.TextHandler.GetString("tokenMess");
			SPIN_X = Dravevia.TextHandler.GetString("spintimesXMess");
			HIRE_THE_STIG = Dravevia.TextHandler.GetString("hirethestigwheelMess");
		}

		m_SpinJob = Job.Create(SpinCR());
	}

	void OnEnable()
	{
		m_SpinJob.RunOrResume();
	}
	
	void OnDisable()
	{
		m_SpinJob.Pause();
	}

	public void Create()
	{
		m_Container = NuiContainer.Create("wheel container", new Vector2(177.0f, -48.0f));
		m_Container.parent = m_STW.root;


		NuiContainer r = NuiContainer.Create("rotation offset", Vector2.zero);
		r.parent = m_Container;
		// The spinning container sits under this fixed 27-degree offset, so its localRotation is
		// measured relative to it.
		r.localRotation = 27.0f;

		m_SpinningWheel = NuiContainer.Create("spinning wheel", Vector2.zero);
		m_SpinningWheel.parent = r;
		
		// Four copies of the back texture, rotated by 0, 90, 180 and 270 degrees.
		for(int i = 0; i < 4; ++i)
		{
			NuiPicture wback = NuiPicture.Create("back " + i, m_BlendRenderer, Vector2.zero, "STW_WheelBack_Normal.png", Dravevia.UIDEPTH.M7);
			wback.parent = m_SpinningWheel;
			wback.horizontalAnchor = Nui.HorizontalAnchor.RIGHT;
			wback.verticalAnchor = Nui.VerticalAnchor.BOTTOM;
			wback.localRotation = 90.0f * i;
		}
		
		NuiPicture[] s = new NuiPicture[NumSegments];
		
		Dev.Assert(m_STWData.segments.Count == NumSegments);
		
		for(int i = 0; i < NumSegments; ++i)
		{
			STWData.Segment segment = m_STWData.segments[i];
			
			STW.PrizeType t = segment.prizeType;
			int q = segment.quantity;
			
			Dev.Assert(pngNames.ContainsKey(t));
			string pngName = pngNames[t];
			
			NuiPicture p = NuiPicture.Create("segment " + i, m_BlendRenderer, Vector2.zero, pngName, Dravevia.UIDEPTH.M6);
			p.parent = m_SpinningWheel;
			p.horizontalAnchor = Nui.HorizontalAnchor.RIGHT;
			// Segment i sits at -18 × i degrees, so adding 18 × i in a spin brings segment i to
			// about where segment 0 started.
			p.localRotation = -18.0f * i;
			
			// Prize text
			string ss;
			// Spin prizes show SPIN_X followed by the count. Other numeric prizes use invariant
			// thousands separators, so 25000 reads "25,000" and 0 formats as an empty label.
			if(t == STW.PrizeType.hire_the_stig)
				ss = HIRE_THE_STIG;
			else if(t == STW.PrizeType.spins)
				ss = SPIN_X + q;
			else if(t == STW.PrizeType.token)
				ss = TOKEN;
			else
				ss = q.ToString("#,#", CultureInfo.InvariantCulture);
			
			NuiText label = NuiText.Create("label", m_FontRenderer, new Vector2(-276.0f, 23.0f), ss, 0.45f, Color.white, Dravevia.UIDEPTH.M3);
			label.horizontalAnchor = Nui.HorizontalAnchor.LEFT;
			label.parent = p;
			label.spacing = -2.0f;
			
			s[i] = p;
		}
		
		for(int i = 0; i < NumSegments; ++i)
		{
			NuiPicture wpin = NuiPicture.Create("pin", m_BlendRenderer, new Vector2(-325.0f, 52.0f), "STW_WheelPin_Normal.png", Dravevia.UIDEPTH.M5);
			wpin.parent = s[i];
		}
		
		// Parented to the outer container rather than the spinning wheel, so it stays still.
		NuiPicture wfront = NuiPicture.Create("centre", m_BlendRenderer, Vector2.zero, "STW_WheelFront_Normal.png", Dravevia.UIDEPTH.M4);
		wfront.parent = m_Container;
	}

	IEnumerator SpinCR()
	{
		float initialRot = 0.0f;
		float rot = 0.0f;
		float rotInc = 0.0f;

		int segmentTarget = 0;
		float baseSpeed = 0.0f;
		float speed = 0.0f;

		float rotTarget = 0.0f;

		m_SpinningWheel.localRotation = rot;
		m_State = State.Ready;

		while(true)
		{
			if(m_State == State.Ready)
			{
				if(spin)
				{
					baseSpeed = m_BaseSpeed;

					initialRot = m_SpinningWheel.localRotation;
					rot = initialRot;
					rotInc = 0.0f;
					
					segmentTarget = target;
					
					// Power changes only the speed. The distance is fixed by the target, so higher
					// power reaches the same segment sooner.
					speed = baseSpeed * (1.0f + (power * 0.25f));
					
					m_State = State.Spinning;

					spin = false;


					// The target counts from the start of the current whole turn: at least two full turns, plus one more when the
					// wheel starts past 180 within that turn, then 18 degrees per segment. For example, segment 3
					// from rest gives 720 + 54 = 774. The wheel is never reset, so rotation stays
					// past 360 after the first spin.
					float turnBase = Mathf.Floor(initialRot / 360.0f) * 360.0f;
					rotTarget = turnBase + 720.0f + ((initialRot - turnBase > 180.0f) ? 360.0f : 0.0f) + segmentTarget * 18.0f;
					
				
					if(onSpinStarted != null)
						onSpinStarted();
				}
			}
			else if(m_State == State.Spinning)
			{
				// Progress is the distance covered over the total, and the total is at least 540
				// degrees. For example, from 0 to 774, after 387 degrees t = 0.5 and the speed is
				// speed × m_Curve2(0.5). The last step can pass rotTarget, and that overshoot is
				// kept.
				if(rot < rotTarget)
				{
					float num = rot - initialRot;
					float den = rotTarget - initialRot;

					float t = Mathf.Clamp01(num / den);

					float val = m_Curve2.Evaluate(t);

					rotInc = speed * val;
					rot += rotInc * Time.deltaTime;
					
					m_SpinningWheel.localRotation = rot;
				}
				else
				{
					// Done is handled on the next frame, so onSpinFinished fires one frame after
					// the wheel stops.
					m_State = State.Done;
				}
			}
			else if(m_State == State.Done)
			{
				// Reports the requested segment index rather than reading the final angle.
				if(onSpinFinished != null)
					onSpinFinished(segmentTarget);

				m_State = State.Ready;
				
				// Discards any request made during the spin so it isn't taken as a new one.
				spin = false;
			}

			yield return null;
		}
	}
}
