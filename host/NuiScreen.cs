using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
	/// <summary>
	/// The game's Nui screen for the start program: what is shown, and touches on it driven through
	/// the engine stand-in as a finger would give them.
	/// </summary>
	public static class NuiScreen
	{
		const int Finger = 1;

		/// <summary>
		/// One line per drawn control of every live root, back to front (the front-most last): kind,
		/// name, text or sprite, world position in Nui units, depth, and flags (disabled, locked,
		/// offscreen).
		/// </summary>
		public static List<string> Describe()
		{
			List<string> lines = new List<string>();
			foreach (NuiBaseControl c in NuiInput.VisibleControls(false, false))
			{
				if (c is NuiRoot || c is NuiContainer)
				{
					continue;
				}
				string flags = (c.touchable ? "" : " disabled") + (IsLocked(c) ? " locked" : "") + (OnScreen(c) ? "" : " offscreen");
				lines.Add(string.Format(CultureInfo.InvariantCulture, "{0} \"{1}\" {2} at ({3:0.#}, {4:0.#}) depth {5:0.#}{6}",
					c.GetType().Name, c.name, Shown(c), c.position.x, c.position.y, c.depth, flags));
			}
			return lines;
		}

		/// <summary>
		/// Taps the on-screen control that shows the text (exact, then case-insensitive part) or has
		/// the name (or ends a "parent/name" path), where a control takes the touch. False when there is none.
		/// </summary>
		public static bool Tap(string textOrName)
		{
			return Drag(textOrName, 0, 0, 0);
		}

		/// <summary>
		/// Touches the control as Tap finds it, moves the finger by the pixels over the frames, and
		/// lifts it.
		/// </summary>
		public static bool Drag(string textOrName, float dxPixels, float dyPixels, int frames)
		{
			Vector2 start;
			if (!Find(textOrName, out start))
			{
				return false;
			}
			DragAt(start, dxPixels, dyPixels, frames);
			return true;
		}

		/// <summary>
		/// A finger put on the screen pixel (origin bottom-left), moved by the pixels over the
		/// frames, and lifted.
		/// </summary>
		public static void DragAt(Vector2 start, float dxPixels, float dyPixels, int frames)
		{
			Vector2 step = frames > 0 ? new Vector2(dxPixels, dyPixels) / frames : Vector2.zero;
			Vector2 at = start;
			Engine.SetTouches(new Touch(Finger, at, Vector2.zero, TouchPhase.Began));
			Engine.Frame();
			for (int i = 0; i < frames; i++)
			{
				at += step;
				Engine.SetTouches(new Touch(Finger, at, step, TouchPhase.Moved));
				Engine.Frame();
			}
			Engine.SetTouches(new Touch(Finger, at, Vector2.zero, TouchPhase.Ended));
			Engine.Frame();
		}

		/// <summary>
		/// Screen pixel (origin bottom-left) of the front-most matching control that a touch there
		/// would reach.
		/// </summary>
		static bool Find(string textOrName, out Vector2 pixel)
		{
			List<NuiBaseControl> shown = NuiInput.VisibleControls(true, false);
			for (int pass = 0; pass < 2; pass++)
			{
				foreach (NuiBaseControl c in shown)
				{
					string text = TextOf(c);
					bool match = pass == 0
						? c.name == textOrName || text == textOrName || PathOf(c).EndsWith("/" + textOrName)
						: text != null && text.IndexOf(textOrName, StringComparison.OrdinalIgnoreCase) >= 0;
					if (!match || !OnScreen(c))
					{
						continue;
					}
					Vector2 screen = Spot(c);
					List<NuiBaseControl> hits = NuiInput.ControlsAt(screen);
					if (TakesTouchThere(c, hits))
					{
						// Where another button shares the centre, a spot nearer the edge that has none.
						Vector2 size = c.boxSize / 3;
						for (int i = 1; i < 9 && !Alone(c, hits); i++)
						{
							Vector2 at = NuiControlRenderer.WorldToScreen(c.controlRenderer, c.boxCentre + new Vector2(size.x * ((i + 1) % 3 - 1), size.y * ((i / 3 + 1) % 3 - 1)));
							List<NuiBaseControl> there = NuiInput.ControlsAt(at);
							if (TakesTouchThere(c, there) && Alone(c, there))
							{
								screen = at;
								hits = there;
							}
						}
						pixel = new Vector2((screen.x + 1) * Screen.width * 0.5f, (screen.y + 1) * Screen.height * 0.5f);
						return true;
					}
				}
			}
			pixel = Vector2.zero;
			return false;
		}

		/// <summary>
		/// The control itself, its nearest touchable ancestor or a button over it takes the touch.
		/// </summary>
		static bool TakesTouchThere(NuiBaseControl c, List<NuiBaseControl> hits)
		{
			NuiBaseControl owner = c;
			while (owner != null && !owner.takesTouches)
			{
				owner = owner.parent;
			}
			foreach (NuiBaseControl h in hits)
			{
				if (h == owner || h is NuiButton || h is NuiTextButton)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The names from the root down, "/"-separated, so "touchanddrag/bar/button" tells apart
		/// controls that share a name.
		/// </summary>
		static string PathOf(NuiBaseControl c)
		{
			return c == null ? "" : PathOf(c.parent) + "/" + c.name;
		}

		static bool Alone(NuiBaseControl c, List<NuiBaseControl> hits)
		{
			NuiBaseControl owner = c;
			while (owner != null && !owner.takesTouches)
			{
				owner = owner.parent;
			}
			return hits.TrueForAll(h => h == owner || !(h is NuiButton || h is NuiTextButton));
		}

		static bool OnScreen(NuiBaseControl c)
		{
			Vector2 s = Spot(c);
			return Math.Abs(s.x) <= 1 && Math.Abs(s.y) <= 1;
		}

		/// <summary>
		/// Where a finger goes on the control, in screen units (-1..1): its centre, or for one
		/// that lies partly off the screen (a scrolling bar), the nearest point of it on the screen.
		/// </summary>
		static Vector2 Spot(NuiBaseControl c)
		{
			Vector2 centre = NuiControlRenderer.WorldToScreen(c.controlRenderer, c.boxCentre);
			Vector2 low = NuiControlRenderer.WorldToScreen(c.controlRenderer, c.boxCentre - c.boxSize * 0.45f);
			Vector2 high = NuiControlRenderer.WorldToScreen(c.controlRenderer, c.boxCentre + c.boxSize * 0.45f);
			Vector2 from = new Vector2(Math.Max(low.x, -0.99f), Math.Max(low.y, -0.99f));
			Vector2 to = new Vector2(Math.Min(high.x, 0.99f), Math.Min(high.y, 0.99f));
			return from.x > to.x || from.y > to.y ? centre : new Vector2(Mathf.Clamp(centre.x, from.x, to.x), Mathf.Clamp(centre.y, from.y, to.y));
		}

		static bool IsLocked(NuiBaseControl c)
		{
			return (c is NuiButton && ((NuiButton)c).locked) || (c is NuiTextButton && ((NuiTextButton)c).locked);
		}

		static string TextOf(NuiBaseControl c)
		{
			if (c is NuiText)
			{
				return ((NuiText)c).text;
			}
			return c is NuiTextBlock ? ((NuiTextBlock)c).text : null;
		}

		static string Shown(NuiBaseControl c)
		{
			string text = TextOf(c);
			if (text != null)
			{
				return "text \"" + text.Replace("\n", " / ") + "\"";
			}
			if (c is NuiButton)
			{
				return "sprite " + ((NuiButton)c).sprite;
			}
			if (c is NuiSlider)
			{
				NuiSlider s = (NuiSlider)c;
				return string.Format(CultureInfo.InvariantCulture, "knob {0} value {1:0.00}", s.knobSprite, s.currentValue);
			}
			if (c is NuiPicture)
			{
				NuiPicture p = (NuiPicture)c;
				return p.sprite != null ? "sprite " + p.sprite : "texture " + (c.controlRenderer != null && c.controlRenderer.material != null ? c.controlRenderer.material.name : "(none)");
			}
			Vector2 size = c.boxSize;
			return string.Format(CultureInfo.InvariantCulture, "area {0:0}x{1:0}", size.x, size.y);
		}
	}
}
