/*
 * Shows the collection popup for the selected car's chassis parts: a picture of one chassis, its
 * upgrade stars, and the total stars earned across every chassis of that vehicle class. Start
 * fetches the image map and calls Create, which builds the control tree once and fills one Info
 * entry per chassis. Open(index) then stores the chassis index and calls Refresh, but only if the
 * base popup opened. Refresh re-reads ownership from PlayerProgress on every call and updates the
 * title, message, textures and star count, so Create must have run first.
 */
using System.Collections.Generic;
using System.Linq;
using Dravevia;
using UnityEngine;

public class GarageCollectionPopup : PopupBox
{
	public NuiControlRenderer m_GothicFontRenderer;

	public NuiControlRenderer m_StencilFontRenderer;

	public NuiControlRenderer m_BlendRenderer;

	public NuiControlRenderer[] m_ChassisRenderers;

	private NuiMultilineText m_Title;

	private NuiFlowingText m_Message;

	private NuiText[] m_InfoText;

	private NuiMultiPicture m_Picture;

	private NuiMultiPicture m_Level;

	private CollectionImageMap m_CollectionImageMap;

	/// <summary>
	/// One entry per chassis, in chassis index order; the entries are built in Create and updated
	/// in place by UpdateInfoList.
	/// </summary>
	private List<Info> m_InfoList;

	private int m_TotalStars;

	private int m_CurrentChassisIndex;

	private class Info
	{
		public string name;

		public string id;

		public bool owned;

		public int level;

		public int index;
	}

	/// <summary>
	/// Copies ownership and level for each chassis from PlayerProgress. Unowned parts get level 0,
	/// so a level of 0 by itself does not mean the part is owned.
	/// </summary>
	private void UpdateInfoList()
	{
		foreach (Info info in m_InfoList)
		{
			info.owned = PlayerProgress.DoesPlayerOwnCarPart(info.id);
			info.level = (info.owned ? PlayerProgress.AtWhatLevelDoesPlayerOwnCarPart(info.id) : 0);
		}
	}

	private void Create()
	{
		NuiContainer nuiContainer = NuiContainer.Create("container", new Vector2(0f, 0f));
		nuiContainer.parent = m_Root;
		m_Title = NuiMultilineText.Create("title", m_StencilFontRenderer, new Vector2(0f, 218f), string.Empty, 0.45f, Color.white, UIDEPTH.F);
		m_Title.characterSpacing = -1f;
		m_Title.lineSpacingScale = 0.8f;
		m_Title.parent = nuiContainer;
		CarPartData.vehicleClasses vehicleClass = GarageHelper.GetVehicleClass((int)Game.comp.selectedCar);
		CarPartData.carpartType type = CarPartData.carpartType.T_Chassis;
		int chassisCount = CarPartData.FindNumCarPartsOfType(type, vehicleClass);
		// Each chassis is worth five stars, matching the five star textures; for example, 4
		// chassis give a total of 20.
		m_TotalStars = chassisCount * 5;
		string[] images = new string[chassisCount];
		m_InfoList = new List<Info>(chassisCount);
		for (int i = 0; i < chassisCount; i++)
		{
			Info info = new Info();
			string name = CarPartData.FindNameStringforCarPart(type, vehicleClass, i, 0);
			string id = CarPartData.FindIDforCarPart(type, vehicleClass, i);
			info.id = id;
			info.name = name;
			info.index = i;
			// The image at position i belongs to chassis i, so Refresh can pick the picture with
			// textureIndex = info.index.
			string image = m_CollectionImageMap.GetImage(id);
			images[i] = image;
			m_InfoList.Add(info);
		}
		UpdateInfoList();
		// selectedCar, cast to int, indexes both this renderer array and the three message keys
		// below.
		NuiControlRenderer chassisRenderer = m_ChassisRenderers[(int)Game.comp.selectedCar];
		m_Picture = NuiMultiPicture.Create("picture", chassisRenderer, new Vector2(0f, 50f), images, UIDEPTH.F);
		m_Picture.parent = nuiContainer;
		// These textures are indexed by upgrade level: level 0 shows one star and level 4 shows
		// five.
		images = new string[5] { "Collection_Stars1_Normal.png", "Collection_Stars2_Normal.png", "Collection_Stars3_Normal.png", "Collection_Stars4_Normal.png", "Collection_Stars5_Normal.png" };
		m_Level = NuiMultiPicture.Create("stars", m_BlendRenderer, new Vector2(0f, -60f), images, UIDEPTH.E);
		m_Level.parent = m_Picture;
		m_InfoText = new NuiText[2];
		string[] messageKeys = new string[3] { "compactcollectionMess", "sportscollectionMess", "utilitycollectionMess" };
		string messageKey = messageKeys[(int)Game.comp.selectedCar];
		string message = $"{TextHandler.GetString(messageKey)}";
		m_InfoText[0] = NuiText.Create("info top", m_GothicFontRenderer, new Vector2(0f, -90f), message, 0.5f, Color.white, UIDEPTH.F);
		m_InfoText[0].parent = m_Picture;
		m_InfoText[0].spacing = -2f;
		m_InfoText[1] = NuiText.Create("info bottom", m_GothicFontRenderer, new Vector2(0f, -40f), string.Empty, 0.5f, Color.white, UIDEPTH.F);
		// Each text control is parented to the previous one, so its offset is relative to its
		// parent, and the two side stars follow the bottom text.
		m_InfoText[1].parent = m_InfoText[0];
		m_InfoText[1].spacing = -2f;
		NuiPicture leftStar = NuiPicture.Create("left star", m_BlendRenderer, new Vector2(-55f, 0f), "UpgradeStar_Normal.png", UIDEPTH.F);
		leftStar.parent = m_InfoText[1];
		leftStar.verticalAnchor = Nui.VerticalAnchor.Bottom;
		NuiPicture rightStar = NuiPicture.Create("right star", m_BlendRenderer, new Vector2(55f, 0f), "UpgradeStar_Normal.png", UIDEPTH.F);
		rightStar.parent = m_InfoText[1];
		rightStar.verticalAnchor = Nui.VerticalAnchor.Bottom;
		m_Message = NuiFlowingText.Create("message", m_GothicFontRenderer, new Vector2(0f, -140f), 500f, string.Empty, 0.45f, Color.white, UIDEPTH.F);
		m_Message.characterSpacing = -3f;
		m_Message.lineSpacingScale = 0.8f;
		m_Message.parent = nuiContainer;
	}

	private void Refresh()
	{
		UpdateInfoList();
		// Finds the entry whose index matches the one passed to Open; an index outside the chassis
		// range yields null here.
		Info info = m_InfoList.Where((Info i) => i.index == m_CurrentChassisIndex).FirstOrDefault();
		// Level 0 adds an "acquired" line and level 4 adds a "fully upgraded" line; any other
		// level leaves the second title line empty.
		string key = ((info.level == 0) ? "acquiredMess" : ((info.level == 4) ? "fullyupgradedMess" : null));
		string arg = ((key != null) ? TextHandler.GetString(key) : string.Empty);
		m_Title.text = $"{info.name.ToUpper()}\n{arg}";
		m_Message.text = TextHandler.GetString("viewallcarsincollectionMess");
		// For Japanese and Chinese, the text is rewrapped against the control's width.
		if (Game.isJapanese || Game.isChinese)
		{
			float width = m_Message.width;
			m_Message.text = Game.FixEasternWrappingText(m_Message.text, width);
		}
		if (Game.isJapanese || Game.isKorean || Game.isChinese)
		{
			m_Message.lineSpacingScale = 1f;
		}
		m_Level.textureIndex = info.level;
		m_Picture.textureIndex = info.index;
		int stars = 0;
		// Each owned chassis counts its level plus one. For example, chassis owned at levels 0 and
		// 3 out of 4 chassis give 1 + 4 = 5, shown as "5/20".
		foreach (Info inf in m_InfoList)
		{
			if (inf.owned)
			{
				stars += inf.level + 1;
			}
		}
		m_InfoText[1].text = $"{stars}/{m_TotalStars}";
	}

	protected override void Start()
	{
		// This must come before Create, because Create reads image names from the map.
		m_CollectionImageMap = GetComponent<CollectionImageMap>();
		Create();
		base.Start();
	}

	/// <summary>
	/// Returns the result of base.Open. The index is stored and the content refreshed only when the
	/// popup actually opens.
	/// </summary>
	public bool Open(int index)
	{
		if (base.Open())
		{
			m_CurrentChassisIndex = index;
			Refresh();
			return true;
		}
		return false;
	}
}
