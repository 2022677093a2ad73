/*
 * Supplies every piece of in-game manual text, each as a static property that picks the Japanese
 * or English version from Game.Instance.Lang each time it is read, plus fixed layout positions for
 * the operation pages. Several tables are parallel lists read by index: positions with operation
 * descriptions, how-to-play subtitles with their texts, hand keys with hand descriptions, and
 * character names with profiles. List properties hand back the shared static list itself, so a
 * caller that edits the returned list changes the text for every later reader.
 */
using Sce.PlayStation.Core;
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core.Graphics;

namespace net.calverex.packetqueen
{
    public static class ManualItems
    {
        /// <summary>
        /// Each string property follows this pattern. The switch runs on every get, so changing
        /// Game.Instance.Lang takes effect on the next read without any reset.
        /// </summary>
        public static string IndexTitle{
            get{ 
                switch(Game.Instance.Lang)
                {
                    case Game.SystemLocale.Japanese:
                        return "目次";
                    case Game.SystemLocale.English:
                    // English is stacked with default, so any locale value other than Japanese,
                    // including ones added to SystemLocale later, falls back to the English text.
                    default:
                        return "Contents";
                }
            }   
        }
        
        public static string IntroductionTitle{
            get{ 
                switch(Game.Instance.Lang)
                {
                    case Game.SystemLocale.Japanese:
                        return "ストーリー";
                    case Game.SystemLocale.English:
                    default:
                        return "STORY";
                }
            }   
        }
        
        public static string IntroductionText{
            get{ 
                switch(Game.Instance.Lang)
                {
                    case Game.SystemLocale.Japanese:
                        return "";
                    case Game.SystemLocale.English:
                    default:
                        return "";
                }
            }   
        }
        
        public static string OperationCaption{
            get{ 
                switch(Game.Instance.Lang)
                {
                    case Game.SystemLocale.Japanese:
                        return "操作方法";
                    case Game.SystemLocale.English:
                    default:
                        return "Operating Method";
                }
            }   
        }
        
        /// <summary>
        /// Ten positions, one per entry of _padopJa and _padopEn. Index i places description i, so
        /// reordering one list without the other mislabels the pad page. The first four entries
        /// form a column at x 50 stepping down by 95 (285, 190, 95, 0). The last six sit at x 480
        /// with y values out of order (115, -15, 50, 180, 245, 295), so their placement follows the
        /// description order rather than the vertical layout.
        /// </summary>
        public static List<Vector2> PadOperationImagePosition = new List<Vector2>()
        {
            new Vector2(50,285),
            new Vector2(50,190),
            new Vector2(50,95),
            new Vector2(50,0),
            new Vector2(480,115),
            new Vector2(480,-15),
            new Vector2(480,50),
            new Vector2(480,180),
            new Vector2(480,245),
            new Vector2(480,295),
        };

        public static string PadOperationTitle{
            get{ 
                switch(Game.Instance.Lang)
                {
                    case Game.SystemLocale.Japanese:
                        return "操作方法（コントローラー）";
                    case Game.SystemLocale.English:
                    default:
                        return "Operating Method (Game Pad)";
                }
            }   
        }
        
        /// <summary>
        /// Japanese pad labels, index-matched to PadOperationImagePosition. They must keep exactly
        /// ten entries, and the English list must keep the same order. The （※） marker refers to
        /// TimeExtendNotice.
        /// </summary>
        private static List<string> _padopJa = new List<string>(){
            "（使用しません）",
            "パケットを下に流す",
            "レーンを早送り",
            "パケットを上に流す",
            "制限時間を延長（※）/ 会話をスキップ",
            "パケットを上に流す / 会話を進める",
            "パケットを下に流す",
            "（使用しません）",
            "一時停止",
            "（使用しません）",
        };

        /// <summary>
        /// English counterpart of _padopJa. It has ten entries in the same index order, and the (*)
        /// marker points at TimeExtendNotice.
        /// </summary>
        private static List<string> _padopEn = new List<string>(){
            "(Not used)",
            "Send a Packet to the bottom.",
            "Fast-forward the lane.",
            "Send a Packet to the top.",
            "Extend the time limit. (*)",
            "Send a Packet to the top.",
            "Send a Packet to the bottom.",
            "(Not used)",
            "Pause the game.",
            "(Not used)",
        };
        
        /// <summary>
        /// Returns the shared list instance, not a copy, so callers should read it and not modify
        /// it.
        /// </summary>
        public static List<string> PadOperationDescription{
            get{ 
                switch(Game.Instance.Lang)
                {
                    case Game.SystemLocale.Japanese:
                        return _padopJa;
                    case Game.SystemLocale.English:
                    default:
                        return _padopEn;
                }
            }   
        }

        /// <summary>
        /// The \n breaks are part of the text, giving two lines in Japanese and three in English.
        /// Whoever draws this string needs room for the longer English version.
        /// </summary>
        public static string PadOperationNotice{
            get{ 
                switch(Game.Instance.Lang)
                {
                    case Game.SystemLocale.Japanese:
                        return "Lボタン、Rボタン、\nアナログスティックは使用しません。";
                    case Game.SystemLocale.English:
                    default:
                        return "L and R buttons,\nanalog sticks are\nnot used.";
                }
            }   
        }
        
        /// <summary>
        /// Five positions for the touch page, matched by index to _touchopJa and _touchopEn. Four
        /// share x 50 at y 258, 86, 172 and 0, which are steps of 86 given out of vertical order.
        /// The fifth sits alone at x 480, y 0.
        /// </summary>
        public static List<Vector2> TouchOperationImagePosition = new List<Vector2>()
        {
            new Vector2(50,258),
            new Vector2(50,86),
            new Vector2(50,172),
            new Vector2(50,0),
            new Vector2(480,0),
        };
        
        public static string TouchOperationTitle{
            get{ 
                switch(Game.Instance.Lang)
                {
                    case Game.SystemLocale.Japanese:
                        return "操作方法（タッチスクリーン）";
                    case Game.SystemLocale.English:
                    default:
                        return "Operating Method (Touch Screen)";
                }
            }   
        }
        
        /// <summary>
        /// Japanese touch labels, five entries in the same index order as
        /// TouchOperationImagePosition. The （※） on the last entry ties it to TimeExtendNotice.
        /// </summary>
        private static List<string> _touchopJa = new List<string>(){
            "一時停止",
            "レーンを早送り",
            "パケットを下に流す",
            "パケットを上に流す",
            "会話を進める / 制限時間延長などのボタンを押す（※）",
        };

        /// <summary>
        /// English touch labels, kept at five entries so index i lines up with the same position as
        /// the Japanese list.
        /// </summary>
        private static List<string> _touchopEn = new List<string>(){
            "Pause the game.",
            "Fast-forward the lane.",
            "Send a Packet to the bottom.",
            "Send a Packet to the top.",
            "Push on-screen buttons.",
        };
        
        public static List<string> TouchOperationDescription{
            get{ 
                switch(Game.Instance.Lang)
                {
                    case Game.SystemLocale.Japanese:
                        return _touchopJa;
                    case Game.SystemLocale.English:
                    default:
                        return _touchopEn;
                }
            }   
        }
        
        /// <summary>
        /// Footnote for the ※ or * markers in the pad and touch descriptions. The Japanese text
        /// ends in \n, and the English text does not.
        /// </summary>
        public static string TimeExtendNotice{
            get{ 
                switch(Game.Instance.Lang)
                {
                    case Game.SystemLocale.Japanese:
                        return "※時間延長ゲージが空のときは、制限時間を延長できません。\n";
                    case Game.SystemLocale.English:
                    default:
                        return "* You can not extend the time limit when the time extension gauge is empty.";
                }
            }   
        }
        
        public static string ScreenDescriptionTitle{
            get{ 
                switch(Game.Instance.Lang)
                {
                    case Game.SystemLocale.Japanese:
                        return "ゲーム画面の見方";
                    case Game.SystemLocale.English:
                    default:
                        return "Game Screen";
                }
            }   
        }

        public static string ScreenDescription{
            get{ 
                switch(Game.Instance.Lang)
                {
                    case Game.SystemLocale.Japanese:
                        return "①ノイズゲージ\n②レーン\n③ライバルアイコン\n④ボーダースコア\n⑤トレイ\n⑥オーバードライブレベル\n⑦指定パケット\n⑧ラケル\n⑨ステージスコア\n⑩制限時間\n⑪時間延長ゲージ＆ボタン\u3000\u3000⑫ボトルユニット";
                    case Game.SystemLocale.English:
                    default:
                        return "①Noize Rate Gauge\n②Lane\n③Rival Icon\n④Border Score\n⑤Tray for Hand\n⑥OverDrive Level\n⑦Rachel's Order\n⑧Rachel\n⑨Score of the Stage\n⑩Time Limit\n⑪Time Extension Gauge and Button    ⑫Bottle Unit";
                }
            }   
        }
        
        public static string HowToPlayTitle{
            get{ 
                switch(Game.Instance.Lang)
                {
                    case Game.SystemLocale.Japanese:
                        return "遊び方";
                    case Game.SystemLocale.English:
                    default:
                        return "How To Play";
                }
            }   
        }

        /// <summary>
        /// Seven section headings for the how-to-play pages, matched by index to _howtoJa and
        /// _howtoEn. A page's heading and body are both read at the same index, so the lists must
        /// stay the same length.
        /// </summary>
        private static List<string> _howstJa = new List<string>(){
            "基本ルール",
            "パケットの種類とボトルユニット",
            "ノイズ",
            "役",
            "役一覧",
            "オーバードライブ",
            "ステッカー",
        };

        private static List<string> _howstEn = new List<string>(){
            "Basic Rules",
            "Variousness of Packets",
            "Noize",
            "Hand",
            "List of Hand",
            "OverDrive",
            "Prizes",
        };

        public static List<string> HowToPlaySubTitle{
            get{ 
                switch(Game.Instance.Lang)
                {
                    case Game.SystemLocale.Japanese:
                        return _howstJa;
                    case Game.SystemLocale.English:
                    default:
                        return _howstEn;
                }
            }   
        }

        /// <summary>
        /// Japanese how-to-play bodies, one per heading in _howstJa. Entries can contain \n breaks.
        /// </summary>
        private static List<string> _howtoJa = new List<string>
        {
            "真ん中のレーンをいろんな色のパケットが流れてきます。\nラケルのところまで流れてきたら、指定された色以外のパケットの流れを、上か下に変えて選別してください。\n正しく選別すると得点が入ります。\n制限時間までにボーダースコア（ライバルの得点）を超えられないとゲームオーバーです。",
            
            "パケットのカラーバリエーションは7色、形は5種類です。\nこれら35種類のパケットを4個ずつ、全部で140個のパケットを1つのスタックとします。レーンには、このスタックから、パケットがシャッフルされて流れていきます。\n1スタックが流れきると、新しいスタックがシャッフルされて、レーンにセットされます。また、このとき、ラケルからの色の指定も変わります。\n現在のスタックがどれくらい減っているかは、右下の「ボトルユニット」で確認できます。",
            
            "時間経過やミスによって「ノイズ」というお邪魔虫が画面に増えていきます。\nノイズが増えると、うっとうしいだけでなく、左上のノイズゲージが少しずつ伸びてきます。ノイズゲージが一杯になると、クリア条件を達成していても、その時点でゲームオーバーとなってしまいますので、注意してください。\nノイズは、何度か正しく選別したり、「役」を揃えることで消すことができます。",
            
            "下に流したパケットは、5個まで「トレイ」に置かれ、その組合せによって「役」を作ることができます。\nうまく役を作ることで、単純に選別だけをする（上に流す）よりも、効率よくゲームを進めることができます。\n基本得点や、ノイズの消える数、時間延長ゲージの充填量は、役の難易度によって変わります。\nどんな場合でも、ラケルの指定した色のパケットが混じっていると、役は無効になりますので、注意してください。",
            
            "",
            
            "同じ役を続けて集めることで「オーバードライブ」を発動できます。発動中はその役の効果（得点など）が数倍になります。\nオーバードライブは2倍から始まり、最大で10倍まで続けられます。別の役を作ると、そこでオーバードライブは終了となりますが、終了時点の役にも効果がかかります。\nオーバードライブをうまく利用して高得点を狙いましょう！",
            
            "プレイ実績に応じて、リザルト画面で「ステッカー」を取得できることがあります。\n取得したステッカーは、タイトルメニューの「Prizes List」から閲覧できます。\n未取得のステッカーの欄にも取得条件が書いてありますので、コンプリートを目指してみてください。",
        };
        
        /// <summary>
        /// English how-to-play bodies in the same seven slots as _howtoJa, so either language
        /// fetched at index i belongs under heading i.
        /// </summary>
        private static List<string> _howtoEn = new List<string>
        {
            "Packets of various colors and shapes are brought by the center lane. When one of them reach place of Rachel, send it out to the top or the bottom if it is not included in her order. You get some points when your work is right.\nAt the end of the time limit, if your score is more than the border (score of rivals), you are the winner.",
            
            "Rachel sets a \"Stack\" to the lane for each her order. It is packed with Packets - Packet types are 7 kinds of colors and 5 kinds of shapes, 35 kinds in total. There are 4 same one in a Stack about every Packets, so a Stack has 140 Packets in total.\nPackets are spawned from Stack at random and come to the lane. When the Stack becomes empty, Rachel changes it for new one. And her order also be changed at that time. You can confirm with the \"Bottle Unit\" how many packets have been spawned.",
            
            "An obstacle is spawned when you mistake, it is called a \"Noize\". Noize is increasing with the passage of time, too.\nWhen Noizes overflow, it is game over even if you have met the condition of winning. You can confirm with top left gauge how many Noizes have been spawned. \nNoizes are purged by your correct sortings, or by making a hand.",
            
            "There is a tray on which to put Packets at the bottom of the screen. You can put Packets to 5 on it, and can make a hand. Making a hand gives you merits more than simple sorting does. A Hand gives you some points, removes some Noizes, and replenishes the time extension gauge a little. Of course more difficult hand will make you happy more.\nIn any case, when some Packets which are included in Rachel's order slip into a hand, you lose the hand, and some Noizes are spawned.",
            
            "",
            
            "When you make same hand in succession, OverDrive is begun. While OverDrive is running, points (and other effects) of a hand are multiplied by 2 to 10, and when you make the other hand it is finished. When OverDrive is being finish, it gives its effect to the hand which make it terminate.\nGet higher score with OverDrive!",
            
            "You may get some stickers as prizes of the game when you meet some conditions after playing. \nThey will be displayed in the Prizes List. You can go there from the title screen.\nAlso requirements for prizes are written in there. Collect stickers with it as a clue!",
        };

        /// <summary>
        /// Selects the body list for the current language. The returned list is the shared static
        /// instance.
        /// </summary>
        public static List<string> HowToPlayText{
            get{ 
                switch(Game.Instance.Lang)
                {
                    case Game.SystemLocale.Japanese:
                        return _howtoJa;
                    case Game.SystemLocale.English:
                    default:
                        return _howtoEn;
                }
            }   
        }

        /// <summary>
        /// Worked example for the OverDrive page. After five OverDrive repeats of One Same, the
        /// next hand (Triple) still gets the multiplier, while the hand after that (Packet Queen)
        /// does not.
        /// </summary>
        public static string OverDriveExample{
            get{ 
                switch(Game.Instance.Lang)
                {
                    case Game.SystemLocale.Japanese:
                        return "【オーバードライブの例】\nOne Sameを5倍までオーバードライブして、Triple、Packet Queenの順に揃えた場合：\nTripleの効果は5倍、Packet Queenは1倍";
                    case Game.SystemLocale.English:
                    default:
                        return "e.g. You made One Same in succession 5 times, the next was Triple, and the next was Packet Queen:\nTriple is affected by OverDrive, Packet Queen is not.";
                }
            }   
        }

        /// <summary>
        /// Ten hand values in display order, matched by index to _handsJa and _handsEn. Position i
        /// of this list and of the description list describe the same hand, so adding a hand means
        /// inserting it at the same index in all three lists.
        /// </summary>
        public static List<GameJudge.Hands> HandsKey = new List<GameJudge.Hands>()
        {
            GameJudge.Hands.OneSame,
            GameJudge.Hands.TwoSame,
            GameJudge.Hands.Triple,
            GameJudge.Hands.ColorCollection,
            GameJudge.Hands.ShapeCollection,
            GameJudge.Hands.Pentacle,
            GameJudge.Hands.HappySymbol,
            GameJudge.Hands.TrueColor,
            GameJudge.Hands.PacketQueen,
            GameJudge.Hands.OmegaDominator,
        };
        
        /// <summary>
        /// Japanese rule text per hand, in HandsKey order. Each entry ends with the lead-in 例） so
        /// an example can follow it.
        /// </summary>
        private static List<string> _handsJa = new List<string>()
        {
            "パケットのペアを1組集める。\n例）",
            "パケットのペアを2組集める。\n例）",
            "同じパケットを3個集める。\n例）",
            "同じ形のパケットを、すべて色違いで集める。\n例）",
            "同じ色のパケットを、すべて形違いで集める。\n例）",
            "同じパケットを3個と、パケットのペアを1組集める。\n例）",
            "色は違うが形はすべて揃ったPentacleを作る。\n例）",
            "形は違うが色はすべて揃ったPentacleを作る。\n例）",
            "同じパケットを4個集める。\n例）",
            "同じパケットを5個集める。\n例）",
        };
        
        /// <summary>
        /// English rule text per hand, in HandsKey order. Each entry ends with "e.g." as the
        /// lead-in for an example.
        /// </summary>
        private static List<string> _handsEn = new List<string>()
        {
            "Collect 1 pair of Packets.\ne.g.",
            "Collect 2 pairs of Packets.\ne.g.",
            "Collect 3 same Packets.\ne.g.",
            "Collect 5 types of colors in same shape.\ne.g.",
            "Collect 5 types of shapes in same color.\ne.g.",
            "Collect 3 same Packets and another pair of Packets.\ne.g.",
            "Make a Pentacle in same shape.\ne.g.",
            "Make a Pentacle in same color.\ne.g.",
            "Collect 4 same Packets.\ne.g.",
            "Collect 5 same Packets.\ne.g.",
        };
        
        /// <summary>
        /// Selects the hand rule list for the current language. Pair it by index with HandsKey.
        /// </summary>
        public static List<string> HandsDescription{
            get{ 
                switch(Game.Instance.Lang)
                {
                    case Game.SystemLocale.Japanese:
                        return _handsJa;
                    case Game.SystemLocale.English:
                    default:
                        return _handsEn;
                }
            }   
        }

        /// <summary>
        /// Ten display names, matched by index to _charprofJa. The English list keeps the same ten
        /// slots in the same order.
        /// </summary>
        private static List<string> _charnameJa = new List<string>()
        {
            "ユノ",
            "ラケル",
            "サイラス",
            "レイン",
            "イサ",
            "ウィル",
            "サーチ",
            "プラエ",
            "ジュピター",
            "ハロルド",
        };

        /// <summary>
        /// English names in the same order as _charnameJa. They pair by index with _charprofEn.
        /// </summary>
        private static List<string> _charnameEn = new List<string>()
        {
            "Juno",
            "Rachel",
            "Silas",
            "Rain",
            "Isa",
            "Will",
            "Akari",
            "Prae",
            "Jupiter",
            "Halord",
        };
        
        public static string CharacterCaption{
            get{ 
                switch(Game.Instance.Lang)
                {
                    case Game.SystemLocale.Japanese:
                        return "キャラクター紹介";
                    case Game.SystemLocale.English:
                    default:
                        return "Characters";
                }
            }   
        }

        /// <summary>
        /// Intro paragraph for the character page. Its \n break is part of the text.
        /// </summary>
        public static string CharacterDescription{
            get{ 
                switch(Game.Instance.Lang)
                {
                    case Game.SystemLocale.Japanese:
                        return "このゲームに登場するキャラクターたちの紹介です。\nライバルキャラクターのページは、そのキャラのステージをクリアすると読めるようになります。";
                    case Game.SystemLocale.English:
                    default:
                        return "We introduce characters of this game to you.\nPages of rivals are hidden in default, and are released one by one after you overcame them.";
                }
            }   
        }
        
        /// <summary>
        /// Selects the name list for the current language. Index i names the character whose
        /// profile is at index i of CharacterProfile.
        /// </summary>
        public static List<string> CharacterName{
            get{ 
                switch(Game.Instance.Lang)
                {
                    case Game.SystemLocale.Japanese:
                        return _charnameJa;
                    case Game.SystemLocale.English:
                    default:
                        return _charnameEn;
                }
            }   
        }

        /// <summary>
        /// Japanese profiles, one per entry of _charnameJa in the same order. Both lists have ten
        /// entries.
        /// </summary>
        private static List<string> _charprofJa = new List<string>()
        {
            "主人公。駆け出しハッカー。\n下町ガイアポリスで比較的たくましく生きる孤児。居候のウィルから教わった1-bit divingの技術で、がっつり生活費を稼ぐのが夢。\nAIに懐かれやすい。",
            
            "AI。Ω-ＮＥＴを管理する４つ子コンピューターQUEEN SYSTEMの１人。\n建造当時に比べ電力生産量が世界的に不足しているため、現在稼働しているのは彼女とパラスの２人のみ。",
            
            "ハードウェア技術者。\n畑違いなのでハッカーとしてはまぁ、そこそこ。\n元・医者のたまご。",
            
            "ガイア連邦共和国軍のハッカー。\n技術はまあまあだが、家が金持ち。\n本人はとてもイイ奴。\nイサの面倒をみるのがうまい。",
            
            "ガイア連邦共和国軍のハッカー。\n技術は天才的なものを持っているが、わがままでお子様な性格。\n図星を指摘されると怒る。",
            
            "ユノのアパートの居候にして彼女の1-bit divingの先生。\nハードもソフトもいけるコンピューターおたくだが、慢性的なやる気不足。",
            
            "情報収集用AI。\nとある事情と趣向により、ハイスクールの制服姿をしている。\nちょっと素直すぎるのが玉に瑕。",
            
            "コミュニケーション用AI。\n会話用といいつつ、かなり万能。\n可愛い子供の姿をして現れるあたり、すでに腹黒い。",
            
            "AI。統治者のコアシステム。\n基本的に引きこもりで、人とコミュニケーションを取るのは苦手。\n要するに石頭。",
            
            "Ωダイバーズギルドのマスター。\n実は当代最強のハッカーである。\nどういう訳かクイーンと知り合いらしく、ウィザードと呼ばれている。\nウィルの師匠。独身。",
        };
        
        /// <summary>
        /// English profiles, ten entries in the same order as _charnameEn.
        /// </summary>
        private static List<string> _charprofEn = new List<string>()
        {
            "The heroine. An rookie hacker who lives in the ancient capital Gaiapolis. She aims at earning her life by using computer networking skills which were taught from Will. Getting along with artificial intelligences is not very difficult for her.",
            
            "An AI. The personality of the one of the quadruplet computers \"Queen System.\" It's a system for operating the world wide computer network \"The Omega Net\". Now Queen System is working with only 2 nodes because of power shortage in the world.",
            
            "A hardware engineer.\nBecause network technology is out of his field, he is not a very good hacker.\nHe was aiming for a doctor in old days.",
            
            "A hacker who belongs to the Gaia Federal Republic military.\nHis network skill is so-so, but he is a nice boy and is good at taking care of Isa who is his colleague.\nHis parents are very rich.",
            
            "A hacker who belongs to the Gaia Federal Republic military.\nHe has network skills of genius, but his character is like a kid.\nWhen somebody lays a finger on his design, he gets angry.",
            
            "An expert hacker who lives in the apartment same as Juno.\nHe is an almighty computer engineer, almost a nerd, but does not have enough motivation for living.",
            
            "An AI for information gathering.\nShe wears the uniform of the high school, because of some reasons and someone's taste.\nAs for her, being too honest is a flaw in the gem.",
            
            "An AI for communication.\nThe main function is conversation, but he can do anything and is smart.\nFor example, making himself a figure of a kid is his way to open somebody's mind.",
            
            "An AI. The personality of the core of the government computer system in past days.\nHe has very powerful arithmetic capacity, but conversation is difficult a little for him.\nAnd he is obstinate sometimes.",
            
            "The Omega Divers' Guild Master. The teacher of Will's computer skills. He is the best hacker in the world, is called \"The Wizard\".\nHe seems to be acquainted with Rachel and her sisters, for some reasons.\nHe remains a bachelor.",
        };

        /// <summary>
        /// Selects the profile list for the current language. It returns the shared instance.
        /// </summary>
        public static List<string> CharacterProfile{
            get{ 
                switch(Game.Instance.Lang)
                {
                    case Game.SystemLocale.Japanese:
                        return _charprofJa;
                    case Game.SystemLocale.English:
                    default:
                        return _charprofEn;
                }
            }   
        }

        public static string SupportUrl = "http://www.studio-kestrel.example/";
        
        public static string SupportTitle{
            get{ 
                switch(Game.Instance.Lang)
                {
                    case Game.SystemLocale.Japanese:
                        return "ユーザーサポート";
                    case Game.SystemLocale.English:
                    default:
                        return "User Support";
                }
            }   
        }
        
        /// <summary>
        /// Body text for the support page. It goes with SupportTitle and SupportButtonText.
        /// </summary>
        public static string SupportText{
            get{ 
                switch(Game.Instance.Lang)
                {
                    case Game.SystemLocale.Japanese:
                        return "このゲームの開発と販売はStudio Kestrelが行っています。\n不具合その他のお問い合わせは、Studio Kestrel公式サイトよりお願いいたします。";
                    case Game.SystemLocale.English:
                    default:
                        return "The development and the sale of this game is done by Studio Kestrel. When you need to contact us, please send an e-mail from our web site. (Our web site is written in only Japanese, but we can receive English messages.)";
                }
            }   
        }
        
        public static string SupportButtonText{
            get{ 
                switch(Game.Instance.Lang)
                {
                    case Game.SystemLocale.Japanese:
                        return "Studio Kestrel公式サイトへ";
                    case Game.SystemLocale.English:
                    default:
                        return "Go to Studio Kestrel Official Web Site";
                }
            }   
        }
    }
}
