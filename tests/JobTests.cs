using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using net.calverex.packetqueen;
using Xunit;
using static Tests.GameProcess;

namespace Tests
{
	/// <summary>The twelve jobs, each through the built game as a process and an input script.</summary>
	public class JobTests
	{
		/// <summary>
		/// This goes from the title through the first story into the first stage. Each "until"
		/// waits for that scene.
		/// </summary>
		const string ToStage = "until TitleScene\npress start\npress circle\nuntil TalkScene\nwait 200\npress triangle\nuntil GameScene\n";
		// Filtering every target: about 6 in 7 are not of the asked colour and score 5 each.
		static readonly string FilterAll = "wait 300\n" + Repeat(170, "press up", "wait 28");
		// Fast-feeding lets most packets pass the queen, each wrong one adding noise, until it is full.
		const string FillNoise = "wait 300\nhold right 4000\n";

		static GameResultContainer Results(int highScore, params GameResultContainer.Trophy[] trophies)
		{
			var results = new GameResultContainer { HighestScore = highScore };
			foreach (var trophy in trophies) {
				results.AddTrophy(trophy);
			}
			return results;
		}

		[Fact]
		public void StartShowsTheLoadingScreenThenTheTitleWithTheSavedHighScore()
		{
			DeleteSave();
			var screens = Start("wait 10\nscreen\nuntil TitleScene\nscreen\n").Screens;
			Assert.Contains("LoadingWaitScene", screens[0][0]);
			Assert.Contains("sprite nowloading.png x1", screens[0]);
			Assert.Contains("TitleScene", screens[1][0]);
			Assert.Contains("text PRESS START or TOUCH SCREEN", screens[1]);
			Assert.Contains("text HIGH SCORE: 0", screens[1]);

			WriteSave(Results(4321));
			Assert.Contains("text HIGH SCORE: 4321", Start("until TitleScene\nscreen\n").Screens[0]);
		}

		[Theory]
		[InlineData("press start\npress down\npress down\npress down\npress circle", "TalkScene", "Rachel")]
		[InlineData("press start\npress up\npress circle", "PrizeListScene", "Contents")]
		[InlineData("press start\npress select\npress cross", "PrizeListScene", "Please Wait...")]
		[InlineData("tap 480 300\ntap 600 245", "TalkScene", "Rachel")]
		public void TitleMenuCursorWrapsAndChooses(string keys, string scene, string text)
		{
			DeleteSave();
			var run = Start("until TitleScene\n" + keys + "\nuntil " + scene + "\n" + Repeat(250, "screen", "wait 1"));
			// The header must end in the scene name after a space, so a scene whose name merely
			// contains it does not match.
			Assert.Contains(run.Screens, s => s[0].EndsWith(" " + scene) && s.Contains("text " + text));
		}

		[Fact]
		public void ResetOnTheTitlePromptClearsTrophiesAndHighScore()
		{
			// The save holds a high score and a trophy, so the reset is seen to clear both.
			WriteSave(Results(5000, GameResultContainer.Trophy.ClearStage1));
			var run = Start("until TitleScene\nscreen\nhold l square left 3\npress start\npress down\npress circle\nuntil PrizeListScene\nwait 60\nscreen\n"
				+ "press triangle\nuntil TitleScene\nscreen\npress circle\nuntil TalkScene\nwait 200\npress triangle\nuntil GameScene\n" + FillNoise
				+ "until ResultScene\nwait 600\n");
			var screens = run.Screens;
			Assert.Contains("text HIGH SCORE: 5000", screens[0]);
			Assert.DoesNotContain(screens[1], l => l.StartsWith("sprite pr_"));
			// Printed texts show a line break as a backslash and n, hence the escaped form here.
			Assert.Equal("text Collected\\n\"One Same\"", screens[1].First(l => l.StartsWith("text ")));
			Assert.Contains("text HIGH SCORE: 0", screens[2]);
			var saved = ReadSave();
			Assert.Equal(0, saved.HighestScore);
			Assert.False(saved.IsStageCaptured(0));
		}

		[Fact]
		public void StoryIsTypedOutAndGoesOnToTheStage()
		{
			DeleteSave();
			const string line = "Pass me the packets of the colour I ask for. Send the rest up, or down onto the tray.";
			var run = Start("until TitleScene\npress start\npress circle\nuntil TalkScene\nwait 80\nscreen\nwait 200\nscreen\npress circle\nuntil GameScene\nscreen\n");
			// The speaker's name is skipped so the first other text is the line being typed.
			var typing = run.Screens[0].First(l => l.StartsWith("text ") && l != "text Rachel").Substring(5);
			// The line is still being typed: it is a proper prefix of the whole line.
			Assert.StartsWith(typing, line);
			Assert.True(typing.Length < line.Length);
			Assert.Contains("text Rachel", run.Screens[0]);
			Assert.Contains("sprite hm_rachel.png x1", run.Screens[0]);
			Assert.Contains("text " + line, run.Screens[1]);
			Assert.Contains("sprite bt_talkskip.png x1", run.Screens[1]);
			Assert.Contains("bgm /Application/audio/stage1_gapless.mp3", run.Lines);

			var skipped = Start("until TitleScene\npress start\npress circle\nuntil TalkScene\nwait 200\ntap 880 124\nuntil GameScene\nscreen\n");
			Assert.Contains("GameScene", skipped.Screens[0][0]);
		}

		[Fact]
		public void StagePlaysUntilTimeUp()
		{
			DeleteSave();
			var run = Start(ToStage + "wait 300\nscreen\npress triangle\nwait 2\nscreen\npress start\nwait 2\nscreen\nwait 120\nscreen\nflick 600 300 300 300\nwait 2\nscreen\n"
				+ Repeat(20, "press up", "wait 28") + "screen\nuntil ResultScene\n");
			var s = run.Screens;
			Assert.Contains("sprite packets.png", string.Join("\n", s[0]));
			// "sprite pc_invalid.png x" is 23 characters long, so what follows is the count.
			Assert.True(int.Parse(s[0].First(l => l.StartsWith("sprite pc_invalid.png x")).Substring(23)) >= 5);
			// The third number-only text is taken as the stage timer.
			int timer = Number(s[0], 2);
			Assert.InRange(timer, 80, 90);
			Assert.Contains("sound /Application/voices/v_timeext.wav", run.Lines);
			Assert.True(Number(s[1], 2) > timer);
			Assert.Contains("sprite q_call.png x1", s[2]);
			// The timer must not move across the 120 frames between these two screens.
			Assert.Equal(Number(s[2], 2), Number(s[3], 2));
			Assert.DoesNotContain("sprite q_call.png x1", s[4]);
			Assert.True(Number(s[5], 0) > 0, "filtering scored nothing");
		}

		[Fact]
		public void FiveOnTheTrayAreJudgedAsAHand()
		{
			// Which packets come is the game's own dice, seeded from the clock: about one full tray
			// in three holds a hand, so a stage of trays shows some, and a few stages surely do.
			for (int stage = 0; ; stage++) {
				DeleteSave();
				var run = Start(ToStage + "wait 300\n" + Repeat(220, "hold down 19", "press right", "screen") + "until ResultScene\n");
				bool panel = run.Screens.Any(screen => screen.Any(l => Regex.IsMatch(l, @"^text \+\d+pts$")));
				bool voice = run.Lines.Any(l => Regex.IsMatch(l, @"^sound /Application/voices/v_(onesame|twosame|triple|colorcoll|shapecoll|pentacle|happysym|truecolor|packetqueen|omegadomi|overdrive\d+)\.wav$"));
				// A score panel and a hand voice must come together or not at all.
				Assert.Equal(panel, voice);
				if (panel || stage == 3) {
					Assert.True(panel, "no hand in four stages of full trays");
					return;
				}
			}
		}

		[Fact]
		public void ResultCountsSavesAndGoesOnThenRetryHalvesTheTotal()
		{
			DeleteSave();
			var run = Start(ToStage + FilterAll + "until ResultScene\nwait 210\nscreen\nwait 740\nscreen\npress circle\nuntil TalkScene\nwait 200\nscreen\n"
				+ "press triangle\nuntil GameScene\n" + FillNoise + "until ResultScene\nwait 700\nscreen\npress circle\nwait 30\nscreen\ntap 613 344\nuntil GameScene\n"
				+ FillNoise + "until ResultScene\nscreen\n");
			var s = run.Screens;
			int score = Number(s[0], 0), rival = Number(s[0], 1), difference = Number(s[0], 2);
			Assert.True(score >= rival);
			Assert.Equal(score - rival, difference);
			int total = Number(s[1], 3);
			// For example, score 900 and rival 700 give a difference of 200 and a total of 900 +
			// 200 × 10 = 2900.
			Assert.Equal(score + difference * 10, total);
			Assert.Contains("sprite q_stamp.png x1", s[1]);
			Assert.Contains("sprite pr_stage.png x1", s[1]);
			Assert.Contains("bgm /Application/audio/stage_clear.mp3", run.Lines);
			// DataContractSerializer names the root element after the type, so this shows the save
			// is not stored as that XML text.
			Assert.DoesNotContain("GameResultContainer", System.IO.File.ReadAllText(SaveFile));
			Assert.Contains("text First stage cleared. The next rival is already waiting on the net.", s[2]);

			Assert.Contains("bgm /Application/audio/stage_failed.mp3", run.Lines);
			Assert.Contains("text Retry?", s[4]);
			Assert.Contains("button 506,316 214x56 Yes", s[4]);
			Assert.Contains("button 240,316 214x56 No", s[4]);
			// The retried stage starts from half the total, rounded down by integer division. For
			// example, 2900 gives 1450, the last number-only text.
			Assert.Equal(total / 2, Number(s[5], -1));

			var saved = ReadSave();
			Assert.True(saved.IsStageCaptured(0));
			Assert.Equal(total, saved.HighestScore);
			Assert.Contains("text HIGH SCORE: " + total, Start("until TitleScene\nscreen\n").Screens[0]);
		}

		[Fact]
		public void RetryNoShowsGameOverThenAnyButtonReturnsToTitle()
		{
			DeleteSave();
			// A finger put down before the game-over screen comes in (120 frames after No) and held as
			// it does, does not skip it.
			var run = Start(ToStage + FillNoise + "until ResultScene\nwait 700\npress circle\nwait 30\ntap 347 344\nwait 119\nflick 100 100 100 120\nwait 20\nscreen\npress cross\nuntil TitleScene\nscreen\n");
			Assert.Contains("RetireScene", run.Screens[0][0]);
			Assert.Contains("sprite bg_gameover.png x1", run.Screens[0]);
			Assert.Contains("bgm /Application/audio/gameover.mp3", run.Lines);
			Assert.Contains("TitleScene", run.Screens[1][0]);
		}

		[Fact]
		public void PrizeListShowsEarnedStickersFirstThenTheRest()
		{
			WriteSave(Results(0, GameResultContainer.Trophy.ClearStage1, GameResultContainer.Trophy.HandTriple));
			var run = Start("until TitleScene\npress start\npress down\npress circle\nuntil PrizeListScene\n" + Repeat(40, "screen", "wait 1")
				+ Repeat(4, "screen", "flick 400 450 400 50", "wait 2") + "screen\ntap 855 487\nuntil TitleScene\nscreen\n"
				+ "press down\npress circle\nuntil PrizeListScene\nwait 60\npress triangle\nuntil TitleScene\nscreen\n");
			var s = run.Screens;
			Assert.Contains(s, screen => screen.Contains("text Please Wait..."));
			var shown = s.First(screen => screen.Contains("sprite prizetitle.png x1"));
			var texts = shown.Where(l => l.StartsWith("text ")).ToList();
			Assert.Equal("text Passed\\nthe 1st stage", texts[0]);
			Assert.Equal("text Collected\\n\"Triple\"", texts[1]);
			Assert.Equal("text Collected\\n\"One Same\"", texts[2]);
			Assert.Contains("sprite pr_stage.png x1", shown);
			Assert.Contains("sprite pr_hands.png x1", shown);
			// Texts are gathered across every screen of the list, counting each once, leaving out
			// the loading text.
			var all = s.Where(screen => screen[0].EndsWith(" PrizeListScene")).SelectMany(screen => screen).Where(l => l.StartsWith("text ") && l != "text Please Wait...").Distinct();
			Assert.Equal(37, all.Count());
			// The third screen from the end is the last one taken before the close button is
			// tapped. The two screens after it are both the title.
			Assert.Contains("button 800,467 110x40 ", s[s.Count - 3]);
			Assert.Contains("TitleScene", s[s.Count - 2][0]);
			Assert.Contains("TitleScene", s[s.Count - 1][0]);
		}

		[Fact]
		public void ManualIndexJumpsToSectionsHidesRivalsAndOpensSupport()
		{
			WriteSave(Results(0, GameResultContainer.Trophy.ClearStage1));
			const string open = "press up\npress circle\nuntil PrizeListScene\nwait 60\n";
			var run = Start("until TitleScene\npress start\n" + open + "screen\ntap 480 176\nwait 2\nscreen\nflick 200 300 700 300\nwait 2\ntap 480 257\nwait 2\nscreen\n"
				+ "press triangle\nuntil TitleScene\n" + open + "tap 480 338\nwait 2\nscreen\n" + Repeat(3, "flick 700 300 200 300") + "wait 2\nscreen\nflick 700 300 200 300\nwait 2\nscreen\n"
				+ "press triangle\nuntil TitleScene\n" + open + "tap 480 419\nwait 2\nscreen\ntap 480 348\nwait 2\ntap 880 519\nuntil TitleScene\n");
			var s = run.Screens;
			// Skip(1) drops the header line, so the heading and the four index buttons follow in
			// order.
			Assert.Equal(new[] { "text Contents", "button 280,148 400x56 Operating Method", "button 280,229 400x56 How To Play", "button 280,310 400x56 Characters", "button 280,391 400x56 User Support" }, s[0].Skip(1).Take(5));
			Assert.Contains("text Operating Method (Game Pad)", s[1]);
			Assert.Contains("text Basic Rules", s[2]);
			Assert.Contains(s[3], l => l.StartsWith("text We introduce characters of this game"));
			Assert.Contains("text Silas", s[4]);
			Assert.Contains("text ????", s[5]);
			Assert.Contains(s[6], l => l.StartsWith("button 250,320 460x56 Go to Studio Kestrel Official Web Site"));
			Assert.Contains("browser http://www.studio-kestrel.example/", run.Lines);
		}

		[Fact]
		public void EndRollRunsTheCreditsAfterTheLastStoryThenTheTitle()
		{
			DeleteSave();
			// The first story is replaced by a single jump to story 9. The first talk scene then
			// leads straight to the end roll.
			var run = StartWithFirstScenario("[jump id=\"9\"]\n", "until TitleScene\npress start\npress circle\nuntil TalkScene\nwait 200\nscreen\npress circle\nuntil EndRollScene\n"
				+ Repeat(40, "screen", "wait 300") + "until TitleScene\nscreen\n");
			var s = run.Screens;
			Assert.Contains("text You have cleared every stage. Thank you, Juno.", s[0]);
			var texts = s.Where(screen => screen[0].EndsWith(" EndRollScene")).SelectMany(screen => screen).ToList();
			Assert.Contains("text Programmer", texts);
			Assert.Contains("text Thank you for Playing!", texts);
			Assert.Contains("text Northwind Works", texts);
			Assert.Contains("TitleScene", s[s.Count - 1][0]);
		}

		[Fact]
		public void JapaneseSystemLanguageUsesTheJapaneseScenarioAndTexts()
		{
			DeleteSave();
			var run = Start("until TitleScene\npress start\npress up\npress circle\nuntil PrizeListScene\nwait 60\nscreen\npress triangle\nuntil TitleScene\n"
				+ "press down\npress circle\nuntil PrizeListScene\nwait 60\nscreen\npress triangle\nuntil TitleScene\n"
				+ "press circle\nuntil TalkScene\nwait 200\nscreen\npress triangle\nuntil GameScene\n" + FillNoise + "until ResultScene\nwait 700\npress circle\nwait 30\nscreen\n", "ja_JP.UTF-8");
			var s = run.Screens;
			Assert.Contains("text 目次", s[0]);
			Assert.Contains("text One Sameを揃えた", s[1]);
			Assert.Contains("text ラケル", s[2]);
			Assert.Contains("text わたしの言う色のパケットを渡して。ほかのパケットは上か下に流してね。", s[2]);
			Assert.Contains("text もう一回がんばる？", s[3]);
			Assert.Contains(s[3], l => l.StartsWith("button ") && l.EndsWith(" がんばる"));
		}
	}
}
