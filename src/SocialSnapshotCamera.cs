/*
 * Singleton camera that, on TakeSnapshot, switches itself on, aims from one point at another every
 * LateUpdate, copies its render texture to PNG bytes after rendering, then switches off.
 * m_TakeSnapshot steps through Update and OnPostRender: 1 waits a frame, 2 captures, 3
 * deactivates. The PNG file in the temporary cache is written only on the first capture, while
 * imageBytes is refreshed on each capture.
 */
using UnityEngine;

public class SocialSnapshotCamera : MonoBehaviour
{
	public MeshRenderer m_AppStore;
	
	public Vector3 m_LookFromOffset = new Vector3(0.0f, 0.0f, 0.0f);
	public Vector3 m_LookAtOffset = new Vector3(0.0f, 0.0f, 0.0f);
	
	RenderTexture m_RenderTexture;
	Texture2D m_Texture2D;
	Transform m_CarTransform;
	
	Transform m_LookFrom;
	Transform m_LookAt;
	

	bool m_SavePNG = true;
	string imageName = "SocialSnapshot.png";
	
	Camera m_Camera;
	
	int m_TakeSnapshot;

	string imagePath;

	static SocialSnapshotCamera m_Instance;
	
	byte[] m_ImageBytes;
	
	public static SocialSnapshotCamera instance
	{
		get { return m_Instance; }
	}
	
	public string fullPathToImage
	{
		get { return imagePath + imageName; }
	}
	
	public byte[] imageBytes
	{
		get { return m_ImageBytes; }
	}
	
	void Awake()
	{
		m_Instance = this;
	}
	
	void Start()
	{
		imagePath = Application.temporaryCachePath + "/";
		
		m_Camera = camera;
		
		m_RenderTexture = m_Camera.targetTexture;
		
		int width = m_RenderTexture.width;
		int height = m_RenderTexture.height;
		
		m_Texture2D = new Texture2D(width, height, TextureFormat.ARGB32, false);
		
		m_CarTransform = Car.go.transform;
		
		// Setup is done once here, then the object stays disabled until TakeSnapshot.
		gameObject.SetActiveRecursively(false);
	}
	
	void OnDestroy()
	{
		Object.Destroy(m_Texture2D);
		
		m_Instance = null;
	}

	void Update()
	{
		if(m_TakeSnapshot == 1)
		{
			m_TakeSnapshot = 2;
		}
		else if(m_TakeSnapshot == 3)
		{
			gameObject.SetActiveRecursively(false);
			
			m_TakeSnapshot = 0;
		}
	}
	
	void LateUpdate()
	{
		PositionCamera();
	}
	
	void OnPostRender()
	{	
		if(m_TakeSnapshot == 2)
		{
			RenderTexture original = RenderTexture.active;
			
			// ReadPixels copies from the active render texture, so pixels are taken only when that
			// is this camera's target. Otherwise the step still moves to 3, and imageBytes keeps
			// its earlier value.
			if(original == m_RenderTexture)
			{
				int width = original.width;
				int height = original.height;
				
				Rect rect = new Rect(0.0f, 0.0f, width, height);
			
				m_Texture2D.ReadPixels(rect, 0, 0);
				m_Texture2D.Apply();
				
				if(m_SavePNG)
				{
					SavePNG();
					
					m_SavePNG = false;
				}
				
				m_ImageBytes = m_Texture2D.EncodeToPNG();
			}
			else
			{
				Dev.Log("Not our RT");
			}
			
			m_TakeSnapshot = 3;
		}
	}
	
	public void TakeSnapshot(Transform lookFrom, Transform lookAt)
	{
		Dev.Log("SocialSnapshotCamera.TakeSnapshot");
		
		gameObject.SetActiveRecursively(true);
		
		// The m_AppStore renderer is shown only on iPhone players.
		m_AppStore.enabled = (Application.platform == RuntimePlatform.IPhonePlayer);
		
		m_LookFrom = lookFrom;
		m_LookAt = lookAt;
		
		m_TakeSnapshot = 1;
	}
	
	void PositionCamera()
	{
		Vector3 lookFromPos;
		
		// A null transform falls back to the car's position plus the offset, taken along the car's
		// own forward, up and right axes.
		if(m_LookFrom == null)
		{
			lookFromPos = m_CarTransform.position;
			lookFromPos += m_CarTransform.forward * m_LookFromOffset.z;
			lookFromPos += m_CarTransform.up * m_LookFromOffset.y;
			lookFromPos += m_CarTransform.right * m_LookFromOffset.x;
		}
		else
		{
			lookFromPos = m_LookFrom.position;
		}
		
		Vector3 lookAtPos;
		
		if(m_LookAt == null)
		{
			lookAtPos = m_CarTransform.position;
			lookAtPos += m_CarTransform.forward * m_LookAtOffset.z;
			lookAtPos += m_CarTransform.up * m_LookAtOffset.y;
			lookAtPos += m_CarTransform.right * m_LookAtOffset.x;
		}
		else
		{
			lookAtPos = m_LookAt.position;
		}

		transform.position = lookFromPos;
		transform.LookAt(lookAtPos);
	}
	
	void SavePNG()
	{
		string path = fullPathToImage;
		
		Dev.Log("SocialSnapshotCamera.SavePNG {0}", path);
		
		Utils.SavePNG(m_Texture2D, path);
	}
}
