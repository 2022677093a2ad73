/*
 * Tests the scenario script interpreter. Each test writes a script to a temp file and runs it with
 * Process, then advances it with Ticks. Ticks pair each conductor time step with one fixture
 * frame, so the image moves can progress. The constructor wires the conductor with a name panel, a
 * text panel, a character image, three layered sub-images and the next and skip buttons. The class
 * shares the "game" collection because some tags act on Game.Instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using net.calverex.packetqueen;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Xunit;

namespace Tests
{
	/// <summary>The tags of ScenarioConductor.ParseTag, on a conductor wired as TalkScene wires it.</summary>
	[Collection("game")]
	public class ScenarioTests
	{
		readonly GameFixture Fixture;
		readonly ScenarioConductor Conductor = new ScenarioConductor();
		/// <summary>
		/// The three entries are the layers that the layer attribute picks by index, 0 to 2.
		/// </summary>
		readonly List<ScenarioImage> SubImages = new List<ScenarioImage> { new ScenarioImage(), new ScenarioImage(), new ScenarioImage() };

		public ScenarioTests(GameFixture fixture)
		{
			Fixture = fixture;
			Conductor.Initialize();
			Conductor.NamePanel = new ScenarioTextPanel();
			Conductor.TextPanel = new ScenarioTextPanel();
			Conductor.CharImage = new ScenarioImage();
			Conductor.SubImages = SubImages;
			Conductor.NextButton = new SpriteUV(new TextureInfo(new Texture2D("/Application/assets/bt_talknext.png", false)));
			Conductor.SkipButton = new SpriteUV(new TextureInfo(new Texture2D("/Application/assets/bt_talkskip.png", false)));
		}

		void Play(string scenario)
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(path, scenario);
			Conductor.Process(path);
			// The file is deleted right after Process, so these tests rely on the script being
			// read by the time Process returns.
			File.Delete(path);
		}

		/// <summary>Ticks of 1/60 s, with the frames that run the images' moves.</summary>
		void Ticks(int count)
		{
			for (int i = 0; i < count; i++) {
				Conductor.TickConductor(1f / 60f);
				Fixture.Frames(1);
			}
		}

		[Fact]
		public void NameAndTextAreTypedOutThenWaitWithBreaksCommentsAndClearing()
		{
			// Text types out one character per couple of ticks: "H" after 3 ticks, "Hi" after 5.
			// At [p] it waits with the next button shown. [r] inserts a newline, a line starting
			// with ';' is skipped, and [cm] clears the name.
			Play("[blname name=\"Juno\"]Hi[p]\nOne[r]\nTwo[p];not shown[p]\n[cm]\n");
			Ticks(3);
			Assert.Equal("Juno", Conductor.NamePanel.Text);
			Assert.Equal("H", Conductor.TextPanel.Text);
			Ticks(2);
			Assert.Equal("Hi", Conductor.TextPanel.Text);
			Assert.True(Conductor.IsPausing);
			Assert.True(Conductor.NextButton.Visible);

			Conductor.PrintNextLine();
			Ticks(20);
			Assert.Equal("One\nTwo", Conductor.TextPanel.Text);
			Assert.True(Conductor.IsPausing);

			Conductor.PrintNextLine();
			Ticks(3);
			Assert.Equal("", Conductor.NamePanel.Text);
			Assert.False(Conductor.IsPausing);
		}

		[Fact]
		public void TextOnLinesWithoutTagsIsGatheredUpToThePause()
		{
			// Untagged lines are joined without newlines until the pause, giving "Hello, " +
			// "there".
			Play("[blname name=\"Juno\"]\nHello, \nthere[p]\n");
			Ticks(20);
			Assert.Equal("Hello, there", Conductor.TextPanel.Text);
			Assert.True(Conductor.IsPausing);
		}

		[Fact]
		public void WaitHoldsTheScenarioForItsMilliseconds()
		{
			Play("[wait time=\"500\"]\n[blname name=\"Juno\"]Hi[p]\n");
			// After 20 ticks, about 333 ms, the 500 ms wait still holds. After 40 ticks, about 667
			// ms, it has ended and the text has typed out.
			Ticks(20);
			Assert.True(Conductor.IsForceWaiting);
			Assert.Equal("", Conductor.TextPanel.Text);
			Ticks(20);
			Assert.False(Conductor.IsForceWaiting);
			Assert.Equal("Hi", Conductor.TextPanel.Text);
		}

		[Fact]
		public void SetStageSetsTheStageUpToTheLast()
		{
			Play("[setstage level=\"4\"]\n");
			Ticks(2);
			Assert.Equal(4, Game.Instance.CurrentStage);
			// Tag names match regardless of case, and a level above 9 is clamped to 9.
			Play("[SetStage level=\"12\"]\n");
			Ticks(2);
			Assert.Equal(9, Game.Instance.CurrentStage);
		}

		[Theory]
		[InlineData("gotoplay")]
		[InlineData("gototitle")]
		[InlineData("gotoendroll")]
		public void SceneTagsStandByForTheirScene(string tag)
		{
			Play("[blname name=\"Juno\"]\n[" + tag + "]\n[blname name=\"Rachel\"]\n");
			Ticks(4);
			// Only the flag matching the tag is set. The name panel ends empty even though names
			// are given both before and after the tag.
			Assert.Equal(tag == "gotoplay", Conductor.IsStandingByToPlay);
			Assert.Equal(tag == "gototitle", Conductor.IsStandingByToReset);
			Assert.Equal(tag == "gotoendroll", Conductor.IsStandingByToEndroll);
			Assert.Equal("", Conductor.NamePanel.Text);
		}

		[Fact]
		public void PlayBgmPlaysTheFileUnderTheInstallFolder()
		{
			var output = new StringWriter();
			TextWriter console = Console.Out;
			// Console output is captured to read the logged BGM path. The finally block restores
			// the console even on failure.
			Console.SetOut(output);
			try {
				Play("[playbgm storage=\"audio/stage_clear.mp3\"]\n");
				Ticks(2);
			} finally {
				Console.SetOut(console);
			}
			// A relative storage path is resolved under /Application/.
			Assert.Contains("bgm /Application/audio/stage_clear.mp3", output.ToString());
		}

		[Fact]
		public void CharacterImageComesInChangesGoesOutAndIsRemoved()
		{
			ScenarioImage face = Conductor.CharImage;
			Play("[hsimage who=\"rachel\"]\n[showhsimage time=\"250\"][p]\n[hidehsimage][p]\n[changehsimage who=\"rachel\"][p]\n[remhsimage]\n");
			Ticks(1);
			Assert.True(face.Visible);
			// The image enters from x = -300. After 21 ticks, about 350 ms, its 250 ms slide has
			// reached 180. Hiding slides it back to -300, while changehsimage places it at 180 at
			// once.
			Assert.Equal(-300f, face.PosX);
			Assert.Equal(178f, face.PosY);
			Ticks(20);
			Assert.Equal(480f - 300f, face.PosX, 3);
			Conductor.PrintNextLine();
			Ticks(40);
			Assert.Equal(-300f, face.PosX, 3);
			Conductor.PrintNextLine();
			Ticks(3);
			Assert.Equal(180f, face.PosX);
			Conductor.PrintNextLine();
			Ticks(2);
			Assert.Empty(face.Children);
		}

		[Fact]
		public void EventImageIsPlacedOnItsLayerFromTheTopAndRemoved()
		{
			Play("[evimage storage=\"bg_talk.png\" layer=\"1\" left=\"10\" top=\"20\" scale=\"0.5\"][p]\n[remevimage layer=\"1\"]\n");
			Ticks(3);
			ScenarioImage image = SubImages[1];
			Assert.True(image.Visible);
			Assert.Equal(480f, image.Width);
			Assert.Equal(10f, image.PosX);
			// The y position counts upward, so top 20 becomes 544 - (272 + 20). Only layer 1 is
			// touched. Removing the image empties it and zeroes its width.
			Assert.Equal(544f - (272f + 20f), image.PosY);
			Assert.Empty(SubImages[0].Children);
			Conductor.PrintNextLine();
			Ticks(2);
			Assert.Empty(image.Children);
			Assert.Equal(0f, image.Width);
		}
	}
}
