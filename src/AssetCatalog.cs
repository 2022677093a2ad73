/*
 * Holds the fixed asset paths and the per-sticker lookup tables that other code reads by sticker
 * key. The four sticker dictionaries use the same four keys, and StickerTypes lists those keys in
 * one fixed order so callers can walk them.
 */
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace net.calverex.packetqueen
{
    // シーンごとにList化したり、文字列直入するのが面倒だったので
    public static class AssetCatalog
    {
        public static string TapToGoOnButtonImagePath = "/Application/assets/bt_talknext.png";
        
        public static string BackButtonImagePath = "/Application/assets/bt_back.png";
        
        /// <summary>
        /// Sticker image files keyed by sticker name. A key added here also needs an entry in
        /// StickerIndex, StickerSize, StickerThreshold and StickerTypes, or an indexer lookup with
        /// that key on the other tables throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<string, string> StickerImagePath = new Dictionary<string, string>()
        {
            {"hands", "/Application/assets/pr_hands.png"},
            {"stage", "/Application/assets/pr_stage.png"},
            {"totalscore", "/Application/assets/pr_totalscore.png"},
            {"stagescore", "/Application/assets/pr_stagescore.png"},
        };

        public static Dictionary<string, Vector2i> StickerIndex = new Dictionary<string, Vector2i>()
        {
            {"hands", new Vector2i(1,12)},
            {"stage", new Vector2i(1,10)},
            {"totalscore", new Vector2i(1,10)},
            {"stagescore", new Vector2i(1,5)},
        };
        
        public static Dictionary<string, Vector2> StickerSize = new Dictionary<string, Vector2>()
        {
            {"hands", new Vector2(134,95)},
            {"stage", new Vector2(104,104)},
            {"totalscore", new Vector2(104,104)},
            {"stagescore", new Vector2(104,104)},
        };
        
        /// <summary>
        /// Values rise in StickerTypes order (12, 22, 32, 37), so walking StickerTypes visits the
        /// thresholds from smallest to largest.
        /// </summary>
        public static Dictionary<string, int> StickerThreshold = new Dictionary<string, int>()
        {
            {"hands", 12},
            {"stage", 22},
            {"totalscore", 32},
            {"stagescore", 37},
        };
        
        /// <summary>
        /// Gives an explicit key order, because enumerating a Dictionary does not promise insertion
        /// order.
        /// </summary>
        public static List<string> StickerTypes = new List<string>()
        {
            "hands" , 
            "stage" ,
            "totalscore" ,
            "stagescore" ,
        };

        public static string DefaultFontPath = "/Application/assets/yasashisa_gothic.ttf";
        
        public static string BasicOperationSePath = "/Application/assets/pickup.wav";
        
        public static string CommandButtonSePath = "/Application/assets/hand.wav";
    }
}
