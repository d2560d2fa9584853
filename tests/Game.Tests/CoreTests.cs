/*
 * Checks that a queued broadcast reaches only the listener attached under its name, and only on
 * the next frame, and that a paused job adds no steps until it is resumed. Each test starts with
 * Engine.Reset, so objects and scheduled work from earlier tests do not carry over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The rules the broadcasts and jobs rest on.
/// </summary>
public class CoreTests
{
	class Listener : IBroadcastListener
	{
		public readonly List<string> heard = new List<string>();

		public bool Listen(IBroadcast broadcast)
		{
			heard.Add(broadcast.name + ":" + broadcast.content);
			return false;
		}
	}

	[Fact]
	public void ABroadcastReachesOnlyItsListenersOnTheNextUpdate()
	{
		Engine.Reset();
		BroadcastManager manager = new GameObject("broadcasts").AddComponent<BroadcastManager>();
		Listener stunt = new Listener();
		Listener garage = new Listener();
		Listener detached = new Listener();
		new BroadcastListenerHelper(manager, stunt, "StuntBroadcast").Attach();
		new BroadcastListenerHelper(manager, garage, new[] { "GarageBroadcast" }).Attach();
		BroadcastListenerHelper helper = new BroadcastListenerHelper(manager, detached, "StuntBroadcast");
		helper.Attach();
		// The second Detach checks that detaching an already detached helper does not throw.
		helper.Detach();
		helper.Detach();

		manager.QueueBroadcast(new StuntBroadcast(StuntBroadcast.Content.Play));
		Assert.Empty(stunt.heard);
		Engine.Frame();

		Assert.Equal(new[] { "StuntBroadcast:Play" }, stunt.heard);
		Assert.Empty(garage.heard);
		Assert.Empty(detached.heard);
	}

	static IEnumerator Count(List<int> steps)
	{
		for (int i = 0; i < 5; i++)
		{
			steps.Add(i);
			yield return null;
		}
	}

	[Fact]
	public void APausedJobResumesWhereItStopped()
	{
		Engine.Reset();
		List<int> steps = new List<int>();
		Job job = Job.Create(Count(steps));
		// Creating the job does not start it, so a frame passes with no steps.
		Engine.Frame();
		Assert.Empty(steps);

		job.RunOrResume();
		Engine.Frame();
		job.Pause();
		int reached = steps.Count;
		// At a FrameTime of 1/30 second this is 30 frames, and none may add a step while the job
		// is paused.
		Engine.Run(1f);
		Assert.Equal(reached, steps.Count);

		job.RunOrResume();
		Engine.Run(1f);
		Assert.Equal(new[] { 0, 1, 2, 3, 4 }, steps);
	}
}
