using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Xunit.Abstractions;

public class EconomyScratch
{
	readonly ITestOutputHelper o;
	public EconomyScratch(ITestOutputHelper o) { this.o = o; }
	void D(string label) { o.WriteLine("== " + label + " popup=" + PopupBox.isActivePopupBox); foreach (string l in Host.NuiScreen.Describe().Where(l => !l.Contains("offscreen") && (l.Contains("button") || l.Contains("title") || l.Contains("permits") || l.Contains("x250")))) o.WriteLine(l); }

	[Fact]
	public void Scratch()
	{
		Engine.Log += l => { if (l.Contains("Exception")) o.WriteLine("LOG " + l); };
		TestGame.ToMainMenu();
		TestGame.ToMainMenu();
		if (PopupBox.isActivePopupBox) Host.NuiScreen.Tap("back");
		Engine.Run(0.5f);
		D("top");
		Host.NuiScreen.Tap("more0"); Engine.Run(0.5f);
		D("more0");
		Host.NuiScreen.Tap("OK"); Engine.Run(1f);
		D("ok");
	}
}
