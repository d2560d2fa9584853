/*
 * Singleton that runs a car's special part when its button is used and announces each phase with a
 * SpecialTypeBroadcast. BeginUse is accepted only when no type is active and the use count is
 * zero. EndUse clears the type but not the count, so apart from the ram a special works once until
 * a stunt Play or Restart broadcast; that broadcast also stops running effects.
 */
using UnityEngine;
using System.Collections;

public class SpecialType : CustomMonoBehaviour, IBroadcastListener
{
	static SpecialType m_Component = null;
	
	int m_UseCount;
	CarPartData.specialType m_CurrentType;

#region broadcasts
	
	bool IBroadcastListener.Listen(IBroadcast broadcast)
	{
		if(broadcast.name == "StuntBroadcast")
		{
			StuntBroadcast.Content content = (StuntBroadcast.Content) broadcast.content;
			
			// Play or Restart clears both the count and the active type, and stops any jet or
			// two-wheel coroutine mid-run.
			if(content == StuntBroadcast.Content.Play || content == StuntBroadcast.Content.Restart)
			{
				StopAllCoroutines();
				
				m_UseCount = 0;
				m_CurrentType = CarPartData.specialType.S_None;
			}
		}
		
		return false;
	}
	
#endregion	
	
	public static SpecialType comp
	{
		get { return m_Component; }
	}
	
	public bool hasBeenUsed
	{
		get { return m_UseCount > 0; }
	}
	
	protected virtual void Start()
	{
		m_Component = this;
		
		broadcasts = new string[]{"StuntBroadcast"};
		
		listenToBroadcasts = true;
	}
	
	protected virtual void Update()
	{
	}
	
	protected virtual void OnDestroy()
	{
		listenToBroadcasts = false;
	}
	
	public virtual void BeginUse(int index, CarPartData.specialType type, int controlvar)
	{
		if(type == CarPartData.specialType.S_None)
		{
			return;
		}
		
		if(m_CurrentType == CarPartData.specialType.S_None && m_UseCount == 0)
		{
			m_UseCount++;
			m_CurrentType = type;
			
			SpecialTypeBroadcast.Content content = new SpecialTypeBroadcast.Content(SpecialTypeBroadcast.Id.BeginUse, type);
			BroadcastManager.comp.QueueBroadcast(new SpecialTypeBroadcast(content));
			
			switch(type)
			{
			case CarPartData.specialType.S_Jet:
			{
				const float duration = 2.0f;
				const float initialForceBase = 1000000.0f;
				const float sustainedForceBase = 20000.0f;
				
				// Forces scale linearly with controlvar as a percentage: controlvar 50 gives
				// 500000 up front and 10000 per loop pass during the 2-second burst.
				float initialForce = initialForceBase * controlvar / 100.0f;
				float sustainedForce = sustainedForceBase * controlvar / 100.0f;
				
				StartCoroutine(JetCoroutine(initialForce, sustainedForce, duration));
			}
			break;
			
			case CarPartData.specialType.S_Ram:
			{
				// The ram fires only when Car reports no recent trigger and the car is not flying.
				// Resetting m_UseCount lets the ram be begun again after EndUse.
				if(Car.comp.GetRamJustTriggered() == 0 && !Car.comp.isFlying)
				{
					float force = 925000.0f * controlvar / 100.0f;
						
					Ram(force);
					
					Car.comp.SetRamJustTriggered();
				}
			
				m_UseCount = 0;
			}
			break;
			
			case CarPartData.specialType.S_TwoWheels:
			{
				const float swingDelay = 0.225f;
				const float swingBackDelay = 0.225f;
				
				StartCoroutine(TwoWheelsCoroutine(swingDelay, swingBackDelay));
			}
			break;
			
			case CarPartData.specialType.S_Thrower:
			{
				Throw();
			}
			break;
			
			default:
			{
			}
			break;
			}
		}
	}

	public virtual void ContinueUse()
	{
		if(m_CurrentType != CarPartData.specialType.S_None)
		{
			SpecialTypeBroadcast.Content content = new SpecialTypeBroadcast.Content(SpecialTypeBroadcast.Id.ContinueUse, m_CurrentType);
			BroadcastManager.comp.QueueBroadcast(new SpecialTypeBroadcast(content));
		}
	}

	public virtual void EndUse()
	{
		if(m_CurrentType != CarPartData.specialType.S_None)
		{
			SpecialTypeBroadcast.Content content = new SpecialTypeBroadcast.Content(SpecialTypeBroadcast.Id.EndUse, m_CurrentType);
			BroadcastManager.comp.QueueBroadcast(new SpecialTypeBroadcast(content));
			
			m_CurrentType = CarPartData.specialType.S_None;
		}
	}
	
	/// <summary>
	/// True for the four types BeginUse handles; S_None and any other type get no button.
	/// </summary>
	public static bool NeedsButton(CarPartData.specialType type)
	{
		switch(type)
		{
		case CarPartData.specialType.S_Jet:
		case CarPartData.specialType.S_Ram:
		case CarPartData.specialType.S_TwoWheels:
		case CarPartData.specialType.S_Thrower:
		{
			return true;
		}
		
		default:
		{
			return false;
		}
		}
	}
	
	IEnumerator JetCoroutine(float initialForce, float sustainedForce, float duration)
	{
		float time = 0.0f;
		
		CarAddOn addOn = Car.comp.GetAddOnAtLocation(CarLocators.Location.Top);
		
		if(addOn != null)
		{
			addOn.EnableParticleEmitters(duration);
		}

		Rigidbody rigidBody = Car.comp.rigidbody;

		rigidBody.AddForce(initialForce * rigidBody.transform.forward);

		// Pushes once per loop pass, each pass waiting for the next physics step, until the summed
		// Time.deltaTime reaches duration.
		while(time < duration)
		{
			rigidBody.AddForce(sustainedForce * rigidBody.transform.forward);
			
			time += Time.deltaTime;
			
			yield return new WaitForFixedUpdate();
		}
	}
	
	void Ram(float force)
	{
		Rigidbody rigidBody = Car.comp.rigidbody;
		
		rigidBody.AddForce( force * rigidBody.transform.up );
	}
	
	IEnumerator TwoWheelsCoroutine(float swingDelay, float swingBackDelay)
	{
		CarAddOn addOn = Car.comp.GetAddOnAtLocation(CarLocators.Location.Top);
		
		if(addOn != null)
		{
			// Expects the top add-on to have at least one bit with an animation.
			addOn.bits[0].animations[0].Play("PendulumSwing");
		}
		
		// The pendulum swings, then after 0.225 s the car drives on two wheels for as long as Car
		// reports it. After another 0.225 s the pendulum swings back.
		yield return new WaitForSeconds(swingDelay);
		
		Car.comp.StartDrivingOnTwoWheels();
		
		while(Car.comp.GetIsDrivingOnTwoWheels())
		{
			yield return null;
		}

		yield return new WaitForSeconds(swingBackDelay);
		
		if(addOn != null)
		{
			addOn.bits[0].animations[0].Play("PendulumSwingBack");
		}
	}
	
	void Throw()
	{
	}
}
