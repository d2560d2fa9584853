/*
 * Asks the player to confirm a post to Facebook or Twitter, showing the post text and, when a
 * reward applies, a nut bonus on the OK button. Start loads the two localized titles and builds
 * the controls through Create. OpenForFacebook and OpenForTwitter set the site and text, open the
 * box, and then Refresh picks the title, reward visibility and wrapping. OK plays a sound and
 * raises onOk with the stored site and post.
 */
using UnityEngine;
using System;
using Dravevia;

public class SocialPostConfirmPopupBox : PopupBox
{
	public enum Site 
	{
		None,
		Facebook,
		Twitter
	}

	public NuiControlRenderer m_GothicFontRenderer = null;
	public NuiControlRenderer m_StencilFontRenderer = null;
	public NuiControlRenderer m_Renderer = null;

	private NuiFlowingText m_Title = null;
	private NuiFlowingText m_Post = null;
	private NuiText m_ButtonRewardText = null;
	private NuiPicture m_ButtonNuts = null;

	private string m_PostText = null;
	private Site m_Site = Site.None;

	private string POST_TO_FACEBOOK;
	private	string POST_TO_TWITTER;


	/// <summary>
	/// Starts with an empty handler, so the OK lambda can raise it without a null check.
	/// </summary>
	public event ButtonClickedEventHandler onOk = delegate (Site site, string post) {};

	public delegate void ButtonClickedEventHandler(Site site, string post);

	
	private void Create()
	{
		NuiContainer container = NuiContainer.Create("container", new Vector2(0,0));
		container.parent = m_Root;

		#region Title

		m_Title = NuiFlowingText.Create("title", m_StencilFontRenderer, new Vector2(0, 206), 500, string.Empty, 0.55f, Color.white, Dravevia.UIDEPTH.F);
		m_Title.parent = container;
		m_Title.horizontalAnchor = Nui.HorizontalAnchor.MIDDLE;
		m_Title.lineSpacingScale = 0.8f;

		#endregion

		#region Post

		m_Post = NuiFlowingText.Create("post", m_GothicFontRenderer, new Vector2(0, 120), 500, string.Empty, 0.45f, Color.white, Dravevia.UIDEPTH.F);
		m_Post.parent = container;
		m_Post.horizontalAnchor = Nui.HorizontalAnchor.MIDDLE;
		m_Post.lineSpacingScale = 0.825f;

		#endregion

		#region OK button

		NuiButton button = NuiButton.Create("button", m_Renderer, new Vector2(0, -165), "GreenButton_Normal.png", "GreenButton_Pressed.png", Dravevia.UIDEPTH.G);
		button.parent = container;
		button.onTouchEnded += (arg1, arg2) =>
		{
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
			onOk(m_Site, m_PostText);
		};

		string label = Dravevia.TextHandler.GetString("okMess").ToUpper();
		NuiText text = NuiText.Create("label", m_StencilFontRenderer, new Vector2(0, 30), label, 0.6f, Color.white, Dravevia.UIDEPTH.F);
		text.parent = button;
		text.spacing = -2f;

		#endregion

		#region OK button reward

		// The amount is read from config once here; Refresh reads the same key again only to
		// decide whether to show it.
		string reward = "+" + Dravevia.ConfigHandler.GetInt("StandardSocialPostReward").ToString();
		m_ButtonRewardText = NuiText.Create("label", m_StencilFontRenderer, new Vector2(136, 5), reward, 0.55f, Color.white, Dravevia.UIDEPTH.F);
		m_ButtonRewardText.horizontalAnchor = Nui.HorizontalAnchor.LEFT;
		m_ButtonRewardText.spacing = -3f;
		m_ButtonRewardText.parent = button;

		#endregion

		#region OK button nuts

		m_ButtonNuts = NuiPicture.Create("FacebookButtonNuts", m_Renderer, new Vector2(100,-10), "Icon_GoldNutLarge_Normal.png", Dravevia.UIDEPTH.F);
		m_ButtonNuts.parent = button;

		#endregion
	}

	private void Refresh()
	{
		RewardHandler.rewardFlags rewardFlags = RewardHandler.GetLastReward();
		// The reward text and nut icon show only when the last reward is neither a failed
		// challenge nor R_NULL and the configured reward is non-zero.
		if (rewardFlags  != RewardHandler.rewardFlags.R_ANYCHALLENGEFAILED &&
		    rewardFlags != RewardHandler.rewardFlags.R_NULL)
		{
			if (Dravevia.ConfigHandler.GetInt("StandardSocialPostReward") == 0)
			{
				m_ButtonRewardText.hidden = true;
				m_ButtonNuts.hidden = true;
			}
			else
			{
				m_ButtonRewardText.hidden = false;
				m_ButtonNuts.hidden = false;
			}
		}
		else
		{
			m_ButtonRewardText.hidden = true;
			m_ButtonNuts.hidden = true;
		}

		// Site.None leaves the title as it was; both open methods set a real site first.
		if (m_Site == Site.Facebook)
		{
			m_Title.text = POST_TO_FACEBOOK;
		}
		else if (m_Site == Site.Twitter)
		{
			m_Title.text = POST_TO_TWITTER;
		}

		m_Post.text = m_PostText;
		// For Japanese and Chinese the text is re-wrapped against the post box width; line spacing
		// rises to 1 for Korean as well.
		if (Game.isJapanese || Game.isChinese)
		{
			float fontSize = m_Post.width;
			m_Post.text = Game.FixEasternWrappingText(m_Post.text, fontSize);
		}
		if (Game.isJapanese || Game.isKorean || Game.isChinese) 
		{
			m_Post.lineSpacingScale = 1f;
		}
	}

	protected override void Start()
	{
		POST_TO_FACEBOOK = Dravevia.TextHandler.GetString("posttofacebookMess").ToUpper();
		POST_TO_TWITTER = Dravevia.TextHandler.GetString("posttotwitterMess").ToUpper();
		Create();
		base.Start();
	}

	public void OpenForFacebook(string post)
	{
		m_Site = Site.Facebook;
		m_PostText = post;

		// Site and text are stored before Open so that Refresh, which runs after it, reads the new
		// values.
		Open();

		Refresh();
	}

	public void OpenForTwitter(string post)
	{
		m_Site = Site.Twitter;
		m_PostText = post;

		Open();

		Refresh();
	}
}
