using System.Collections;
using UnityEngine;

// Attach this script to a Camera object to make it render directly into a PNG file
public class PNGCamera : MonoBehaviour
{
  RenderTexture m_RenderTexture;
  Texture2D m_Texture2D;
  byte[] m_ImageBytes;
  string m_ImageName = "PNGCamera.png";
  string m_ImagePath;
  int m_State;
  Camera m_Camera;

  public byte[] imageBytes
  {
    get
    {
      return m_ImageBytes;
    }
  }

  public string fullPathToImage
  {
    get
    {
      return m_ImagePath + m_ImageName;
    }
  }

  void Awake()
  {
    m_Camera = camera;

    m_RenderTexture = m_Camera.targetTexture;

    int width = m_RenderTexture.width;
    int height = m_RenderTexture.height;

#if UNITY_IPHONE
    m_Texture2D = new Texture2D( width, height, TextureFormat.RGBA32, false );
#else
    m_Texture2D = new Texture2D( width, height, TextureFormat.ARGB32, false );
#endif
  }

  // Use this for initialization
  void Start()
  {
    m_ImagePath = Application.temporaryCachePath + "/";
  }

  void OnDestroy()
  {
    Destroy( m_Texture2D );
  }

  void OnPostRender()
  {
    if (m_State == 2)
    {
      RenderTexture currentActiveRT = RenderTexture.active;

      if (currentActiveRT == m_RenderTexture)
      {
        int width = currentActiveRT.width;
        int height = currentActiveRT.height;

        Rect rectReadPicture = new Rect(0, 0, width, height);

        m_Texture2D.ReadPixels(rectReadPicture, 0, 0);
        m_Texture2D.Apply();

        string fullPath = fullPathToImage;
        Utils.SavePNG( m_Texture2D, fullPath );

        m_ImageBytes = m_Texture2D.EncodeToPNG();
      }
      else
      {
        Dev.LogError( "Not our RT" );
      }
    }
  }

  IEnumerator SavePNGCoroutine()
  {
    m_State = 1;

    yield return null;

    m_State = 2;

    yield return null;

    m_State = 0;
  }

  public void SavePNG(string imagePath, string imageName)
  {
    Dev.Log( "PNGCamera.SavePNG {0}{1}", imagePath, imageName );

    m_ImagePath = imagePath;
    m_ImageName = imageName;

    if (m_State == 0)
    {
      StartCoroutine( "SavePNGCoroutine" );
    }
  }

  public IEnumerator WaitUntilFinished()
  {
    while (m_State != 0)
    {
      yield return null;
    }
  }
}
