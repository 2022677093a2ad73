/*
 * Unit tests for the game's rules: how a five-packet tray is judged, how the result container
 * keeps trophies and the high score, the encrypted storage round trip, the hand-over between
 * background tracks, and the score, noise, time-gauge and overdrive rules of the Game singleton.
 * The rule tests all drive Game.Instance through one shared GameFixture, so they begin from
 * CalmStage or Fixture.Result to bring the singleton to a known state first. The expected numbers
 * in those tests are worked from that starting state, so changing CalmStage changes every trace
 * below it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using net.calverex.packetqueen;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Xunit;
using Hands = net.calverex.packetqueen.GameJudge.Hands;
using Trophy = net.calverex.packetqueen.GameResultContainer.Trophy;

namespace Tests
{
	public class GameJudgeTests
	{
		/// <summary>A full tray of (colour, shape) packets, sorted as the lane sorts its tray.</summary>
		static List<StagePacket> Tray(params int[] colourShape)
		{
			// Reads the arguments as (colour, shape) pairs, so an odd count throws on
			// colourShape[i + 1].
			var tray = new List<StagePacket>();
			for (int i = 0; i < colourShape.Length; i += 2) {
				tray.Add(new StagePacket { ColorType = colourShape[i], ShapeType = colourShape[i + 1] });
			}
			// Sorting by colour, then by shape, means a row's packets may be written in any order
			// and still reach JudgeBufferSet as the lane would hand them over.
			return tray.OrderBy(p => p.ColorType).ThenBy(p => p.ShapeType).ToList();
		}

		/// <summary>
		/// Each row is five (colour, shape) pairs. The two Pentacle rows put the three-of-a-kind
		/// first and then second, so the ranking does not depend on order. Triple is three (0,0)
		/// with two different packets. PacketQueen is four (0,0) and one (1,1). OmegaDominator is
		/// five identical (2,3). NoHands has five different pairs.
		/// </summary>
		[Theory]
		[InlineData(Hands.OneSame, new[] { 0, 0, 0, 0, 1, 1, 2, 2, 3, 3 })]
		[InlineData(Hands.TwoSame, new[] { 0, 0, 0, 0, 1, 1, 1, 1, 2, 2 })]
		[InlineData(Hands.Triple, new[] { 0, 0, 0, 0, 0, 0, 1, 1, 2, 2 })]
		[InlineData(Hands.ShapeCollection, new[] { 3, 0, 3, 1, 3, 2, 3, 3, 3, 4 })]
		[InlineData(Hands.ColorCollection, new[] { 0, 2, 1, 2, 2, 2, 3, 2, 4, 2 })]
		[InlineData(Hands.Pentacle, new[] { 0, 0, 0, 0, 0, 0, 1, 1, 1, 1 })]
		[InlineData(Hands.Pentacle, new[] { 0, 0, 0, 0, 1, 1, 1, 1, 1, 1 })]
		[InlineData(Hands.HappySymbol, new[] { 0, 0, 0, 0, 0, 0, 1, 0, 1, 0 })]
		[InlineData(Hands.TrueColor, new[] { 0, 0, 0, 0, 0, 0, 0, 1, 0, 1 })]
		[InlineData(Hands.PacketQueen, new[] { 0, 0, 0, 0, 0, 0, 0, 0, 1, 1 })]
		[InlineData(Hands.OmegaDominator, new[] { 2, 3, 2, 3, 2, 3, 2, 3, 2, 3 })]
		[InlineData(Hands.NoHands, new[] { 0, 0, 0, 1, 1, 2, 2, 3, 3, 4 })]
		public void TheHighestHandThatTheTrayHoldsWins(Hands hand, int[] tray)
		{
			// A new GameJudge is built for each row, so no judging state carries over from one row
			// to the next.
			Assert.Equal(hand, new GameJudge().JudgeBufferSet(Tray(tray)));
		}
	}

	public class GameResultContainerTests
	{
		[Fact]
		public void TrophiesAreKeptOnceFromTheirFirstAwardAndNoTrophyNever()
		{
			// AddTrophy returns true only on the first award. A repeat returns false and keeps the
			// first timestamp. NoTrophy is refused and not stored, which leaves a single entry.
			var results = new GameResultContainer();
			Assert.True(results.AddTrophy(Trophy.ClearStage1));
			DateTime first = results.PlayerTrophies[Trophy.ClearStage1];
			Assert.False(results.AddTrophy(Trophy.ClearStage1));
			Assert.Equal(first, results.PlayerTrophies[Trophy.ClearStage1]);
			Assert.False(results.AddTrophy(Trophy.NoTrophy));
			Assert.Single(results.PlayerTrophies);
		}

		[Fact]
		public void StagesCountAsCapturedByTheirClearTrophyAndAllByTheLast()
		{
			// IsStageCaptured takes a zero-based index, so ClearStage1 captures index 0.
			// ClearStage9 alone makes HasClearedAllStage true, even though stages 2 to 8 were
			// never awarded.
			var results = new GameResultContainer();
			results.AddTrophy(Trophy.ClearStage1);
			Assert.True(results.IsStageCaptured(0));
			Assert.False(results.IsStageCaptured(1));
			Assert.False(results.HasClearedAllStage());
			results.AddTrophy(Trophy.ClearStage9);
			Assert.True(results.HasClearedAllStage());
		}

		[Fact]
		public void HighScoreTakesOnlyAStrictlyBetterScoreAndResetClearsAll()
		{
			var results = new GameResultContainer();
			// SetHighestScore rejects an equal score (300 again) as well as a lower one. Only a
			// strictly greater score returns true.
			Assert.True(results.SetHighestScore(300));
			Assert.False(results.SetHighestScore(300));
			Assert.False(results.SetHighestScore(200));
			Assert.Equal(300, results.HighestScore);
			results.AddTrophy(Trophy.HandTriple);
			// ResetResults clears both the score, back to 0, and the trophy table.
			results.ResetResults();
			Assert.Equal(0, results.HighestScore);
			Assert.Empty(results.PlayerTrophies);
		}
	}

	public class GameResultStoragerTests
	{
		[Fact]
		public void TextIsStoredEncryptedAndReadBack()
		{
			// A unique temp name keeps parallel or repeated runs from sharing one storage file.
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dat");
			try {
				// A storage file that does not exist yet reads back as an empty string.
				Assert.Equal("", new GameResultStorager(path).ReadTextFromStorage());
				// The text mixes an em dash and Japanese so the round trip also checks non-ASCII
				// encoding.
				const string text = "<GameResultContainer>HighestScore 1234 — ステージ</GameResultContainer>";
				Assert.True(new GameResultStorager(path).WriteTextToStorage(text));
				string stored = File.ReadAllText(path);
				// The file on disk must be Base64 and must not contain the plain markup.
				Assert.DoesNotContain("HighestScore", stored);
				Assert.NotEmpty(Convert.FromBase64String(stored));
				Assert.Equal(text, new GameResultStorager(path).ReadTextFromStorage());
			} finally {
				// Deleting in finally removes the file even when an assertion fails.
				File.Delete(path);
			}
		}
	}

	public class AudioManagerTests
	{
		[Fact]
		public void ANewTrackEndsTheFadeOfTheTrackBefore()
		{
			var audio = new AudioManager();
			audio.Initialize();
			audio.PlayNewBgm("/Application/audio/stage_clear.mp3", false);
			// A very short fade is started on the first track. The new track must cancel it, so
			// after Update the volume is back at 1 instead of being faded down.
			audio.FadeOutBgm(0.001f);
			audio.PlayNewBgm("/Application/audio/stage1_gapless.mp3");
			System.Threading.Thread.Sleep(20);
			audio.Update();
			Assert.False(audio.IsFadingBgm);
			Assert.Equal(1f, audio.InternalBgmVolume);
		}
	}

	/// <summary>
	/// xUnit does not run classes of one collection in parallel and shares the collection fixture
	/// among them. That matters here because every test mutates Game.Instance.
	/// </summary>
	[Collection("game")]
	public class GameRuleTests
	{
		readonly GameFixture Fixture;
		static Game G { get { return Game.Instance; } }

		public GameRuleTests(GameFixture fixture)
		{
			Fixture = fixture;
		}

		static StagePacket Packet(int colour, int shape = 0)
		{
			return new StagePacket { ColorType = colour, ShapeType = shape, Position = new Vector2(500f, 300f) };
		}

		/// <summary>The colours that the queen does not ask for.</summary>
		static List<int> Others { get { return Enumerable.Range(0, G.PacketColorVariations).Where(c => c != G.CurrentTargetColor).ToList(); } }

		/// <summary>
		/// Others[1] is also used, so these tests need at least three packet colours.
		/// </summary>
		static int OtherColour { get { return Others[0]; } }

		/// <summary>No noise and no noise packets; the overdrive ended by a tray with the asked colour.</summary>
		GameScene CalmStage()
		{
			GameScene stage = Fixture.Stage();
			// A one-packet buffer holding the asked colour ends any overdrive. Noise is then
			// pushed far below zero, where it clamps at 0, before the sweep, so the sweep runs at
			// zero noise.
			G.TestPacketBuffer(new List<StagePacket> { Packet(G.CurrentTargetColor) });
			G.AddNoizRate(-1000f);
			G.SweepInvalidPacketsByNoizRate(false);
			G.ResetPlayerCurrentScore();
			return stage;
		}

		int Hand(Hands hand)
		{
			// The points are read before DoHandReaction runs, so they reflect the overdrive level
			// from before this hand raises or ends it.
			int points = G.GetHandPointWithOverDriveLevel(hand);
			G.DoHandReaction(hand);
			return points;
		}

		[Fact]
		public void ScoresStayBetweenZeroAndTheCounterStop()
		{
			CalmStage();
			G.AddPlayerCurrentScore(-10);
			Assert.Equal(0, G.PlayerCurrentScore);
			// The score clamps at 9999999: 9999990 + 20 stops at 9999999. Setting the total above
			// the high score raises HighestScore to match.
			G.AddPlayerCurrentScore(9999990);
			G.AddPlayerCurrentScore(20);
			Assert.Equal(9999999, G.PlayerCurrentScore);
			G.PlayerTotalScore = -5;
			Assert.Equal(0, G.PlayerTotalScore);
			G.PlayerTotalScore = G.ResultContainer.HighestScore + 1;
			Assert.Equal(G.PlayerTotalScore, G.ResultContainer.HighestScore);
		}

		[Fact]
		public void FilteringScoresOtherColoursAndPassingWantsTheAskedOne()
		{
			GameScene stage = CalmStage();
			G.AddNoizRate(10f);
			// Filtering another colour scores 5 and lowers noise by 0.05 (10 to 9.95). Filtering
			// the asked colour scores nothing, adds 1 noise and leaves one invalid packet.
			Assert.True(G.TestFilteringPacket(Packet(OtherColour)));
			Assert.Equal(5, G.PlayerCurrentScore);
			Assert.Equal(9.95f, G.NoizRate, 3);
			Assert.False(G.TestFilteringPacket(Packet(G.CurrentTargetColor)));
			Assert.Equal(5, G.PlayerCurrentScore);
			Assert.Equal(10.95f, G.NoizRate, 3);
			Assert.Equal(1, stage.GetInvalidPacketCount());

			// Passing the asked colour leaves noise alone. Passing another colour adds 1 noise and
			// a second invalid packet.
			Assert.True(G.TestPassingPacket(Packet(G.CurrentTargetColor)));
			Assert.Equal(10.95f, G.NoizRate, 3);
			Assert.False(G.TestPassingPacket(Packet(OtherColour)));
			Assert.Equal(11.95f, G.NoizRate, 3);
			Assert.Equal(2, stage.GetInvalidPacketCount());
		}

		[Fact]
		public void NoiseStaysWithinBoundsSweepsItsPacketsAndFullNoiseFinishesTheStage()
		{
			GameScene stage = CalmStage();
			// Five wrong passes leave five invalid packets at noise 5. Lowering noise to 2.5 and
			// sweeping leaves 3.
			for (int i = 0; i < 5; i++) {
				G.TestPassingPacket(Packet(OtherColour));
			}
			Assert.Equal(5, stage.GetInvalidPacketCount());
			G.AddNoizRate(-2.5f);
			G.SweepInvalidPacketsByNoizRate(false);
			Assert.Equal(3, stage.GetInvalidPacketCount());

			G.AddNoizRate(-10f);
			Assert.Equal(0f, G.NoizRate);
			// Reaching exactly 100 does not finish the stage. Only an addition made while already
			// at the cap finishes it, and later additions keep it finished.
			G.AddNoizRate(100f);
			Assert.Equal(100f, G.NoizRate);
			Assert.False(stage.Finished);
			G.AddNoizRate(0.5f);
			Assert.Equal(100f, G.NoizRate);
			Assert.True(stage.Finished);
			G.AddNoizRate(1f);
			Assert.True(stage.Finished);
		}

		[Fact]
		public void TimeGaugeStaysWithinBoundsExtendsByItsSquareAndATrayWithoutHandDrainsIt()
		{
			CalmStage();
			G.AddTimeExtendRate(-10f);
			Assert.Equal(0f, G.TimeExtendRate);
			G.AddTimeExtendRate(10f);
			Assert.Equal(1f, G.TimeExtendRate);
			G.AddTimeExtendRate(-0.5f);
			// Starting from a gauge of 0.5, GetExtendTime(90) gives 90 × 0.5² = 22.5 and empties
			// the gauge.
			Assert.Equal(22.5f, G.GetExtendTime(90f), 3);
			Assert.Equal(0f, G.TimeExtendRate);

			G.AddTimeExtendRate(0.5f);
			// The five packets use two non-asked colours and five different shapes, which makes a
			// tray with no hand. It drops the gauge from 0.5 to 0.25 and raises noise from 0 to 5.
			G.TestBuffetSet(new List<StagePacket> { Packet(Others[0], 0), Packet(Others[0], 1), Packet(Others[1], 2), Packet(Others[1], 3), Packet(Others[1], 4) });
			Assert.Equal(0.25f, G.TimeExtendRate, 3);
			Assert.Equal(5f, G.NoizRate, 3);
		}

		[Fact]
		public void RepeatingAHandRaisesOverdriveToTenAndAnotherHandScoresAtItThenEndsIt()
		{
			CalmStage();
			// OneSame scores 200 per level: 200, 400, 600 as the level climbs 1, 2, 3. A Triple
			// then scores 800 × 3 = 2400 and drops the level to 1. The next Triple scores 1600 at
			// level 2.
			Assert.Equal(200, Hand(Hands.OneSame));
			Assert.Equal(400, Hand(Hands.OneSame));
			Assert.Equal(600, Hand(Hands.OneSame));
			Assert.Equal(3, G.OverdriveLevel);
			Assert.Equal(2400, Hand(Hands.Triple));
			Assert.Equal(1, G.OverdriveLevel);
			Assert.Equal(1600, Hand(Hands.Triple));
			// Twelve more repeats would take the level past 10, but it stops at 10, where a Triple
			// scores 800 × 10 = 8000.
			for (int i = 0; i < 12; i++) {
				Hand(Hands.Triple);
			}
			Assert.Equal(10, G.OverdriveLevel);
			Assert.Equal(8000, Hand(Hands.Triple));
		}

		[Fact]
		public void AHandScoresClearsNoiseAndFillsTheGaugeByItsLevel()
		{
			CalmStage();
			G.AddNoizRate(50f);
			G.AddTimeExtendRate(-10f);
			Hand(Hands.Triple);
			// At level 1 a Triple takes 8 noise off (50 to 42) and fills the gauge by 0.12. At
			// level 2 it takes 16 off (42 to 26) and adds 0.24 (to 0.36), so both scale with the
			// level.
			Assert.Equal(800, G.PlayerCurrentScore);
			Assert.Equal(42f, G.NoizRate, 3);
			Assert.Equal(0.12f, G.TimeExtendRate, 3);
			Hand(Hands.Triple);
			Assert.Equal(800 + 1600, G.PlayerCurrentScore);
			Assert.Equal(26f, G.NoizRate, 3);
			Assert.Equal(0.36f, G.TimeExtendRate, 3);
		}

		[Fact]
		public void RetryHalvesTheTotalCountsAContinueAndRestoresTheGaugeOfTheStageStart()
		{
			Fixture.Result();
			// The gauge is emptied and set to 0.4 before the stage starts. That value is what the
			// retry must restore, not the 0.7 reached later.
			G.AddTimeExtendRate(-10f);
			G.AddTimeExtendRate(0.4f);
			G.StartGameScene();
			Fixture.Frames(130);
			G.AddTimeExtendRate(0.3f);
			Fixture.Result();
			G.PlayerTotalScore = 1001;
			int continues = G.ContinueCount;
			G.StartGameSceneAsRetry();
			// Halving uses integer division, so 1001 becomes 500.
			Assert.Equal(500, G.PlayerTotalScore);
			Assert.Equal(continues + 1, G.ContinueCount);
			Assert.Equal(0.4f, G.TimeExtendRate, 3);
		}
	}
}
