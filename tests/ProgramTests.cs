/*
 * Tests for the uniS program's startup messages: each test prepares the shortcut file and the
 * DEVICE_ID variable, then Run invokes Main and gathers the text of every box it shows, in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

public class ProgramTests
{
	const string Shortcut = @"\Ekspert\uni\uniScan.lnk";

	public ProgramTests()
	{
		// The tests write the shortcut file, so its folder has to exist first; the path has no
		// drive, so the folder is created on the current drive.
		Directory.CreateDirectory(Path.GetDirectoryName(Shortcut));
	}

	// Runs Main, closing each message box it shows and returning their texts.
	static List<string> Run()
	{
		var shown = new List<string>();
		var timer = new Timer { Interval = 50 };
		timer.Tick += (s, e) =>
		{
			foreach (Form box in Application.OpenForms)
			{
				shown.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
				box.Close();
				// Only one box is closed per tick, so each box is read once before it goes away.
				return;
			}
		};
		timer.Start();
		// The timer ticks on this thread, so boxes are read and closed only while Main is pumping
		// messages.
		Type.GetType("UniStarter.Program, uniS").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		timer.Stop();
		return shown;
	}

	[Fact]
	public void ShowsDeviceIdAndShortcut()
	{
		// The number before '#' equals the length of the text after it: 30 here, and 23 for the
		// path written below.
		File.WriteAllText(Shortcut, "30#\"\\Program Files\\scan.exe\" -a 1");
		Environment.SetEnvironmentVariable("DEVICE_ID", "00112233445566778899AABBCCDDEEFF0A0B");
		Assert.Equal(new[] { "33221100-5544-7766-8899-0A0B", @"program: \Program Files\scan.exe", "parametry:  -a 1" }, Run());
		File.WriteAllText(Shortcut, @"23#\Program Files\scan.exe");
		Assert.Equal("parametry: ", Run()[2]);
	}

	[Fact]
	public void NoShortcutAndNoDeviceId()
	{
		File.Delete(Shortcut);
		Environment.SetEnvironmentVariable("DEVICE_ID", null);
		var shown = Run();
		Assert.Equal(2, shown.Count);
		// With DEVICE_ID unset, the first box still appears, but its text field is null.
		Assert.Null(shown[0]);
		Assert.StartsWith("blad czytania pliku ", shown[1]);
	}
}
