/*
 * Holds the player's saved record, the trophies earned with their UTC acquisition times and the
 * best score, as a DataContract whose two DataMember fields are the only serialized state. Static
 * lists group trophies by kind for lookups. The instance methods grant trophies, raise the high
 * score and answer stage-clear queries from the trophy dictionary.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace net.calverex.packetqueen {
	// プレイヤーの記録
    [DataContract]
	public class GameResultContainer
    {
        // トロフィーの種類
        public enum Trophy
        {
			HandOneSame, HandTwoSame, HandTriple, HandShapeCollection, HandColorCollection, HandPentacle,
			HandHappySymbol, HandTrueColor, HandPacketQueen, HandDominator, HandComplete, HandStageComplete,
			ClearStage1, ClearStage2, ClearStage3, ClearStage4, ClearStage5, 
			ClearStage6, ClearStage7, ClearStage8, ClearStage9, ClearWithoutContinue, 

			TotalPoint100, TotalPoint200, TotalPoint300, TotalPoint400,
			TotalPoint500, TotalPoint600, TotalPoint700, TotalPoint800,
			TotalPoint900, TotalPointCounterStop,
			StagePoint1, StagePoint5, StagePoint10, StagePoint15, StagePoint20,
			NoTrophy
        }

        // トロフィーとステージと累計スコアの関連づけ。持ってるかどうかだけチェック
        public static List<Trophy> StageTrophy = new List<Trophy>() {
			Trophy.ClearStage1, Trophy.ClearStage2, Trophy.ClearStage3, Trophy.ClearStage4, Trophy.ClearStage5,
			Trophy.ClearStage6, Trophy.ClearStage7, Trophy.ClearStage8, Trophy.ClearStage9
	    };
        public static List<Trophy> TotalScoreTrophy = new List<Trophy>() {
			Trophy.TotalPoint100, Trophy.TotalPoint200, Trophy.TotalPoint300, Trophy.TotalPoint400,
			Trophy.TotalPoint500, Trophy.TotalPoint600, Trophy.TotalPoint700, Trophy.TotalPoint800,
			Trophy.TotalPoint900, Trophy.TotalPointCounterStop
        };
        public static int TotalScoreTrophyOrder = 1000000;

		public static List<Trophy> StageScoreTrophy = new List<Trophy>() {
			Trophy.StagePoint1, Trophy.StagePoint5, Trophy.StagePoint10, Trophy.StagePoint15, Trophy.StagePoint20
		};
		/// <summary>
		/// Parallel to StageScoreTrophy by index: StagePoint1 pairs with 10000, StagePoint5 with
		/// 50000, and so on up to StagePoint20 with 200000.
		/// </summary>
		public static List<int> StageScoreTrophyThreshold = new List<int>(){
			1*10000, 5*10000, 10*10000, 15*10000, 20*10000
		};

		// それぞれのトロフィーに、獲得日時をひもづける
		[DataMember]
		public Dictionary<Trophy, DateTime> PlayerTrophies = new Dictionary<Trophy, DateTime>();

		[DataMember]
		public int HighestScore;

		public GameResultContainer() 
		{
		}

		// トロフィーを追加（すでに持っているなら獲得しない）
		public bool AddTrophy(Trophy item) 
		{
			// NoTrophy is never stored, and a trophy already owned keeps its first acquisition
			// time; the return value is true only for a new grant.
			if(item == Trophy.NoTrophy) {
				return false;
			}
			if(PlayerTrophies.ContainsKey(item) == false) {
				PlayerTrophies.Add(item, DateTime.UtcNow);
				return true;
			}
			return false;
		}

		public bool SetHighestScore(int score)
		{
			// Strictly greater: a score equal to the current best returns false, and since
			// HighestScore starts at 0, zero or negative scores are never recorded.
			if(score > HighestScore) {
				HighestScore = score;
				return true;
			}
			return false;
		}

		// ステージをクリアしてるかどうかのチェック
		public bool IsStageCaptured(int stage) 
		{
			// The stage index is zero-based: 0 checks ClearStage1 and 8 checks ClearStage9;
			// anything outside 0 to 8 throws ArgumentOutOfRangeException.
			return PlayerTrophies.ContainsKey(GameResultContainer.StageTrophy[stage]);
		}

		// 全ステージクリアチェック
		public bool HasClearedAllStage() 
		{
			// Only the last stage's trophy is checked, not the other eight.
			return IsStageCaptured(8);
		}

		public void ResetResults() 
		{
			HighestScore = 0;
			PlayerTrophies.Clear();
		}
	}

}
