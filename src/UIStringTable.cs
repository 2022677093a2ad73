/*
 * Serves localized UI strings from an array indexed first by UILanguage and then by UIStringID,
 * both cast to int. The static constructor fills the table and selects English. Setting UILanguage
 * to a different value switches the row that Get reads.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.UI;

namespace net.calverex.packetqueen
{
    public static class UIStringTable
    {
        private static string[] currentTable;
        private static net.calverex.packetqueen.UILanguage currentLanguageId;
        private static net.calverex.packetqueen.UILanguage defaultLanguageId;
        private static string[][] textTable;

        public static string Get(net.calverex.packetqueen.UIStringID id)
        {
            // An id past the end of the current row throws IndexOutOfRangeException.
            return UIStringTable.currentTable[(int)id];
        }

        public static net.calverex.packetqueen.UILanguage UILanguage{
            get {
                return UIStringTable.currentLanguageId;
            }
	        set {
                if (UIStringTable.currentLanguageId != value) {
                    UIStringTable.currentLanguageId = value;
					UIStringTable.currentTable = UIStringTable.textTable[(int)UIStringTable.currentLanguageId];
				}
            }
        }

		/// <summary>
		/// Each row's position must match its UILanguage's int value, and each row lists its
		/// strings in UIStringID order, so a new string goes at the same index in every row.
		/// </summary>
		static UIStringTable ()
		{
			// テーブルを言語別に並べる
			textTable = new string[][]{
				// English
				new string[] {
					"Retry?", // CONFIRM
					"Yes", // YES
					"No", // NO
					"(Your total score is reduced to half.)" // NOTICE
				},
				// Japanese
				new string[] {
					"もう一回がんばる？", // CONFIRM
					"がんばる", // YES
					"やめとく", // NO
					"（トータルスコアが半分になります）" // NOTICE
				},
			};
			
			// 言語IDをUILanguageから取る
			defaultLanguageId = net.calverex.packetqueen.UILanguage.English;
			currentLanguageId = UIStringTable.defaultLanguageId;
			currentTable = UIStringTable.textTable[(int)UIStringTable.currentLanguageId];

		}
	}
}
