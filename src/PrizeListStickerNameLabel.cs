/*
 * Shows the caption for one trophy slot in the prize list. It sits in a 164x60 design-space cell
 * inset by side and top margins, and everything is scaled to the current screen. The constructor
 * sets only geometry, font and colour. SetLabelText later picks the text from one of two parallel
 * 37-entry tables according to the system locale. A table's index is the trophy id, so the entries
 * must stay in trophy-id order.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core.Imaging;

namespace net.calverex.packetqueen
{
	public class PrizeListStickerNameLabel : Label
	{
		
		public 	int 		FontSize 			= 16;
		public 	UIColor 	FontColor 			= new UIColor(0.674f, 0.956f, 1.000f, 1f);
		public 	FontStyle 	TextStyle;
		public 	string 		FontPath			= AssetCatalog.DefaultFontPath;
		
		/// <summary>
		/// These sizes are unscaled design units. The constructor converts them to screen units.
		/// </summary>
		public 	Vector2 	Size				= new Vector2 (164f, 60f);
		public 	float 		MarginLeft			= 7f;
		public 	float 		MarginTop			= 5f;
		
		private List<string> StickerName = new List<string>()
		{
			"Assembler Lv.1",
			"Assembler Lv.2",
			"Assembler Lv.3",
			"Shape Collector",
			"Color Collector",
			"Pentacle Designer",
			"The Angel of Happiness",
			"The Mistress of Color",
			"The Princess of Photon",
			"The Dominator",
			"The Queen of Photon",
			"The Empress of Photon",
			"Rookie Girl",
			"Hacker Lv.1",
			"Hacker Lv.2",
			"Hacker Lv.3",
			"Hacker Lv.4",
			"Magic Wand",
			"Almighty Interface",
			"Justice",
			"Wizard Candidate",
			"The Wizard",
			"Million Score",
			"Double Million Score",
			"Triple Million Score",
			"Quadruple Million Score",
			"Quintuple Million Score",
			"Country Record",
			"World Record",
			"Solar System Record",
			"Universe Record",
			"Counter Stop",
			"Point Getter",
			"Super Point Getter",
			"Striker",
			"Ace Striker",
			"Walking Legend"
		};
		
		private List<string> StickerDescriptionJa = new List<string>()
		{
			"One Sameを揃えた",
			"Two Sameを揃えた",
			"Tripleを揃えた",
			"Shape Collectionを揃えた",
			"Color Collectionを揃えた",
			"Pentacleを揃えた",
			"Happy Symbolを揃えた",
			"True Colorを揃えた",
			"Packet Queenを揃えた",
			"Omega Dominatorを揃えた",
			"すべての役を揃えた",
			"1ステージ中にすべての役を揃えた",
			"ステージ1をクリア",
			"ステージ2をクリア",
			"ステージ3をクリア",
			"ステージ4をクリア",
			"ステージ5をクリア",
			"ステージ6をクリア",
			"ステージ7をクリア",
			"ステージ8をクリア",
			"ステージ9をクリア",
			"コンティニューせずに全ステージクリア",
			"トータルスコア100万点達成",
			"トータルスコア200万点達成",
			"トータルスコア300万点達成",
			"トータルスコア400万点達成",
			"トータルスコア500万点達成",
			"トータルスコア600万点達成",
			"トータルスコア700万点達成",
			"トータルスコア800万点達成",
			"トータルスコア900万点達成",
			"トータルスコア1000万点達成",
			"ステージスコア1万点獲得",
			"ステージスコア5万点獲得",
			"ステージスコア10万点獲得",
			"ステージスコア15万点獲得",
			"ステージスコア20万点獲得"
		};
				
		private List<string> StickerDescriptionEn = new List<string> () {
			"Collected\n\"One Same\"",
			"Collected\n\"Two Same\"",
			"Collected\n\"Triple\"",
			"Collected\n\"Shape Collection\"",
			"Collected\n\"Color Collection\"",
			"Collected\n\"Pentacle\"",
			"Collected\n\"Happy Symbol\"",
			"Collected\n\"True Color\"",
			"Collected\n\"Packet Queen\"",
			"Collected\n\"Omega Dominator\"",
			"Collected all hands",
			"Collected all hands\nin a stage",
			"Passed\nthe 1st stage",
			"Passed\nthe 2nd stage",
			"Passed\nthe 3rd stage",
			"Passed\nthe 4th stage",
			"Passed\nthe 5th stage",
			"Passed\nthe 6th stage",
			"Passed\nthe 7th stage",
			"Passed\nthe 8th stage",
			"Passed\nthe 9th stage",
			"Passed all stages without retrying",
			"Got 1 million pts as a Total Score",
			"Got 2 million pts as a Total Score",
			"Got 3 million pts as a Total Score",
			"Got 4 million pts as a Total Score",
			"Got 5 million pts as a Total Score",
			"Got 6 million pts as a Total Score",
			"Got 7 million pts as a Total Score",
			"Got 8 million pts as a Total Score",
			"Got 9 million pts as a Total Score",
			"Got 10million pts as a Total Score",
			"Earned 10000 pts in a stage",
			"Earned 50000 pts in a stage",
			"Earned 100000 pts in a stage",
			"Earned 150000 pts in a stage",
			"Earned 200000 pts in a stage"
		};
		
		public PrizeListStickerNameLabel(Vector2 pos)
		{
			// The width loses the margin on both sides, so 164 - 7*2 = 150 by 60 before scaling.
			// The position adds the scaled margins to pos, which must already be in screen units.
			// So at scale 1 the text starts 7 right of and 5 below pos.
			Vector2 size 			= Utility.GetScaledSize(new Vector2(Size.X - MarginLeft * 2f, Size.Y));
			Vector2 position		= new Vector2(pos.X + Utility.GetScaledLength(MarginLeft), pos.Y + Utility.GetScaledLength(MarginTop));
			// The font size is scaled and rounded. For example, 16 at a ScreenScale of 1.5 gives
			// 24.
			int FontSizeLocal 		= (int)FMath.Round(FontSize * Game.Instance.ScreenScale);
			this.SetSize(size.X, size.Y);
			this.SetPosition(position.X, position.Y);
			
			this.Font 				= new UIFont(FontPath, FontSizeLocal, TextStyle);
			this.TextColor 			= FontColor;
			// The line gap is 30% of the scaled font size, so 24 gives 7.2.
			this.LineGap 			= FontSizeLocal * 0.3f;
			this.VerticalAlignment 	= VerticalAlignment.Top;
		}
		
		/// <summary>
		/// id indexes the table directly. Values outside 0..36 make the List indexer throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void SetLabelText(int id)
		{
			// Japanese text keeps the label's existing line breaking. The English texts switch to
			// word wrapping on top of their embedded \n breaks.
			if(Game.Instance.Lang == Game.SystemLocale.Japanese)
				this.Text = this.StickerDescriptionJa[id];
			else{
				this.Text = this.StickerDescriptionEn[id];
				this.LineBreak = LineBreak.Word;
			}
		}
		
	}
}
