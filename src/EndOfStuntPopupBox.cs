/*
 * Builds and runs the popup that closes a stunt, with a picture, two flowing description texts,
 * wins and losses counters, and five buttons whose presses are turned into events. Start calls
 * Create once to build every control under m_Root. Open calls Refresh, which picks exactly one
 * layout: a friend-challenge concede prompt, a lesson about upgrades or race permits, a newly
 * opened stunt notice, or the plain button list. Each frame Update runs Refresh again if
 * m_RefreshRequired is set, pulses the colour of the fifth button, and in friend challenges
 * animates the losses count. Several Refresh branches also write player progress, so each refresh
 * can change what the next one shows.
 */
using System;
using System.IO;
using System.Text;
using Nui;
using Dravevia;
using UnityEngine;

public class EndOfStuntPopupBox : PopupBox
{
	/// <summary>
	/// Each event starts with an empty delegate, so ButtonPressed can invoke it without a null
	/// check even when nothing has subscribed.
	/// </summary>
	public new event EndOfStuntPopupBox.ButtonClickedEventHandler onPlayAgain = delegate()
	{
	};

	public new event EndOfStuntPopupBox.ButtonClickedEventHandler onSelectStage = delegate()
	{
	};

	public event EndOfStuntPopupBox.ButtonClickedEventHandler onGarage = delegate()
	{
	};

	public event EndOfStuntPopupBox.ButtonClickedEventHandler onMainMenu = delegate()
	{
	};

	public event EndOfStuntPopupBox.ButtonClickedEventHandler onOK = delegate()
	{
	};

	public event EndOfStuntPopupBox.ButtonClickedEventHandler onNewStunt = delegate()
	{
	};

	/// <summary>
	/// The setter only stores the flag. The layout changes only when Refresh next runs, on Open or
	/// when m_RefreshRequired is set.
	/// </summary>
	public bool selectStageButtonHidden
	{
		get
		{
			return this.m_SelectStageButtonHidden;
		}
		set
		{
			if (this.m_SelectStageButtonHidden != value)
			{
				this.m_SelectStageButtonHidden = value;
			}
		}
	}

	private void Create()
	{
		// A container at the origin holds every control, so placing m_Root places the whole popup.
		NuiContainer nuiContainer = NuiContainer.Create("container", new Vector2(0f, 0f));
		nuiContainer.parent = this.m_Root;
		this.m_stig = NuiPicture.Create("stig", this.m_StigRenderer, new Vector2(0f, 230f), "PlayerInfoStig_Normal.png", UIDEPTH.G);
		this.m_stig.parent = nuiContainer;
		// Refresh and Update index this array directly as 0 to 4, so Create must run before either
		// of them.
		this.m_Buttons = new NuiButton[EndOfStuntPopupBox.NUM_BUTTONS];
		string[] labels = new string[]
		{
			"chooseChallengeMess",
			"garageMess",
			"mainmenuMess",
			"okMess",
			"newstuntMess"
		};
		// Button i gets labels[i], and its press passes i to ButtonPressed. Reordering
		// the labels changes the text but not which event fires.
		for (int i = 0; i < EndOfStuntPopupBox.NUM_BUTTONS; i++)
		{
			// C# shares one loop variable across all iterations of a for loop. Without this copy,
			// every handler would read i after the loop ended, which is 5, and ButtonPressed would
			// match no case.
			int temp_i = i;
			NuiButton nuiButton = NuiButton.Create("button " + i, this.m_Renderer, new Vector2(0f, 0f), "GreenButton_Normal.png", "GreenButton_Pressed.png", "ButtonGray_880x192_Normal.png", UIDEPTH.G);
			nuiButton.parent = nuiContainer;
			nuiButton.onTouchEnded += delegate(NuiButton button, CustomTouch touch)
			{
				UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
				this.ButtonPressed(temp_i);
			};
			// The label is looked up through TextHandler and upper-cased before display, so the
			// text shown follows the current language.
			string label = TextHandler.GetString(labels[i]);
			label = label.ToUpper();
			NuiText nuiText = NuiText.Create("label", this.m_StencilFontRenderer, new Vector2(0f, 30f), label, 0.55f, Color.white, UIDEPTH.F);
			nuiText.parent = nuiButton;
			nuiText.spacing = -2f;
			this.m_Buttons[i] = nuiButton;
		}
		// Both description texts start empty and 480 wide. Refresh later overrides their text,
		// scale and position for each layout.
		this.m_DescriptionText = NuiFlowingText.Create("desc", this.m_GothicFontRenderer, new Vector2(0f, 200f), 480f, string.Empty, 0.55f, Color.white, UIDEPTH.G);
		this.m_DescriptionText.horizontalAnchor = HorizontalAnchor.Center;
		this.m_DescriptionText.alignment = Nui.Alignment.Center;
		this.m_DescriptionText.lineSpacingScale = 0.8f;
		this.m_DescriptionText.characterSpacing = -3f;
		this.m_DescriptionText.parent = nuiContainer;
		this.m_DescriptionText2 = NuiFlowingText.Create("desc", this.m_GothicFontRenderer, new Vector2(0f, 80f), 480f, string.Empty, 0.55f, Color.white, UIDEPTH.G);
		this.m_DescriptionText2.horizontalAnchor = HorizontalAnchor.Center;
		this.m_DescriptionText2.alignment = Nui.Alignment.Center;
		this.m_DescriptionText2.lineSpacingScale = 0.8f;
		this.m_DescriptionText2.characterSpacing = -3f;
		this.m_DescriptionText2.parent = nuiContainer;
		// Japanese, Korean and Chinese text gets line spacing 1 instead of 0.8. Only Japanese and
		// Chinese are rewrapped with FixEasternWrappingText later.
		if (Game.isJapanese || Game.isKorean || Game.isChinese)
		{
			this.m_DescriptionText.lineSpacingScale = 1f;
			this.m_DescriptionText2.lineSpacingScale = 1f;
		}
		// The two headings sit 80 units left and right of centre. Each count text is parented to
		// its heading and sits 50 below it.
		this.m_winsheadingText = NuiText.Create("winsheading", this.m_GothicFontRenderer, new Vector2(-80f, 150f), TextHandler.GetString("winsMess"), 0.5f, Color.white, UIDEPTH.G);
		this.m_winsheadingText.parent = nuiContainer;
		this.m_winsheadingText.spacing = -3f;
		this.m_lossesheadingText = NuiText.Create("lossesheading", this.m_GothicFontRenderer, new Vector2(80f, 150f), TextHandler.GetString("lossesMess"), 0.5f, Color.white, UIDEPTH.G);
		this.m_lossesheadingText.parent = nuiContainer;
		this.m_lossesheadingText.spacing = -3f;
		// These are placeholder digits. Only the friend-challenge branch of Refresh and the Update
		// animation overwrite them.
		this.m_winsText = NuiText.Create("wins", this.m_GothicFontRenderer, new Vector2(0f, -50f), "123", 1f, Color.white, UIDEPTH.G);
		this.m_winsText.parent = this.m_winsheadingText;
		this.m_winsText.spacing = -3f;
		this.m_lossesText = NuiText.Create("losses", this.m_GothicFontRenderer, new Vector2(0f, -50f), "456", 1f, Color.white, UIDEPTH.G);
		this.m_lossesText.parent = this.m_lossesheadingText;
		this.m_lossesText.spacing = -3f;
	}

	/// <summary>
	/// The refresh flag is cleared before Refresh runs, so one request produces one rebuild.
	/// </summary>
	private void Update()
	{
		if (this.m_RefreshRequired)
		{
			this.m_RefreshRequired = false;
			this.Refresh();
		}
		Color pulse = default(Color);
		pulse.a = 1f;
		// Each channel is a triangle wave. The tick is masked to 0..31 and folded so 16..31 run
		// back down, which gives 0..15. That is divided by 32 and 0.5 is added, so the channel
		// stays between 0.5 and about 0.97. For example, at time 1.0 red gets tick 60&31=28,
		// folded to 3, giving 3/32+0.5=0.59375.
		float f = Time.time * 60f;
		int tick = (int)f;
		tick &= 31;
		if (tick > 15)
		{
			tick = 31 - tick;
		}
		f = tick / 32f;
		f += 0.5f;
		pulse.r = f;
		f = Time.time * 50f;
		// Green runs at 50 ticks per second with an offset of 8, and blue at 40 with an offset of
		// 13. Because the rates differ, the three channels drift apart and the colour keeps
		// changing instead of only brightening.
		tick = (int)f + 8;
		tick &= 31;
		if (tick > 15)
		{
			tick = 31 - tick;
		}
		f = tick / 32f;
		f += 0.5f;
		pulse.g = f;
		f = Time.time * 40f;
		tick = (int)f + 13;
		tick &= 31;
		if (tick > 15)
		{
			tick = 31 - tick;
		}
		f = tick / 32f;
		f += 0.5f;
		pulse.b = f;
		// Index 4 is the button raised as onNewStunt. It gets the pulsing colour every frame,
		// whether or not Refresh has shown it.
		this.m_Buttons[4].upColour = pulse;
		if (Game.comp.IsPlayingFC())
		{
			// The animation repeats every 64 frames. Frames 0 to 19 show the current losses
			// shrinking from scale 1 toward 0.05. Frames 20 to 39 show losses plus one growing
			// from 0 to 0.95. Frames 40 to 63 hold losses plus one at scale 1.
			int frame = Time.frameCount & 63;
			bool shrinking = frame < 20;
			Vector2 scale = new Vector2(1f, 1f);
			if (!shrinking)
			{
				this.m_lossesText.text = string.Empty + (FriendChallengesMenuPage.GetFCLosses() + 1);
				if (frame < 40)
				{
					float grow = frame - 20;
					grow /= 20f;
					scale.x = grow;
					scale.y = grow;
				}
			}
			else
			{
				this.m_lossesText.text = string.Empty + FriendChallengesMenuPage.GetFCLosses();
				// At frame 10 this gives 1 - 10/20 = 0.5.
				float shrink = frame / 20f;
				shrink = 1f - shrink;
				scale.x = shrink;
				scale.y = shrink;
			}
			this.m_lossesText.scale = scale;
		}
	}

	/// <summary>
	/// The branches are checked in order, and the first one that matches returns. The
	/// friend-challenge check always wins, and the permit lessons come before the new-stunt checks.
	/// </summary>
	private void Refresh()
	{
		this.m_Buttons[1].hiddenRecursive = this.m_SelectStageButtonHidden;
		// The buttons normally sit 106 apart from y 105: 105, -1, -107, -213, -319. When button 1
		// is flagged hidden, the step becomes -130 and button 1 does not advance y, so it shares
		// -25 with button 2. That gives 105, -25, -25, -155, -285.
		float x = 0f;
		float y = 105f;
		float step = -106f;
		if (this.m_SelectStageButtonHidden)
		{
			step = -130f;
		}
		for (int i = 0; i < EndOfStuntPopupBox.NUM_BUTTONS; i++)
		{
			this.m_Buttons[i].localPosition = new Vector2(x, y);
			if (i != 1 || !this.m_SelectStageButtonHidden)
			{
				y += step;
			}
		}
		// Resets to the default view: text cleared, buttons 0 and 2 shown, button 1 shown unless
		// flagged hidden, OK and new stunt hidden, headings and picture hidden. The branches below
		// only override parts of this.
		this.m_DescriptionText.text = string.Empty;
		this.m_DescriptionText2.text = string.Empty;
		this.m_Buttons[0].hiddenRecursive = false;
		this.m_Buttons[1].hiddenRecursive = this.m_SelectStageButtonHidden;
		this.m_Buttons[2].hiddenRecursive = false;
		this.m_Buttons[3].hiddenRecursive = true;
		this.m_Buttons[4].hiddenRecursive = true;
		this.m_winsheadingText.hiddenRecursive = true;
		this.m_lossesheadingText.hiddenRecursive = true;
		this.m_stig.hidden = true;
		// A friend challenge shows the concede question, the wins and losses headings, and only
		// the button at index 3, which raises onOK.
		if (Game.comp.IsPlayingFC())
		{
			this.m_DescriptionText.text = TextHandler.GetString("concedequestionMess");
			this.m_DescriptionText.scale = new Vector2(0.5f, 0.5f);
			this.m_DescriptionText.localPosition = new Vector2(0f, 210f);
			this.m_DescriptionText2.text = TextHandler.GetString("oktoconcedeandselectMess");
			this.m_DescriptionText2.scale = new Vector2(0.5f, 0.5f);
			this.m_DescriptionText2.localPosition = new Vector2(0f, 20f);
			this.m_winsheadingText.hiddenRecursive = false;
			this.m_lossesheadingText.hiddenRecursive = false;
			this.m_winsText.text = string.Empty + FriendChallengesMenuPage.GetFCWins();
			this.m_lossesText.text = string.Empty + FriendChallengesMenuPage.GetFCLosses();
			this.m_Buttons[0].hiddenRecursive = true;
			this.m_Buttons[1].hiddenRecursive = true;
			this.m_Buttons[2].hiddenRecursive = true;
			this.m_Buttons[3].hiddenRecursive = false;
			return;
		}
		// The upgrade lesson leaves only index 1 visible and moves it to -140. It overrides the
		// hidden flag set above.
		if (PlayerProgress.IsItAppropriateToShowUpgradeLesson())
		{
			this.m_stig.hidden = false;
			this.m_DescriptionText.text = TextHandler.GetString("tobeatupgradeMess");
			this.m_DescriptionText2.text = TextHandler.GetString("tobeatupgrade2Mess");
			this.m_DescriptionText.scale = new Vector2(0.475f, 0.475f);
			this.m_DescriptionText2.scale = new Vector2(0.475f, 0.475f);
			this.m_DescriptionText.localPosition = new Vector2(0f, 100f);
			this.m_DescriptionText2.localPosition = new Vector2(0f, -10f);
			if (Game.isJapanese || Game.isChinese)
			{
				float width = this.m_DescriptionText.width;
				this.m_DescriptionText.text = Game.FixEasternWrappingText(this.m_DescriptionText.text, width);
				width = this.m_DescriptionText2.width;
				this.m_DescriptionText2.text = Game.FixEasternWrappingText(this.m_DescriptionText2.text, width);
			}
			this.m_Buttons[0].hiddenRecursive = true;
			this.m_Buttons[1].hiddenRecursive = false;
			this.m_Buttons[1].localPosition = new Vector2(x, -140f);
			this.m_Buttons[2].hiddenRecursive = true;
			// A player who sees this lesson with zero permits is given one, so the permit lessons
			// below will not also match right after it.
			if (PlayerProgress.GetRacePermits() == 0)
			{
				PlayerProgress.SetRacePermits(PlayerProgress.GetRacePermits() + 1);
			}
			return;
		}
		else if (PlayerProgress.GetRacePermits() == 0 && PlayerProgress.ShouldWeShowFirstPermitsLesson())
		{
			// The first permit lesson needs zero permits. It records lesson status 1, which
			// PlayerProgress can use to decide later lessons.
			this.m_stig.hidden = false;
			this.m_DescriptionText.text = TextHandler.GetString("outofpermitsMess");
			if (Game.UsingAlternateFont())
			{
				this.m_DescriptionText.scale = new Vector2(0.45f, 0.45f);
			}
			string message = TextHandler.GetString("newpermiteveryMess");
			// The gap is in milliseconds. 60000 reads as "1" plus the minute word. 120000 to
			// 300000 in whole minutes read as minutes, so 180000 gives 3. Any other value, such as
			// 90000 or 360000, reads as seconds: 90 or 360.
			int gapSeconds = PlayerProgress.GetTimeGapForPermits() / 1000;
			message += " ";
			if (gapSeconds == 60)
			{
				message = message + "1 " + TextHandler.GetString("miscminuteMess");
			}
			else if (gapSeconds == 120 || gapSeconds == 180 || gapSeconds == 240 || gapSeconds == 300)
			{
				message = string.Concat(new object[]
				{
					message,
					gapSeconds / 60,
					" ",
					TextHandler.GetString("miscminutesMess")
				});
			}
			else
			{
				message = string.Concat(new object[]
				{
					message,
					gapSeconds,
					" ",
					TextHandler.GetString("miscsecondsMess")
				});
			}
			// For Japanese and Chinese, the permit maximum and its lead-in text are left out, and
			// the final sentence follows the time directly.
			if (!Game.isJapanese && !Game.isChinese)
			{
				message = message + " " + TextHandler.GetString("getmorepermitslesson1bMess");
				message = message + PlayerProgress.GetMaxRacePermits() + ") ";
			}
			message += TextHandler.GetString("evennotplayingMess");
			this.m_DescriptionText2.text = message;
			this.m_DescriptionText2.scale = new Vector2(0.475f, 0.475f);
			this.m_DescriptionText.localPosition = new Vector2(0f, 100f);
			this.m_DescriptionText2.localPosition = new Vector2(0f, 50f);
			this.m_Buttons[0].hiddenRecursive = true;
			this.m_Buttons[1].hiddenRecursive = true;
			this.m_Buttons[2].hiddenRecursive = true;
			this.m_Buttons[3].hiddenRecursive = false;
			this.m_Buttons[3].localPosition = new Vector2(x, -155f);
			PlayerProgress.SetPermitLessonStatus(1);
			return;
		}
		else if (PlayerProgress.ShouldWeShowSecondPermitsLesson())
		{
			// The second lesson needs no zero-permit check. It adds the configured
			// FreePermitsWhenRunOut to the current permits and records status 2.
			this.m_stig.hidden = false;
			this.m_DescriptionText.text = TextHandler.GetString("goodnewsMess");
			string message = TextHandler.GetString("givingyouanotherMess");
			int freePermits = ConfigHandler.GetInt("FreePermitsWhenRunOut");
			message += " ";
			// Polish puts the number after the "x permits" text. Every other language puts it
			// before.
			if (Game.systemLanguage != "POLISH")
			{
				message = message + freePermits + " ";
			}
			message += TextHandler.GetString("xpermitsMess");
			if (Game.systemLanguage == "POLISH")
			{
				message += freePermits;
			}
			this.m_DescriptionText2.text = message;
			this.m_DescriptionText.localPosition = new Vector2(0f, 100f);
			this.m_DescriptionText2.localPosition = new Vector2(0f, 40f);
			this.m_DescriptionText2.scale = new Vector2(0.55f, 0.55f);
			this.m_Buttons[0].hiddenRecursive = true;
			this.m_Buttons[1].hiddenRecursive = true;
			this.m_Buttons[2].hiddenRecursive = true;
			this.m_Buttons[3].hiddenRecursive = false;
			this.m_Buttons[3].localPosition = new Vector2(x, -150f);
			PlayerProgress.SetPermitLessonStatus(2);
			PlayerProgress.SetRacePermits(PlayerProgress.GetRacePermits() + freePermits);
			return;
		}
		else if (PlayerProgress.GetRacePermits() == 0 && PlayerProgress.ShouldWeShowThirdPermitsLesson())
		{
			// The third lesson repeats the time-gap sentence, adds the buy-more text, puts the
			// offer text in the second description, and records status 3.
			this.m_stig.hidden = false;
			string message = TextHandler.GetString("outofpermitsagainMess") + "  " + TextHandler.GetString("aswellasMess");
			int gapSeconds = PlayerProgress.GetTimeGapForPermits() / 1000;
			message += " ";
			if (gapSeconds == 60)
			{
				message = message + "1 " + TextHandler.GetString("miscminuteMess");
			}
			else if (gapSeconds == 120 || gapSeconds == 180 || gapSeconds == 240 || gapSeconds == 300)
			{
				message = string.Concat(new object[]
				{
					message,
					gapSeconds / 60,
					" ",
					TextHandler.GetString("miscminutesMess")
				});
			}
			else
			{
				message = string.Concat(new object[]
				{
					message,
					gapSeconds,
					" ",
					TextHandler.GetString("miscsecondsMess")
				});
			}
			if (!Game.isJapanese && !Game.isChinese)
			{
				message = message + " " + TextHandler.GetString("getmorepermitslesson1bMess");
				message = message + PlayerProgress.GetMaxRacePermits() + ") ";
			}
			message += TextHandler.GetString("youcanbuymoreMess");
			this.m_DescriptionText.text = message;
			if (Game.isJapanese || Game.isChinese)
			{
				float width = this.m_DescriptionText.width;
				this.m_DescriptionText.text = Game.FixEasternWrappingText(this.m_DescriptionText.text, width);
			}
			message = TextHandler.GetString("okspecialofferMess");
			this.m_DescriptionText2.text = message;
			this.m_DescriptionText.localPosition = new Vector2(0f, 104f);
			this.m_DescriptionText2.localPosition = new Vector2(0f, -45f);
			this.m_DescriptionText.scale = new Vector2(0.425f, 0.425f);
			this.m_DescriptionText2.scale = new Vector2(0.425f, 0.425f);
			this.m_Buttons[0].hiddenRecursive = true;
			this.m_Buttons[1].hiddenRecursive = true;
			this.m_Buttons[2].hiddenRecursive = true;
			this.m_Buttons[3].hiddenRecursive = false;
			this.m_Buttons[3].localPosition = new Vector2(x, -168f);
			PlayerProgress.SetPermitLessonStatus(3);
			return;
		}
		else if (PlayerProgress.GetRacePermits() == 0 && PlayerProgress.ShouldWeShowFifthPermitsLesson())
		{
			// This lesson also needs zero permits. It uses the same message as the third lesson
			// but clears the second description and records status 6.
			this.m_stig.hidden = false;
			string message = TextHandler.GetString("outofpermitsagainMess") + "  " + TextHandler.GetString("aswellasMess");
			int gapSeconds = PlayerProgress.GetTimeGapForPermits() / 1000;
			message += " ";
			if (gapSeconds == 60)
			{
				message = message + "1 " + TextHandler.GetString("miscminuteMess");
			}
			else if (gapSeconds == 120 || gapSeconds == 180 || gapSeconds == 240 || gapSeconds == 300)
			{
				message = string.Concat(new object[]
				{
					message,
					gapSeconds / 60,
					" ",
					TextHandler.GetString("miscminutesMess")
				});
			}
			else
			{
				message = string.Concat(new object[]
				{
					message,
					gapSeconds,
					" ",
					TextHandler.GetString("miscsecondsMess")
				});
			}
			if (!Game.isJapanese && !Game.isChinese)
			{
				message = message + " " + TextHandler.GetString("getmorepermitslesson1bMess");
				message = message + PlayerProgress.GetMaxRacePermits() + ") ";
			}
			message += TextHandler.GetString("youcanbuymoreMess");
			this.m_DescriptionText.text = message;
			if (Game.isJapanese || Game.isChinese)
			{
				float width = this.m_DescriptionText.width;
				this.m_DescriptionText.text = Game.FixEasternWrappingText(this.m_DescriptionText.text, width);
			}
			message = string.Empty;
			this.m_DescriptionText2.text = message;
			this.m_DescriptionText.localPosition = new Vector2(0f, 100f);
			this.m_DescriptionText2.localPosition = new Vector2(0f, 55f);
			this.m_DescriptionText.scale = new Vector2(0.475f, 0.475f);
			this.m_Buttons[0].hiddenRecursive = true;
			this.m_Buttons[1].hiddenRecursive = true;
			this.m_Buttons[2].hiddenRecursive = true;
			this.m_Buttons[3].hiddenRecursive = false;
			this.m_Buttons[3].localPosition = new Vector2(x, -150f);
			PlayerProgress.SetPermitLessonStatus(6);
			return;
		}
		else
		{
			// This only records status 5 and does not return, so the new-stunt checks below still
			// run in the same call.
			if (PlayerProgress.ShouldWeShowSeventhPermitsLesson())
			{
				PlayerProgress.SetPermitLessonStatus(5);
			}
			// Zero means nothing new. -1 means several stunts opened and shows a general message.
			// Any other value is a stunt id that is named, and it is also stored as the stunt to
			// go to directly.
			int newlyOpenedStunt = StuntRewards.GetNewlyOpenedStunt();
			if (newlyOpenedStunt != 0)
			{
				this.m_stig.hidden = false;
				if (newlyOpenedStunt != -1)
				{
					string message = TextHandler.GetString("justopenednewstuntMess") + " ";
					message += StuntDataManager.GetStuntName(newlyOpenedStunt);
					this.m_DescriptionText.text = message;
					StuntRewards.SetDirectToNewlyOpenedStunt(newlyOpenedStunt);
					this.m_DescriptionText.localPosition = new Vector2(0f, 70f);
				}
				else
				{
					this.m_DescriptionText.text = TextHandler.GetString("justopenedlotsnewstuntMess");
					this.m_DescriptionText.localPosition = new Vector2(0f, 70f);
				}
				if (Game.isJapanese || Game.isChinese)
				{
					float width = this.m_DescriptionText.width;
					this.m_DescriptionText.text = Game.FixEasternWrappingText(this.m_DescriptionText.text, width);
				}
				this.m_Buttons[0].hiddenRecursive = true;
				this.m_Buttons[1].hiddenRecursive = true;
				this.m_Buttons[2].hiddenRecursive = true;
				this.m_Buttons[3].hiddenRecursive = false;
				this.m_Buttons[3].localPosition = new Vector2(x, -140f);
				// The value is cleared after it is shown, so the next Refresh falls through to the
				// direct-to-stunt layout if one was stored.
				StuntRewards.SetNewlyOpenedStunt(0);
			}
			else if (StuntRewards.GetDirectToNewlyOpenedStunt() != 0)
			{
				// With a stored direct stunt, the new-stunt button goes at the top, at 160, and
				// the three main buttons sit below it, 106 apart. If no direct stunt is stored,
				// the default layout reset at the top of this method stays.
				this.m_Buttons[0].hiddenRecursive = false;
				this.m_Buttons[1].hiddenRecursive = false;
				this.m_Buttons[2].hiddenRecursive = false;
				this.m_Buttons[3].hiddenRecursive = true;
				this.m_Buttons[0].localPosition = new Vector2(x, 54f);
				this.m_Buttons[1].localPosition = new Vector2(x, -52f);
				this.m_Buttons[2].localPosition = new Vector2(x, -158f);
				this.m_Buttons[4].hiddenRecursive = false;
				this.m_Buttons[4].localPosition = new Vector2(x, 160f);
			}
			return;
		}
	}

	/// <summary>
	/// Indices match the creation order in Create: 0 to 4 raise select-stage, garage, main-menu, OK
	/// and new-stunt. Any other index does nothing.
	/// </summary>
	private void ButtonPressed(int index)
	{
		switch (index)
		{
		case 0:
			this.onSelectStage();
			break;
		case 1:
			this.onGarage();
			break;
		case 2:
			this.onMainMenu();
			break;
		case 3:
			this.onOK();
			break;
		case 4:
			this.onNewStunt();
			break;
		}
	}

	/// <summary>
	/// Create runs first, so the controls already exist when the base class startup runs.
	/// </summary>
	protected override void Start()
	{
		this.Create();
		base.Start();
	}

	/// <summary>
	/// Refresh only runs when the base class agrees to open, so a popup that was refused keeps its
	/// previous layout.
	/// </summary>
	public override bool Open()
	{
		if (base.Open())
		{
			this.Refresh();
			return true;
		}
		return false;
	}

	/// <summary>
	/// StopAllCoroutines is the Unity MonoBehaviour call. It stops any coroutine this component
	/// started once the base close has run.
	/// </summary>
	public override void Close()
	{
		base.Close();
		base.StopAllCoroutines();
	}

	/// <summary>
	/// These renderers are public so they can be assigned from outside. Create passes them to the
	/// controls: stencil for button labels, gothic for the other text, m_Renderer for buttons, and
	/// m_StigRenderer for the picture.
	/// </summary>
	public NuiControlRenderer m_StencilFontRenderer;

	public NuiControlRenderer m_GothicFontRenderer;

	public NuiControlRenderer m_Renderer;

	public NuiControlRenderer m_StigRenderer;

	/// <summary>
	/// This array is filled by Create. Its order fixes which event each button raises.
	/// </summary>
	private NuiButton[] m_Buttons;

	private NuiFlowingText m_DescriptionText;

	private NuiFlowingText m_DescriptionText2;

	private NuiText m_winsheadingText;

	private NuiText m_lossesheadingText;

	private NuiText m_winsText;

	private NuiText m_lossesText;

	private NuiPicture m_stig;

	/// <summary>
	/// This is the size of m_Buttons and the length of the label list in Create, which both loops
	/// depend on.
	/// </summary>
	private static readonly int NUM_BUTTONS = 5;

	/// <summary>
	/// Any code can set this flag, and Update then rebuilds the layout on the next frame and clears
	/// the flag.
	/// </summary>
	public bool m_RefreshRequired;

	private bool m_SelectStageButtonHidden;

	/// <summary>
	/// The delegate type takes no arguments, so handlers learn only which event fired, not any
	/// other state of the popup.
	/// </summary>
	public delegate void ButtonClickedEventHandler();
}
