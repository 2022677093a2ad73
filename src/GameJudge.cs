/*
 * Scores a set of packets as a poker-like hand. It also holds the tables that map each hand to a
 * display name, points, a noise clear rate, a time extension rate and a trophy. JudgeBufferSet
 * first groups the buffer three ways: by identical color and shape, by color alone and by shape
 * alone, each as lists of index runs. It then tests hands from strongest to weakest and returns
 * the first that matches. The group lists are instance state rebuilt on every judge, so the check
 * methods are only valid right after the three grouping calls. ShuffleCorrectPackets separately
 * picks a new target color in the shared Game instance, which IsCorrectPacket compares against.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using System.Collections.Generic;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using net.calverex.packetqueen;

namespace net.calverex.packetqueen
{
	public class GameJudge
	{
		public enum Hands
		{
			TrueColor,
			OneSame,
			TwoSame,
			Triple,
			ColorCollection,
			ShapeCollection,
			HappySymbol,
			Pentacle,
			PacketQueen,
			OmegaDominator,
			NoHands
		}
		
		public List<string> CorrectPackets;

        public Dictionary<Hands, float> NoizClearRate = new Dictionary<Hands, float>()
        {
            { Hands.OmegaDominator, 100f },
            { Hands.PacketQueen, 50f },
            { Hands.TrueColor, 32f },
            { Hands.HappySymbol, 24f },
            { Hands.Pentacle, 16 },
            { Hands.ShapeCollection, 12f },
            { Hands.ColorCollection, 12f },
            { Hands.Triple, 8f },
            { Hands.TwoSame, 4f },
            { Hands.OneSame, 2f },
            { Hands.NoHands, 0f },
        };
        /// <summary>
        /// Has no NoHands entry, so indexing it with NoHands throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<Hands, string> NameOfHand = new Dictionary<Hands, string>()
		{
			{ Hands.OmegaDominator, "Omega Dominator" },
			{ Hands.PacketQueen, "Packet Queen" },
			{ Hands.TrueColor, "True Color" },
			{ Hands.HappySymbol, "Happy Symbol" },
			{ Hands.Pentacle, "Pentacle" },
			{ Hands.ShapeCollection, "Shape Collection" },
			{ Hands.ColorCollection, "Color Collection" },
			{ Hands.Triple, "Triple" },
			{ Hands.TwoSame, "Two Same" },
			{ Hands.OneSame, "One Same" },
		};
		
		public static Dictionary<Hands, int> PointOfHand = new Dictionary<Hands, int>()
		{
			{ Hands.OmegaDominator, 10000 },
			{ Hands.PacketQueen, 7777 },
			{ Hands.TrueColor, 3200 },
            { Hands.HappySymbol, 2400 },
			{ Hands.Pentacle, 1600 },
			{ Hands.ShapeCollection, 1200 },
			{ Hands.ColorCollection, 1200 },
			{ Hands.Triple, 800 },
			{ Hands.TwoSame, 400 },
			{ Hands.OneSame, 200 },
			{ Hands.NoHands, 0 },
		};

        /// <summary>
        /// The NoHands rate is negative, the only negative value in the table.
        /// </summary>
        public Dictionary<Hands, float> TimeExtAddRate = new Dictionary<Hands, float>()
        {
            { Hands.OmegaDominator, 0.8f },
            { Hands.PacketQueen, 0.5f },
            { Hands.TrueColor, 0.32f },
            { Hands.HappySymbol, 0.32f },
            { Hands.Pentacle, 0.24f },
            { Hands.ShapeCollection, 0.16f },
            { Hands.ColorCollection, 0.16f },
            { Hands.Triple, 0.12f },
            { Hands.TwoSame, 0.1f },
            { Hands.OneSame, 0.05f },
            { Hands.NoHands, -0.25f },
        };

        /// <summary>
        /// Also lacks NoHands; indexing with it throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<Hands, GameResultContainer.Trophy> HandTrophy = new Dictionary<Hands, GameResultContainer.Trophy>()
        {
            { GameJudge.Hands.OneSame, GameResultContainer.Trophy.HandOneSame },
            { GameJudge.Hands.TwoSame, GameResultContainer.Trophy.HandTwoSame },
            { GameJudge.Hands.Triple, GameResultContainer.Trophy.HandTriple },
            { GameJudge.Hands.PacketQueen, GameResultContainer.Trophy.HandPacketQueen },
            { GameJudge.Hands.OmegaDominator, GameResultContainer.Trophy.HandDominator },
            { GameJudge.Hands.Pentacle, GameResultContainer.Trophy.HandPentacle },
            { GameJudge.Hands.TrueColor, GameResultContainer.Trophy.HandTrueColor },
            { GameJudge.Hands.HappySymbol, GameResultContainer.Trophy.HandHappySymbol },
            { GameJudge.Hands.ColorCollection, GameResultContainer.Trophy.HandColorCollection },
            { GameJudge.Hands.ShapeCollection, GameResultContainer.Trophy.HandShapeCollection },
        };

        // Buffer container for judging
        List<StagePacket> PacketBuffer = new List<StagePacket>();
        /// <summary>
        /// Each inner list is the run of buffer indices forming one group of two or more packets
        /// with equal color and shape. ColorPairCounts and ShapePairCounts do the same for color
        /// alone and shape alone.
        /// </summary>
        List<List<int>> SameCounts = new List<List<int>>();
        List<List<int>> ColorPairCounts = new List<List<int>>();
        List<List<int>> ShapePairCounts = new List<List<int>>();

        public GameJudge()
        {
            CorrectPackets = new List<string>();
        }

        public void ShuffleCorrectPackets()
        {
            int color = 0;
            // With 4 variations, range is 39 and NextFloat gives a value below 39. The int cast
            // yields 0 to 38, and % 4 folds that to 0 to 3.
            int range = Game.Instance.PacketColorVariations * 10 - 1;
            // Draws until the color differs from the current target, so at least two variations
            // are needed or the loop never ends.
            do
            {
                color = (int)Game.Instance.Dice.NextFloat(0, range) % Game.Instance.PacketColorVariations;
            } while (color == Game.Instance.CurrentTargetColor);
            Game.Instance.CurrentTargetColor = color;
        }

        public bool IsCorrectPacket(StagePacket packet)
        {
            return packet.ColorType == Game.Instance.CurrentTargetColor;
        }

        // Seek every hands from packet buffer
        public Hands JudgeBufferSet(List<StagePacket> buf)
        {
            // Keeps the caller's list reference rather than a copy; the grouping reads it
            // immediately.
            PacketBuffer = buf;
            Hands re = Hands.NoHands;

            CheckSamePairs();
            CheckColorPairs();
            CheckShapePairs();

            // The order is the ranking. Pentacle must come before Triple and TwoSame, since a
            // three-plus-two set also satisfies both of those. TrueColor and HappySymbol come
            // before Pentacle because they extend it.
            if (CheckOmegaDominator())
            {
                re = Hands.OmegaDominator;
            }
            else if (CheckPacketQueen())
            {
                re = Hands.PacketQueen;
            }
            else if (CheckTrueColor())
            {
                re = Hands.TrueColor;
            }
            else if (CheckHappySymbol())
            {
                re = Hands.HappySymbol;
            }
            else if (CheckPentacle())
            {
                re = Hands.Pentacle;
            }
            else if (CheckShapeCollection())
            {
                re = Hands.ShapeCollection;
            }
            else if (CheckColorCollection())
            {
                re = Hands.ColorCollection;
            }
            else if (CheckTriple())
            {
                re = Hands.Triple;
            }
            else if (CheckTwoSame())
            {
                re = Hands.TwoSame;
            }
            else if (CheckOneSame())
            {
                re = Hands.OneSame;
            }
            return re;
        }

        private bool CheckOmegaDominator()
        {
            // Only the first identical group is checked, and it must hold five packets equal in
            // both color and shape.
            return (SameCounts.Count > 0 && SameCounts[0].Count == 5)
            ? true : false;
        }

        private bool CheckPacketQueen()
        {
            return (SameCounts.Count > 0 && SameCounts[0].Count == 4)
            ? true : false;
        }

        private bool CheckPentacle()
        {
            if (SameCounts.Count < 2)
            {
                return false;
            }

            // Needs at least two identical groups, with one of the first two holding three
            // packets, as in a pair plus a triple.
            return (SameCounts[0].Count == 3 || SameCounts[1].Count == 3)
            ? true : false;
        }
        private bool CheckHappySymbol()
        {

            // CheckPentacle guarantees identical groups exist, and any such group is also a shape
            // group, so ShapePairCounts[0] is present here. The first shape group must hold five
            // packets.
            return (CheckPentacle() && ShapePairCounts[0].Count == 5)
            ? true : false;
        }

        private bool CheckTrueColor()
        {

            // The same guarantee holds for ColorPairCounts[0]: this is a pentacle whose first
            // color group holds five packets.
            return (CheckPentacle() && ColorPairCounts[0].Count == 5)
            ? true : false;
        }

        private bool CheckShapeCollection()
        {
            if (ColorPairCounts.Count < 1)
            {
                return false;
            }

            // Five packets of one color, with no two sharing a shape.
            return (ColorPairCounts[0].Count == 5 && ShapePairCounts.Count < 1)
            ? true : false;
        }

        private bool CheckColorCollection()
        {
            if (ShapePairCounts.Count < 1)
            {
                return false;
            }

            // Five packets of one shape, with no two sharing a color.
            return (ShapePairCounts[0].Count == 5 && ColorPairCounts.Count < 1)
            ? true : false;
        }

        private bool CheckTriple()
        {
            // Reached only when Pentacle failed, so this is a lone triple with no other identical
            // group.
            return (SameCounts.Count > 0 && SameCounts[0].Count == 3)
            ? true : false;
        }

        private bool CheckTwoSame()
        {
            // Two or more identical groups of any size.
            return (SameCounts.Count > 1)
            ? true : false;
        }

        private bool CheckOneSame()
        {
            return (SameCounts.Count > 0)
            ? true : false;
        }

        private void CheckSamePairs()
        {
            int index = 0;
            int count = 0;
            StagePacket target = null;
            SameCounts.Clear();

            // Count includes the target itself, so it is at least 1 and index always advances. The
            // recorded set is the run from index to index+count-1, which is the group only if
            // equal packets sit next to each other. For example, red-circle, red-circle,
            // red-square, blue-square, blue-square gives runs {0,1} and {3,4}, and the single
            // red-square at 2 is skipped by advancing one.
            while (index < PacketBuffer.Count)
            {
                target = PacketBuffer[index];
                count = GetSameCountFor(target);
                if (count > 1)
                {
                    List<int> set = new List<int>();
                    for (int i = index; i < (index + count); i++)
                    {
                        set.Add(i);
                    }
                    SameCounts.Add(set);
                }

                index += count;
            }
        }

        /// <summary>
        /// Counts every packet in the buffer with the same color and shape, including the target.
        /// </summary>
        private int GetSameCountFor(StagePacket target)
        {
            int re = 0;
            foreach (StagePacket sp in PacketBuffer)
            {
                if (sp.ColorType == target.ColorType && sp.ShapeType == target.ShapeType)
                {
                    re++;
                }
            }
            return re;
        }

        /// <summary>
        /// Same walk as CheckSamePairs but grouping by color only; the example buffer yields
        /// {0,1,2} and {3,4}.
        /// </summary>
        private void CheckColorPairs()
        {
            int index = 0;
            int count = 0;
            StagePacket target = null;
            ColorPairCounts.Clear();

            while (index < PacketBuffer.Count)
            {
                target = PacketBuffer[index];
                count = GetColorPairCountFor(target);
                if (count > 1)
                {
                    List<int> set = new List<int>();
                    for (int i = index; i < (index + count); i++)
                    {
                        set.Add(i);
                    }
                    ColorPairCounts.Add(set);
                }

                index += count;
            }
        }

        private int GetColorPairCountFor(StagePacket target)
        {
            int re = 0;
            foreach (StagePacket sp in PacketBuffer)
            {
                if (sp.ColorType == target.ColorType)
                {
                    re++;
                }
            }
            return re;
        }

        /// <summary>
        /// Groups by shape only; the example buffer yields {0,1} for the circles and {2,3,4} for
        /// the squares.
        /// </summary>
        private void CheckShapePairs()
        {
            int index = 0;
            int count = 0;
            StagePacket target = null;
            ShapePairCounts.Clear();

            while (index < PacketBuffer.Count)
            {
                target = PacketBuffer[index];
                count = GetShapePairCountFor(target);
                if (count > 1)
                {
                    List<int> set = new List<int>();
                    for (int i = index; i < (index + count); i++)
                    {
                        set.Add(i);
                    }
                    ShapePairCounts.Add(set);
                }

                index += count;
            }
        }

        private int GetShapePairCountFor(StagePacket target)
        {
            int re = 0;
            foreach (StagePacket sp in PacketBuffer)
            {
                if (sp.ShapeType == target.ShapeType)
                {
                    re++;
                }
            }
            return re;
        }

    }

}
