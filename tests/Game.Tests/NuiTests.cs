/*
 * Builds small UI scenes by hand after Engine.Reset: a camera of orthographic size 320, a renderer
 * drawing through it, and buttons under a root whose touch events are recorded in a list. Touches
 * reach the controls in two ways: TouchCentre sends a began and then an ended touch at the screen
 * centre, one frame apart, and Host.NuiScreen.Tap finds a control by name. The tests check hit
 * testing through the camera's position, the hidden, disabled and locked flags, text wrapping at a
 * width, and that only one popup may be open at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The UI library's rules: touches reach controls through their renderer's camera, hidden,
/// disabled and locked controls fire nothing, flowing text wraps, one popup at a time.
/// </summary>
public class NuiTests
{
	// A 960 x 640 screen seen by a camera of orthographic size 320: one Nui unit per pixel.
	static NuiControlRenderer MakeRenderer()
	{
		// Clears the objects of earlier tests, so the scene holds only what this helper makes.
		Engine.Reset();
		GameObject cameraObject = new GameObject("ui camera");
		cameraObject.AddComponent<Camera>().orthographicSize = 320;
		NuiControlRenderer renderer = new GameObject("renderer").AddComponent<NuiControlRenderer>();
		// The NuiCamera sits on the same object as the Camera, so touches are mapped through that
		// camera's position and size.
		renderer.m_RenderingCamera = cameraObject.AddComponent<NuiCamera>();
		return renderer;
	}

	static NuiButton MakeButton(NuiControlRenderer renderer, NuiBaseControl parent, Vector2 position, List<string> events)
	{
		NuiButton button = NuiButton.Create("button", renderer, position, "Test_200x100_Normal.png", "Test_200x100_Pressed.png", 0);
		button.parent = parent;
		// Each complete tap adds "began" then "ended", so the list shows how many taps reached the
		// button and in what order.
		button.onTouchBegan += delegate(NuiButton sender, CustomTouch touch) { events.Add("began"); };
		button.onTouchEnded += delegate(NuiButton sender, CustomTouch touch) { events.Add("ended"); };
		return button;
	}

	static void TouchCentre()
	{
		// With the camera at the origin, the screen centre maps to Nui position (0, 0), the point
		// where most buttons here are placed.
		Vector2 centre = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		Engine.SetTouches(new Touch(0, centre, Vector2.zero, TouchPhase.Began));
		// Each phase gets its own frame, so the renderer sees the press before the release.
		Engine.Frame();
		Engine.SetTouches(new Touch(0, centre, Vector2.zero, TouchPhase.Ended));
		Engine.Frame();
	}

	[Fact]
	public void TouchesHitThroughAMovedCamera()
	{
		NuiControlRenderer renderer = MakeRenderer();
		List<string> events = new List<string>();
		// At x = 1000 the button lies past the half width of 480, so the centre touch misses it
		// and Tap cannot find it on screen.
		MakeButton(renderer, NuiRoot.Create("root", new GameObject("page").transform), new Vector2(1000, 0), events);

		TouchCentre();
		Assert.Empty(events);
		Assert.False(Host.NuiScreen.Tap("button"));

		// Moving the camera to x = 1000 brings the button to the screen centre. Both TouchCentre
		// and Tap then hit it, which is why the list holds two began/ended pairs.
		renderer.m_RenderingCamera.camera.transform.position = new Vector3(1000, 0, -10);
		TouchCentre();
		Assert.True(Host.NuiScreen.Tap("button"));
		Assert.Equal(new[] { "began", "ended", "began", "ended" }, events);
	}

	[Fact]
	public void HiddenOrDisabledSubtreesTakeNoTouch()
	{
		NuiControlRenderer renderer = MakeRenderer();
		NuiContainer container = NuiContainer.Create("container", Vector2.zero);
		container.parent = NuiRoot.Create("root", new GameObject("page").transform);
		List<string> events = new List<string>();
		MakeButton(renderer, container, Vector2.zero, events);

		// hiddenRecursive and then disabledRecursive are each set for one touch, and both leave
		// the list empty.
		container.hiddenRecursive = true;
		TouchCentre();
		container.hiddenRecursive = false;
		container.disabledRecursive = true;
		TouchCentre();
		Assert.Empty(events);

		// A container's own flags are its own: only a root's cover its whole tree.
		container.disabledRecursive = false;
		// With only hidden set on the container, the button still takes the touch.
		container.hidden = true;
		TouchCentre();
		Assert.Equal(new[] { "began", "ended" }, events);
	}

	[Fact]
	public void ALockedButtonFiresNothing()
	{
		NuiControlRenderer renderer = MakeRenderer();
		List<string> events = new List<string>();
		NuiButton button = MakeButton(renderer, NuiRoot.Create("root", new GameObject("page").transform), Vector2.zero, events);

		button.locked = true;
		TouchCentre();
		Assert.Empty(events);
		// A locked button neither fires events nor switches to its pressed sprite.
		Assert.Equal("Test_200x100_Normal.png", button.sprite);
	}

	[Fact]
	public void FlowingTextWrapsAtItsWidth()
	{
		NuiControlRenderer renderer = MakeRenderer();
		// At width 420, "ONE TWO THREE" is too wide, so the first line stops at "ONE TWO" and each
		// later word gets a line of its own.
		NuiFlowingText text = NuiFlowingText.Create("text", renderer, Vector2.zero, 420, "ONE TWO THREE FOUR FIVE", 1.0f, Color.white, 0);

		Assert.Equal(new[] { "ONE TWO", "THREE", "FOUR", "FIVE" }, text.lines);
		foreach (string line in text.lines)
		{
			Assert.True(NuiText.TextWidth(line, renderer.fontSheet, 1.0f, 0) <= 420);
		}

		// Setting a new width wraps the text again; at 2000 the whole string fits on one line.
		text.width = 2000;
		Assert.Single(text.lines);
	}

	[Fact]
	public void APopupsCloseFreesTheSlotForTheNextOpen()
	{
		Engine.Reset();
		new GameObject("broadcasts").AddComponent<BroadcastManager>();
		PopupBox a = new GameObject("a").AddComponent<PopupBox>();
		PopupBox b = new GameObject("b").AddComponent<PopupBox>();
		// One frame lets the new components start before they are opened.
		Engine.Frame();

		Assert.True(a.Open());
		// While a is open, b cannot open, and a second Open on a also returns false; only Close
		// frees the slot.
		Assert.False(b.Open());
		Assert.False(a.Open());
		a.Close();
		Assert.True(b.Open());
		Assert.True(PopupBox.isActivePopupBox);
	}
}
