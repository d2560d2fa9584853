/*
 * A cloneable part that holds a base wheel radius and separate width and radius scales for the
 * front and back wheels.
 */
using UnityEngine;

public class CloneableWheel : CloneablePart
{
	public float m_Radius = 0.5f;
	public float m_BackRadiusScale = 1.0f;
	public float m_BackWidthScale = 1.0f;
	public float m_FrontRadiusScale = 1.0f;
	public float m_FrontWidthScale = 1.0f;

	//-------------------------------------------------------------------
	protected override void Start()
	{
		base.Start();
	}
}
