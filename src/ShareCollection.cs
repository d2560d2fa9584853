/*
 * Builds a hidden share card once at start, with one chassis picture and a star row for each
 * chassis in three vehicle classes, laid out in a grid sized by how many chassis exist.
 * UpdateElementsAndSaveImage shows the card and refreshes it from player progress. It waits a few
 * frames, has the PNG camera write the card to the temporary cache, then hides the card again.
 * ShareOnFacebook and ShareOnTwitter post the camera's imageBytes, so they depend on a capture
 * having finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Dravevia;

public class ShareCollection : MonoBehaviour
{
	public PNGCamera m_PNGCamera;
	public NuiControlRenderer m_BackgroundRenderer;
	public NuiControlRenderer m_BlendRenderer;
	public NuiControlRenderer m_ChassisRenderer;
	public NuiControlRenderer m_StarsRenderer;
	public NuiControlRenderer m_StencilFontRenderer;
	
	static readonly int NUM_CLASSES = 3;
	
	NuiRoot m_Root;
	
	NuiContainer m_RootContainer;
	NuiContainer m_ChassisContainer;
	
	List<Element> elements;
	
	CollectionImageMap m_CollectionImageMap;
	
	float size;
	Vector2 scale;
	int numCols;
	float xStep;
	float yStep;

	
	void Awake()
	{
		// Kept off so the PNG camera renders only while SaveImageCR has switched it on.
		m_PNGCamera.gameObject.active = false;
		m_CollectionImageMap = GetComponent<CollectionImageMap>();
	}
	
	void Start()
	{
		Create();
	}
	
	IEnumerator UpdateElementsAndSaveImageCR()
	{
		// Frames are yielded around the refresh so the card has been shown with its new layout for
		// several frames before capture starts; it is hidden again only after saving completes.
		yield return null;

		m_RootContainer.hiddenRecursive = false;
		UpdateElements();
		
		yield return null;
		yield return null;
		yield return null;
		yield return null;

		yield return StartCoroutine(SaveImageCR());
		
		m_RootContainer.hiddenRecursive = true;
	}
	
	IEnumerator SaveImageCR()
	{
		// The camera runs for one frame before SavePNG is asked for a capture, and stays on until
		// WaitUntilFinished completes plus one more frame.
		m_PNGCamera.gameObject.active = true;
		
		yield return null;
		
		string imagePath = Application.temporaryCachePath + "/";
		string imageName = "ShareCollection.png";
		m_PNGCamera.SavePNG(imagePath, imageName);
		
		yield return StartCoroutine(m_PNGCamera.WaitUntilFinished());
		
		yield return null;
		
		m_PNGCamera.gameObject.active = false;
	}
		
	void Create()
	{
		m_Root = NuiRoot.Create("share", transform);
		
		m_RootContainer = NuiContainer.Create("root container", Vector2.zero);
		m_RootContainer.parent = m_Root;
		
		NuiPicture background = NuiPicture.Create("background", m_BackgroundRenderer, Vector2.zero, "CollectionShareBackground_Normal.png", UIDEPTH.W);
		background.parent = m_RootContainer;
		
		// AndroidUtils.isAmazonBuild picks which store logo is drawn onto the background.
		if(!AndroidUtils.isAmazonBuild)
		{
			NuiPicture gplay = NuiPicture.Create("google play", m_BlendRenderer, new Vector2(370.0f, 180.0f), "CollectionShareGooglePlayLogo_Normal.png", UIDEPTH.V);
			gplay.parent = background;	
		}
		else
		{
			NuiPicture amazon = NuiPicture.Create("amazon", m_BlendRenderer, new Vector2(360.0f, 185.0f), "CollectionShareAmazonLogo_Normal.png", UIDEPTH.V);
			amazon.parent = background;
		}
		
		NuiText title = NuiText.Create("title", m_StencilFontRenderer, new Vector2(0.0f, 220.0f), Dravevia.TextHandler.GetString("collectionMess"), 0.7f, UIColours.SHARE_COLLECTION_YELLOW, UIDEPTH.T);
		title.spacing = 0.0f;
		title.parent = background;
		
		m_ChassisContainer = NuiContainer.Create("chassis container", Vector2.zero);
		m_ChassisContainer.parent = background;
		
		elements = new List<Element>();
		
		// Class indices 0 to NUM_CLASSES-1 are cast to vehicle classes, and elements is filled
		// class by class in part-index order; that order fixes each chassis's grid cell.
		for(int c = 0; c < NUM_CLASSES; c++)
		{
			CarPartData.vehicleClasses cclass = (CarPartData.vehicleClasses) c;
			const CarPartData.carpartType type = CarPartData.carpartType.T_Chassis;
			int numChassis = CarPartData.FindNumCarPartsOfType(type, cclass);
			
			for(int i = 0; i < numChassis; i++)
			{
				Element element = new Element();
				
				string chassisID = CarPartData.FindIDforCarPart(type, cclass, i);
				string chassisImage = m_CollectionImageMap.GetImage(chassisID);
				NuiPicture chassisPicture = NuiPicture.Create(chassisID, m_ChassisRenderer, Vector2.zero, chassisImage, UIDEPTH.V);
				chassisPicture.parent = m_ChassisContainer; 
				
				string[] names = new string[]{ "Collection_Stars1_Normal.png", "Collection_Stars2_Normal.png", "Collection_Stars3_Normal.png", "Collection_Stars4_Normal.png", "Collection_Stars5_Normal.png"};
				NuiMultiPicture stars = NuiMultiPicture.Create("stars", m_StarsRenderer, Vector2.zero, names, UIDEPTH.U);
				stars.parent = chassisPicture;
				stars.verticalAnchor = Nui.VerticalAnchor.Bottom;
				
				element.picture = chassisPicture;
				element.stars = stars;
				element.id = chassisID;
				
				elements.Add(element);
			}
		}
		
		int count = elements.Count;
		
		if(count > 30)
		{
			Dev.LogError("Note for Jorin: Test Collection Sharing!");
		}
		
		const float initialSize = 120.0f;
		
		// There are three layouts by element count. Up to 24 uses 120-unit cells in 8 columns, and
		// up to 30 uses 96-unit cells in 10 columns. More than 30 uses 80-unit cells in 12
		// columns, and scale shrinks by size/120, e.g. 0.8.
		if(count <= 24)
		{
			size = initialSize;
			scale = Vector2.one;
			numCols = 8;
			xStep = 6.0f;
			yStep = 6.0f;
		}
		else if(count <= 30)
		{
			size = 96.0f;
			float ratio = size / initialSize;
			scale = new Vector2(ratio, ratio);
			numCols = 10;
			xStep = 6.0f;
			yStep = 20.0f;
		}
		else
		{
			size = 80.0f;
			float ratio = size / initialSize;
			scale = new Vector2(ratio, ratio);
			numCols = 12;
			xStep = 6.0f;
			yStep = 12.0f;
		}
		
		
		const float width = 1024.0f;
		// Centres the grid on a 1024-wide card. With 24 or fewer elements the margin is (1024 -
		// 8*120 - 7*6)/2 = 11, so the first column's centre sits at -512 + 11 + 60 = -441.
		float wastedWidth = (width - (numCols * size) - (numCols - 1) * xStep) / 2.0f;
		
		m_ChassisContainer.localPositionX = -(width/2.0f) + wastedWidth + size/2.0f;
		m_ChassisContainer.localPositionY = 64.0f;
		
		// From here the steps are centre-to-centre distances: cell size plus gap, e.g. 126 for the
		// 120-unit layout. UpdateElements multiplies by these.
		xStep = size + xStep;
		yStep = size + yStep;
		
		m_RootContainer.hiddenRecursive = true;
	}
	
	void UpdateElements()
	{
		const float inb4 = 0.5f;
		Color grey = new Color(inb4, inb4, inb4);
		
		int i = 0;
		// Ownership is re-read on every call, so the card matches progress at the time of sharing.
		// Unowned chassis are tinted grey with their stars hidden.
		foreach(Element element in elements)
		{
			element.owned = PlayerProgress.DoesPlayerOwnCarPart(element.id);
			element.level = element.owned ? PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(element.id) : 0;
			
			element.picture.scale = scale;
			
			if(element.owned)
			{
				element.picture.colour = Color.white;
				element.stars.textureIndex = element.level;
				element.stars.hidden = false;
				element.stars.scale = scale;
				element.stars.localPositionY = -(size/2.0f) + 4.0f;
			}
			else
			{
				element.picture.colour = grey;
				element.stars.hidden = true;
			}
			
			// Grid position comes from list order, with rows going downward. With 8 columns,
			// element 9 lands at column 1, row 1, i.e. x 126, y -126.
			int col = i % numCols;
			int row = i / numCols;
			
			float x = xStep * col;
			float y = -yStep * row;
			
			element.picture.localPositionX = x;
			element.picture.localPositionY = y;
			
			i++;
		}
	}
	
	public void UpdateElementsAndSaveImage()
	{
		StartCoroutine("UpdateElementsAndSaveImageCR");
	}
	
	public void ShareOnFacebook()
	{
		FacebookWrapper.instance.textToPost = Dravevia.TextHandler.GetString("facebookcarcollectionMess");
		FacebookWrapper.instance.imageToPost = m_PNGCamera.imageBytes;
		FacebookWrapper.instance.Post();
	}
	
	public void ShareOnTwitter()
	{
		TwitterWrapper.instance.textToPost = Dravevia.TextHandler.GetString("twittercarcollectionMess");
		TwitterWrapper.instance.imageToPost = m_PNGCamera.imageBytes;
		TwitterWrapper.instance.Post();
	}
	
	/// <summary>
	/// Per-chassis record: the picture and star child made in Create, plus the ownership and level
	/// last read by UpdateElements.
	/// </summary>
	private class Element
	{
		public NuiPicture picture;
		public NuiMultiPicture stars;
		
		public string id;
		public bool owned;
		public int level;
	}
}
