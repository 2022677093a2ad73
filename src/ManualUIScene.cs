/*
 * Builds and tears down a paged in-game manual on the platform's high-level UI. Initialize fills a
 * PagePanel in a fixed order: an index page, pad, touch and screen operation pages, seven
 * how-to-play pages, a character overview, one page per character name, then a support page. It
 * also adds a back button and makes this the active UI scene. The index buttons jump to page
 * numbers that depend on that order. FinishScene calls methods on assets that only Initialize
 * assigns, so it must follow Initialize; it removes and disposes the pages and releases each image
 * asset before popping the scene.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.UI;

namespace net.calverex.packetqueen {
	public class ManualUIScene : Sce.PlayStation.HighLevel.UI.Scene
	{
		#region Definitions

		/// <summary>
		/// Full-screen size read from Game.Instance when the scene is constructed. Each Default*
		/// value here is an unscaled base; Initialize stores its scaled counterpart in the field
		/// without the prefix.
		/// </summary>
		private Vector2 DefaultPanelSize = new Vector2 (Game.Instance.ScreenWidth, Game.Instance.ScreenHeight);
		private Vector2        PanelSize;
		/// <summary>
		/// Margin kept around page content: titles start at the full margin, captions at half of
		/// it.
		/// </summary>
		private Vector2 DefaultInnerMargin = new Vector2 (50.0f);
		private Vector2        InnerMargin;
		/// <summary>
		/// Built from the X, Y and Z parts of CalverexColors.LightBlue with the alpha fixed at 1.
		/// </summary>
		private UIColor CaptionColor = new UIColor (CalverexColors.LightBlue.X, CalverexColors.LightBlue.Y, CalverexColors.LightBlue.Z, 1.0f);
		private UIColor FontColor    = new UIColor (1.0f, 1.0f, 1.0f, 1.0f);
		private UIColor SubTitleColor    = new UIColor (1.0f, 1.0f, 0.0f, 1.0f);
		private PagePanel MainPanel;
		private string    FontPath = AssetCatalog.DefaultFontPath;
		private int DefaultCaptionSize = 16;
		private int       CaptionSize;
		private FontStyle CaptionStyle = FontStyle.Bold;
		private int DefaultTitleFontSize =48;
		private int       TitleFontSize;
		/// <summary>
		/// Line gap as a fraction of the text font size, used instead of TextLineGap when the game
		/// language is English.
		/// </summary>
		private float     TextLineGapForEnglish = 0.3f;
		private FontStyle TitleStyle = FontStyle.Bold;
		private int DefaultTextFontSize = 30;
		private int       TextFontSize;
		private FontStyle TextStyle;
		/// <summary>
		/// Line gap as a fraction of the font size: at an unscaled 30 this gives a 15-unit gap.
		/// </summary>
		private float     TextLineGap = 0.5f;
		/// <summary>
		/// Every page added to MainPanel, kept so FinishScene can remove and dispose each one.
		/// </summary>
		private List<Panel> Pages = new List<Panel>();
		private List<ImageAsset> Assets = new List<ImageAsset>();
		private string IntroductionTitle;
		private string IntroductionText;
		private string PadOperationImagePath     = "/Application/assets/opr_pad.png";
		private ImageAsset PadOperationImageAsset;
		private string TouchOperationImagePath   = "/Application/assets/opr_touch.png";
		private ImageAsset TouchOperationImageAsset;
		// ordered
		private List<string> HowToPlayText;
		private string CharacterCaption;
		private string CharacterImageFormat      = "/Application/assets/manchar{0}.png";
		/// <summary>
		/// Filled by IndexPanel in the order b0 to b3; HandleIndexButtonAction identifies the
		/// pressed button by its position in this list.
		/// </summary>
		private List<Sce.PlayStation.HighLevel.UI.Button> IndexButtons = new List<Sce.PlayStation.HighLevel.UI.Button>();
		private List<string> CharacterName;
		private List<string> CharacterDescription;
		private string ScreenImagePath      = "/Application/assets/cap_screen.png";
		private ImageAsset ButtonImageAsset;
		private ImageAsset ScreenImageAsset;
		private ImageAsset HandsImageAsset;
		private string HandsImagePath       = "/Application/assets/cap_hands.png";
		/// <summary>
		/// Unscaled size of one row in the hands image sheet, used both as the crop rectangle and
		/// as the base for the scaled display size.
		/// </summary>
		private Vector2 HandsImageSize      = new Vector2 (115.0f, 20.0f);
		private string CharacterSurfacePath = "/Application/assets/man_charimage.png";
		private ImageAsset CharacterSurface;
		private Button BackButton;
		/// <summary>
		/// Set when the back button is first handled so repeated presses are ignored; reset to
		/// false only at the end of Initialize.
		/// </summary>
		private bool IsBusy;

		private Stopwatch Timer = new Stopwatch();

		#endregion Definitions

		/// <summary>
		/// Only copies the manual texts from ManualItems. CharacterName's count decides how many
		/// character pages Initialize builds, so CharacterDescription needs at least that many
		/// entries.
		/// </summary>
		public ManualUIScene ()
		{
			IntroductionTitle    = ManualItems.IntroductionTitle;
			IntroductionText     = ManualItems.IntroductionText;
			HowToPlayText        = ManualItems.HowToPlayText;
			CharacterCaption     = ManualItems.CharacterCaption;
			CharacterName        = ManualItems.CharacterName;
			CharacterDescription = ManualItems.CharacterProfile;
		}

		/// <summary>
		/// The scaled sizes must be computed first because every page builder below reads them.
		/// </summary>
		public void Initialize ()
		{
			Timer.Start();
			long t0 = Timer.ElapsedMilliseconds;
			// initialize
			PanelSize      = Utility.GetScaledSize(DefaultPanelSize);
			InnerMargin    = Utility.GetScaledSize(DefaultInnerMargin);
			CaptionSize    = Utility.GetScaledFontSize(DefaultCaptionSize);
			TitleFontSize  = Utility.GetScaledFontSize(DefaultTitleFontSize);
			TextFontSize   = Utility.GetScaledFontSize(DefaultTextFontSize);


			#region Manual UI settings

			// Scaled, adjusted position of the origin, so the panel lines up with the scene offset
			// used on this screen.
			Vector2 t1 = Utility.GetScaledAdjustedPosition(new Vector2 (0.0f));
			MainPanel      = new PagePanel();
			MainPanel.SetSize(PanelSize.X, PanelSize.Y);
			MainPanel.SetPosition(t1.X, t1.Y);
			// always indexPanel first
			AddPageToMainPanel(IndexPanel());
			// how to operate
			AddPageToMainPanel(NewOperationPanel("pad"));
			// The page order here matters: index 0, operations 1 to 3, how-to-play 4 to 10,
			// character overview 11, then the character pages and the support page last.
			// HandleIndexButtonAction hard-codes those jump targets, so adding or removing pages
			// means updating it.
			AddPageToMainPanel(NewOperationPanel("touch"));
			//    game field
			AddPageToMainPanel(NewOperationPanel("screen"));
			// playing manual
			//    shows how to play
			for(int i = 0;  i < 7; ++i) {
				// Seven pages, matching cases 0 to 6 in NewPlayManualPage.
				AddPageToMainPanel(NewPlayManualPage(i));
			}
			// character settings
			AddPageToMainPanel(CharacterDescPanel());
			// One page per character name, each added in id order.
			for(int i = 0; i < CharacterName.Count; ++i) {
				AddPageToMainPanel(NewCharacterPanel(i));
			}
			// version infomation
			AddPageToMainPanel(SupportInfoPanel());

			// MainPanel is added to the root before BackButton, so the button is drawn over the
			// pages.
			RootWidget.AddChildLast(MainPanel);
			ButtonImageAsset = new ImageAsset(AssetCatalog.BackButtonImagePath);
			// The button image's pixel size is scaled the same way as the rest of the layout.
			Vector2 t2 = Utility.GetScaledSize(new Vector2((float)ButtonImageAsset.Width, (float)ButtonImageAsset.Height));
			BackButton = new Button();
			BackButton.Style = ButtonStyle.Custom;
			BackButton.CustomImage = new CustomButtonImageSettings();
			BackButton.CustomImage.BackgroundNormalImage = ButtonImageAsset;
			BackButton.CustomImage.BackgroundPressedImage = ButtonImageAsset;
			BackButton.SetSize(t2.X, t2.Y);
			// Places the button at the bottom right: 25 scaled units from the right edge and 5
			// from the bottom, shifted by the scene's adjusted offset like MainPanel.
			BackButton.SetPosition(
				PanelSize.X - (BackButton.Width + Utility.GetScaledLength(25.0f))
				+ Game.Instance.AdjustedScenePosition.X,
				PanelSize.Y - (BackButton.Height + Utility.GetScaledLength(5.0f))
				+ Game.Instance.AdjustedScenePosition.Y);
			// The handler guards with IsBusy, which becomes false only after the scene is fully
			// built below.
			BackButton.ButtonAction += HandleBackButtonButtonAction;
			RootWidget.AddChildLast(BackButton);
			Console.WriteLine(BackButton);
			// Makes this the active UI scene, then hides the busy dialog.
			UISystem.SetScene (this);
			Game.Instance.HideBusyDialog();
			IsBusy = false;
			Timer.Stop();
			#endregion Manual UI settings
		}

		/// <summary>
		/// Undoes Initialize. Every asset field used here is assigned only while Initialize builds
		/// the pages, so this must not run first.
		/// </summary>
		public void FinishScene()
		{
			// finish panels
			for(int i = 0; i < Pages.Count; ++i) {
				// Each page is detached from MainPanel before it is disposed.
				MainPanel.RemovePage(Pages[i]);
				Pages[i].Dispose();
			}

			Pages.Clear();
			// The Assets list holds the character images; the other assets are released by field
			// below.
			for(int i = 0; i < Assets.Count; ++i) {
				// Each asset is unloaded from the cache and then disposed.
				Assets[i].UnloadFromCache();
				Assets[i].Dispose();
			}
			Assets.Clear();

			// MainPanel is removed from the root and disposed only after its pages are gone.
			RootWidget.RemoveChild(MainPanel);
			MainPanel.Dispose();
			// PageManagerはDisposeしなくていい
			PadOperationImageAsset.UnloadFromCache();
			PadOperationImageAsset.Dispose();
			TouchOperationImageAsset.UnloadFromCache();
			TouchOperationImageAsset.Dispose();

			// BackButton is taken off the root here; its image is released just after.
			RootWidget.RemoveChild(BackButton);
			ButtonImageAsset.UnloadFromCache();
			ButtonImageAsset.Dispose();

			ScreenImageAsset.UnloadFromCache();
			ScreenImageAsset.Dispose();
			HandsImageAsset.UnloadFromCache();
			HandsImageAsset.Dispose();
			CharacterSurface.UnloadFromCache();
			CharacterSurface.Dispose();
			// IndexPanel appends to this list, so clearing it lets a later Initialize start from
			// index 0 and keeps HandleIndexButtonAction matching the new buttons.
			IndexButtons.Clear();
			UISystem.FocusActive = false;
			// Focus is switched off and the scene popped as the last steps, once every widget and
			// asset above has been released.
			UISystem.PopScene();
		}

		#region Utility for Manual UI settings

		/// <summary>
		/// Keeps Pages and MainPanel in step so FinishScene can release every page it added.
		/// </summary>
		private void AddPageToMainPanel(Panel page)
		{
			Pages.Add(page);
			MainPanel.AddPage(page);
		}

		/// <summary>
		/// Caption that fills the panel minus the margin and sits half a margin in, aligned top
		/// right. With an unscaled margin of 50 the box starts at (25, 25) and its right edge sits
		/// 25 from the panel edge, so the text lands in the top-right corner.
		/// </summary>
		private Label NewCaption(string ct)
		{
			Label caption = new Label();
			caption.Font      = new UIFont(FontPath, CaptionSize, CaptionStyle);
			caption.TextColor = CaptionColor;
			caption.HorizontalAlignment = HorizontalAlignment.Right;
			caption.VerticalAlignment   = VerticalAlignment.Top;
			caption.Text      = ct;
			caption.SetSize(PanelSize.X - InnerMargin.X, PanelSize.Y - InnerMargin.Y);
			caption.SetPosition(InnerMargin.X * 0.5f, InnerMargin.Y * 0.5f);
			caption.FocusStyle = FocusStyle.Wrap;
			return caption;
		}

		/// <summary>
		/// Title at the full inner margin, spanning the width between both side margins and one
		/// title font size tall.
		/// </summary>
		private Label NewTitle(string str)
		{
			Label title = new Label();
			title.Font      = new UIFont(FontPath, TitleFontSize, TitleStyle);
			title.TextColor = FontColor;
			title.SetPosition(InnerMargin.X, InnerMargin.Y);
			title.SetSize(PanelSize.X - InnerMargin.X * 2.0f, TitleFontSize);
			title.VerticalAlignment = VerticalAlignment.Top;
			title.Text      = str;
			title.FocusStyle = FocusStyle.Wrap;
			return title;
		}

		/// <summary>
		/// Subtitle laid out like NewDocument but with the bold title style and yellow color.
		/// Callers usually move it up to the top margin.
		/// </summary>
		private Label NewSubTitle(string str)
		{
			Label title = new Label();
			title.Font      = new UIFont(FontPath, TextFontSize, TitleStyle);
			title.TextColor = SubTitleColor;
			title.LineGap   = TextFontSize * TextLineGap;
			// Text starts 1.5 title sizes below the top margin: with an unscaled 50 and 48 that is
			// 122.
			title.SetPosition(InnerMargin.X, InnerMargin.Y + TitleFontSize * 1.5f);
			title.SetSize(PanelSize.X - InnerMargin.X * 2.0f, PanelSize.Y - (InnerMargin.Y * 2.0f + TitleFontSize * 1.5f));
			title.VerticalAlignment = VerticalAlignment.Top;
			title.Text      = str;
			title.FocusStyle = FocusStyle.Wrap;
			return title;
		}

		/// <summary>
		/// Body text block starting below the title area and filling down to the bottom margin.
		/// Callers often override its font, position or size afterwards.
		/// </summary>
		private Label NewDocument(string str)
		{
			Label document = new Label();
			document.Font = new UIFont(FontPath, TextFontSize, TextStyle);
			document.TextColor = FontColor;
			document.LineGap   = TextFontSize * TextLineGap;
			document.SetPosition(InnerMargin.X, InnerMargin.Y + TitleFontSize * 1.5f);
			document.SetSize(PanelSize.X - InnerMargin.X * 2.0f, PanelSize.Y - (InnerMargin.Y * 2.0f + TitleFontSize * 1.5f));
			document.VerticalAlignment = VerticalAlignment.Top;
			document.Text = str;
			document.FocusStyle = FocusStyle.Wrap;
			// English text gets the tighter 0.3 gap and glyph-based line breaking instead of the
			// default setting.
			if(Game.Instance.Lang == Game.SystemLocale.English) {
				document.LineGap = TextFontSize * TextLineGapForEnglish;
				document.LineBreak = LineBreak.Glyph;
			}
			return document;
		}

		#endregion Utility for Manual UI settings

		#region UI Panel (for each page fot UI)

		/// <summary>
		/// Builds one operation page for "pad", "touch" or "screen". For any other string it
		/// returns a page with only the caption and an empty label. The pad, touch and screen
		/// branches also load the image asset fields that FinishScene releases.
		/// </summary>
		private Panel NewOperationPanel(string type)
		{
			Panel ret = new Panel();
			Label title = new Label();
			Label cap = NewCaption(ManualItems.OperationCaption);
			if(type == "pad") {
				title = NewTitle(ManualItems.PadOperationTitle);
				// Image
				PadOperationImageAsset = new ImageAsset(PadOperationImagePath);
				// The pad image is a sheet of rows stacked vertically, one per entry in
				// PadOperationImagePosition, so one crop is the full width by the height divided
				// by that count.
				Vector2 cropSize = new Vector2((float)PadOperationImageAsset.Width, (float)(PadOperationImageAsset.Height / ManualItems.PadOperationImagePosition.Count));
				Vector2 imageSize = Utility.GetScaledSize(cropSize);
				// adjust position
				float yShift = title.Y + title.Height + InnerMargin.Y * 0.5f;
				// Each row gets an image and a description. PadOperationDescription needs at least
				// as many entries as there are positions.
				for(int i = 0; i < ManualItems.PadOperationImagePosition.Count; ++i) {
					Vector2 pos = Utility.GetScaledPosition(ManualItems.PadOperationImagePosition[i]);
					ImageBox image = new ImageBox();
					image.Image = PadOperationImageAsset;
					// Picks row i of the sheet: with 50-pixel rows, row 3 starts at y = 150.
					image.CropArea = new ImageRect(0, (int)(cropSize.Y * i), (int)cropSize.X, (int)cropSize.Y);
					image.SetSize(imageSize.X, imageSize.Y);
					image.SetPosition(pos.X, pos.Y + yShift);
					Label des = NewDocument(ManualItems.PadOperationDescription[i]);
					des.Font = new UIFont(AssetCatalog.DefaultFontPath, Utility.GetScaledFontSize(20), FontStyle.Regular);
					des.VerticalAlignment = VerticalAlignment.Middle;
					// The description fills the rest of half the panel width next to its image,
					// with 20 scaled units left over.
					des.SetSize(PanelSize.X / 2.0f - (image.Width + Utility.GetScaledLength(20.0f)), image.Height);
					float shift = 0.0f; // for Cross observe cursor
					// The first four rows get 5 extra unscaled units between image and text.
					if(i < 4) { shift = 5.0f; }
					des.SetPosition(image.X + image.Width + Utility.GetScaledLength(10.0f + shift), image.Y);
					ret.AddChildLast(image);
					ret.AddChildLast(des);
				}
				// Small, bottom-aligned notice at a fixed unscaled box of 140 by 111 at (780,
				// 360).
				Label notice = NewDocument(ManualItems.PadOperationNotice);
				int fontSize = Utility.GetScaledFontSize(14);
				Vector2 noticePos  = Utility.GetScaledPosition(new Vector2(780.0f, 360.0f));
				Vector2 noticeSize = Utility.GetScaledSize(new Vector2(140.0f, 111.0f));
				notice.Font = new UIFont(AssetCatalog.DefaultFontPath, fontSize, FontStyle.Regular);
				notice.LineGap = fontSize * 0.5f;
				notice.SetPosition(noticePos.X, noticePos.Y);
				notice.SetSize(noticeSize.X, noticeSize.Y);
				notice.VerticalAlignment = VerticalAlignment.Bottom;
				ret.AddChildLast(notice);
			} else if(type == "touch") {
				title = NewTitle(ManualItems.TouchOperationTitle);
				// Widening by one margin makes the title reach the panel edge minus a single
				// margin.
				title.Width += InnerMargin.X;
				// Image
				TouchOperationImageAsset = new ImageAsset(TouchOperationImagePath);
				// Same vertical sheet layout as the pad image, with one row per touch position.
				Vector2 cropSize = new Vector2((float)TouchOperationImageAsset.Width, (float)(TouchOperationImageAsset.Height / ManualItems.TouchOperationImagePosition.Count));
				Vector2 imageSize = Utility.GetScaledSize(cropSize);
				// adjust position
				float yShift = title.Y + title.Height + InnerMargin.Y * 0.5f;
				for(int i = 0; i < ManualItems.TouchOperationImagePosition.Count; ++i) {
					Vector2 pos = Utility.GetScaledPosition(ManualItems.TouchOperationImagePosition[i]);
					ImageBox image = new ImageBox();
					image.Image = TouchOperationImageAsset;
					image.CropArea = new ImageRect(0, (int)(cropSize.Y * i), (int)cropSize.X, (int)cropSize.Y);
					image.SetSize(imageSize.X, imageSize.Y);
					image.SetPosition(pos.X, pos.Y + yShift);
					Label des = NewDocument(ManualItems.TouchOperationDescription[i]);
					des.Font = new UIFont(AssetCatalog.DefaultFontPath, Utility.GetScaledFontSize(20), FontStyle.Regular);
					des.VerticalAlignment = VerticalAlignment.Middle;
					// Narrower than the pad descriptions by one inner margin.
					des.SetSize(PanelSize.X / 2.0f - (image.Width + Utility.GetScaledLength(20.0f) + InnerMargin.X), image.Height);
					des.SetPosition(image.X + image.Width + Utility.GetScaledLength(10.0f), image.Y);
					ret.AddChildLast(image);
					ret.AddChildLast(des);
				}
				Label notice = NewDocument(ManualItems.TimeExtendNotice);
				// The notice box is one image row tall at 480 unscaled, lined up with the first
				// touch row and bottom-aligned in it.
				Vector2 noticeSize  = Utility.GetScaledSize(new Vector2(410.0f, cropSize.Y));
				Vector2 noticePos   = Utility.GetScaledPosition(new Vector2(480.0f, ManualItems.TouchOperationImagePosition[0].Y));
				notice.Font = new UIFont(AssetCatalog.DefaultFontPath, Utility.GetScaledFontSize(20), FontStyle.Regular);
				notice.VerticalAlignment = VerticalAlignment.Bottom;
				notice.SetSize(noticeSize.X, noticeSize.Y);
				notice.SetPosition(noticePos.X, noticePos.Y + yShift);
				ret.AddChildLast(notice);
			} else if(type == "screen") {
				title = NewTitle(ManualItems.ScreenDescriptionTitle);
				// The text box is made two text lines taller, and the screenshot is placed at the
				// right margin just above the text's top.
				Label screen = NewDocument(ManualItems.ScreenDescription);
				screen.Font = new UIFont(AssetCatalog.DefaultFontPath, Utility.GetScaledFontSize(20), FontStyle.Regular);
				screen.LineGap = TextFontSize * TextLineGap;
				// 2行分調整
				screen.Height += GetHeightByTextLines(2.0f);
				ScreenImageAsset = new ImageAsset(ScreenImagePath);
				// Every image is shown at its pixel size passed through Utility.GetScaledSize.
				Vector2 screenSize = Utility.GetScaledSize(new Vector2((float)ScreenImageAsset.Width,(float)ScreenImageAsset.Height));
				ImageBox screenImage = new ImageBox();
				screenImage.Image = ScreenImageAsset;
				screenImage.SetSize(screenSize.X, screenSize.Y);
				screenImage.SetPosition(PanelSize.X - (screenImage.Width + InnerMargin.X), screen.Y - Utility.GetScaledLength(10.0f));
				ret.AddChildLast(screenImage);
				ret.AddChildLast(screen);
			}
			ret.AddChildLast(cap);
			ret.AddChildLast(title);
			return ret;
		}

		// character settings page 2
		private Panel CharacterDescPanel()
		{
			// The character surface image sits at the right margin, aligned with the title top.
			// The description is narrowed by the image width so the text stops short of it.
			Panel ret = new Panel();
			Label title = NewTitle(ManualItems.CharacterCaption);
			Label cap = NewCaption(ManualItems.CharacterCaption);
			CharacterSurface = new ImageAsset(CharacterSurfacePath);
			Vector2 surfaceSize = Utility.GetScaledSize(new Vector2((float)CharacterSurface.Width,(float)CharacterSurface.Height));
			ImageBox surface  = new ImageBox();
			surface.Image     = CharacterSurface;
			surface.SetSize(surfaceSize.X, surfaceSize.Y);
			surface.SetPosition(PanelSize.X - (surface.Width + InnerMargin.X), title.Y);
			Label description = NewDocument(ManualItems.CharacterDescription);
			description.Width -= surface.Width;
			ret.AddChildLast(surface);
			ret.AddChildLast(title);
			ret.AddChildLast(description);
			ret.AddChildLast(cap);
			return ret;
		}

		// character settings
		private Panel NewCharacterPanel(int id)
		{
			// Pages for ids 0 and 1 always show their details. From id 2 on, character id needs
			// stage id - 2 captured, otherwise the page shows "????", empty text and the unknown
			// image.
			Panel ret = new Panel();
			Label title, description;
			ImageAsset image;
			string imagePath = "/Application/assets/manchar_unknown.png";
			if(id > 1 && Game.Instance.ResultContainer.IsStageCaptured(id - 2) == false) {
				title = NewTitle("????");
				description = NewDocument("");
			} else {
				title = NewTitle(CharacterName[id]);
				description = NewDocument(CharacterDescription[id]);
				imagePath = string.Format(CharacterImageFormat, id);
			}
			// The per-character ImageAsset goes into Assets, which FinishScene disposes.
			image = new ImageAsset(imagePath);
			// Both branches load an image, so Assets gains one entry per character page.
			Assets.Add(image);
			// Title and text sit at fixed unscaled x = 390, leaving the left side for the
			// character image.
			Vector2 titlePos = Utility.GetScaledPosition(new Vector2(390.0f, 85.0f));
			Vector2 desPos   = Utility.GetScaledPosition(new Vector2(390.0f, 165.0f));
			Vector2 imageSize = Utility.GetScaledSize(new Vector2((float)image.Width,(float)image.Height));
			title.SetPosition(titlePos.X, titlePos.Y);
			title.SetSize(PanelSize.X - (title.X + InnerMargin.X), TitleFontSize);
			description.SetPosition(desPos.X, desPos.Y);
			// Same width as the title; the height runs to the bottom margin plus one extra text
			// line.
			description.SetSize(title.Width, PanelSize.Y - (description.Y + InnerMargin.Y) + GetHeightByTextLines(1.0f));
			// No position is set, so the image stays at the ImageBox's default position on the
			// page.
			ImageBox charImage = new ImageBox();
			charImage.Image = image;
			charImage.SetSize(imageSize.X, imageSize.Y);
			Label cap = NewCaption(CharacterCaption);
			ret.AddChildLast(charImage);
			ret.AddChildLast(title);
			ret.AddChildLast(description);
			ret.AddChildLast(cap);
			return ret;
		}

		// how to play page
		private Panel NewPlayManualPage(int p)
		{
			// The caption is added before the switch; in case 4 this whole panel is replaced.
			Panel ret = new Panel();
			Label cap = NewCaption(ManualItems.HowToPlayTitle);
			ret.AddChildLast(cap);
			// Values 0 to 6 each have a case; any other value yields a page with only the caption.
			switch(p) {
			case 0: // start
				Label title = NewTitle(ManualItems.HowToPlayTitle);
				Label subTitle = NewSubTitle(ManualItems.HowToPlaySubTitle[0]);
				// On the first page the subtitle sits half a line below its default spot and the
				// text 1.5 lines below, leaving room for the title above.
				subTitle.SetPosition(subTitle.X, subTitle.Y + GetHeightByTextLines(0.5f));
				Label contents = NewDocument(HowToPlayText[0]);
				contents.SetPosition(contents.X, contents.Y + GetHeightByTextLines(1.5f));
				ret.AddChildLast(title);
				ret.AddChildLast(subTitle);
				ret.AddChildLast(contents);
				break;
			// These pages have no title: the subtitle moves up to the top margin, and the text
			// starts one line below it and grows one line taller.
			case 1: case 2: case 3: case 6:
				subTitle = NewSubTitle(ManualItems.HowToPlaySubTitle[p]);
				subTitle.Y = InnerMargin.Y;
				contents = NewDocument(ManualItems.HowToPlayText[p]);
				contents.Y = InnerMargin.Y + GetHeightByTextLines(1.0f);
				contents.Height += GetHeightByTextLines(1.0f);
				ret.AddChildLast(subTitle);
				ret.AddChildLast(contents);
				break;
			case 4:
				// HandsListPanel builds a complete page with its own caption.
				ret = HandsListPanel();
				break;
			case 5:
				subTitle = NewSubTitle(ManualItems.HowToPlaySubTitle[p]);
				subTitle.Y = InnerMargin.Y;
				contents = NewDocument(ManualItems.HowToPlayText[p]);
				contents.Y = InnerMargin.Y + GetHeightByTextLines(1.0f);
				contents.Height += GetHeightByTextLines(1.0f);
				// Extra example block in a smaller 20-point scaled font, narrowed by one margin
				// and shifted half a margin so it stays centered. It is bottom-aligned within the
				// shared text area.
				Label ex = NewDocument(ManualItems.OverDriveExample);
				ex.Font = new UIFont(AssetCatalog.DefaultFontPath, Utility.GetScaledFontSize(20), FontStyle.Regular);
				ex.LineGap = Utility.GetScaledFontSize(20) * TextLineGap;
				ex.Width -= InnerMargin.X;
				ex.X += InnerMargin.X * 0.5f;
				ex.VerticalAlignment = VerticalAlignment.Bottom;
				ret.AddChildLast(subTitle);
				ret.AddChildLast(contents);
				ret.AddChildLast(ex);
				break;
			}
			return ret;
		}

		// page 4 -> 2 page
		private Panel HandsListPanel()
		{
			// Lays out the entries in ManualItems.HandsKey as two columns of five. Each entry has
			// a name with its points, an action text and a cropped image.
			Panel ret = new Panel();
			Label cap = NewCaption(ManualItems.HowToPlayTitle);
			Label subTitle = NewSubTitle(ManualItems.HowToPlaySubTitle[4]);
			subTitle.Y = InnerMargin.Y;
			ret.AddChildLast(cap);
			ret.AddChildLast(subTitle);
			// Entries start one text line below the subtitle, which sits at the top margin.
			float yShift = InnerMargin.Y + GetHeightByTextLines(1.0f);
			float xShift = InnerMargin.X;
			int handTextSize = Utility.GetScaledFontSize(20);
			int actionTextSize = Utility.GetScaledFontSize(18);
			float textLineNum = 1.3f;
			// Vertical space per entry: three action lines plus 0.7 of a name line. Unscaled that
			// is 18 * 1.3 * 3 + 20 * 0.7 = 84.2.
			float handTotalSize = actionTextSize * textLineNum * 3 + handTextSize * 0.7f;
			UIFont handFont = new UIFont(AssetCatalog.DefaultFontPath, handTextSize, TitleStyle);
			UIFont actionFont = new UIFont(AssetCatalog.DefaultFontPath, actionTextSize, TextStyle);
			// hand image
			HandsImageAsset = new ImageAsset(HandsImagePath);
			Vector2 handsImageSize = Utility.GetScaledSize(HandsImageSize);
			for(int i = 0; i < ManualItems.HandsKey.Count; ++i) {
				// Entries 0 to 4 use the left column; every later entry uses the right column at
				// half the panel width.
				if(i > 4) { xShift = PanelSize.X * 0.5f; }
				// Shows the hand name and its point value from GameJudge, looked up by the key for
				// entry i.
				Label handName = NewDocument(String.Format("{0} ({1}pts)", GameJudge.NameOfHand[ManualItems.HandsKey[i]], GameJudge.PointOfHand[ManualItems.HandsKey[i]]));
				handName.Font = handFont;
				handName.SetPosition(xShift, yShift + handTotalSize * (i%5));
				Label handAction = NewDocument(ManualItems.HandsDescription[i]);
				handAction.Font = actionFont;
				handAction.LineGap = actionTextSize * (textLineNum - 1.0f);
				handAction.SetPosition(xShift, handName.Y + handTextSize * textLineNum);
				ImageBox handImage = new ImageBox();
				handImage.Image = HandsImageAsset;
				handImage.SetSize(handsImageSize.X, handsImageSize.Y);
				// The crop uses the unscaled row size because it is measured in source image
				// pixels; row i starts at y = 20 * i.
				handImage.CropArea = new ImageRect(0, (int)(HandsImageSize.Y * i), (int)HandsImageSize.X, (int)HandsImageSize.Y);
				// The image is indented 35 scaled units and placed one action line below the
				// action text's top.
				handImage.SetPosition(handAction.X + Utility.GetScaledLength(35.0f), handAction.Y + actionTextSize * textLineNum);
				ret.AddChildLast(handName);
				ret.AddChildLast(handAction);
				ret.AddChildLast(handImage);
			}
			return ret;
		}

		// support page
		private Panel SupportInfoPanel()
		{
			// The support button is 460 scaled units wide, centered horizontally at an unscaled y
			// of 320. Its height is the button's default height scaled.
			Panel ret = new Panel();
			Label title = NewTitle(ManualItems.SupportTitle);
			Label author = NewDocument(ManualItems.SupportText);
			Label cap = NewCaption(ManualItems.SupportTitle);
			Button button = new Button();
			button.Text = ManualItems.SupportButtonText;
			button.TextFont = new UIFont(AssetCatalog.DefaultFontPath, Utility.GetScaledFontSize(24), FontStyle.Regular);
			button.Width  = Utility.GetScaledLength(460.0f);
			button.Height = Utility.GetScaledLength(button.Height);
			button.SetPosition((PanelSize.X - button.Width) * 0.5f, Utility.GetScaledLength(320.0f));
			button.ButtonAction += HandleSupportButtonAction;
			ret.AddChildLast(title);
			ret.AddChildLast(author);
			ret.AddChildLast(cap);
			ret.AddChildLast(button);
			return ret;
		}

		/// <summary>
		/// Opens ManualItems.SupportUrl in the system browser through Shell.Execute.
		/// </summary>
		private void HandleSupportButtonAction(object sender, TouchEventArgs e)
		{
			Shell.Action action = Shell.Action.BrowserAction(ManualItems.SupportUrl);
			Sce.PlayStation.Core.Environment.Shell.Execute(ref action);
		}

		// index page
		private Panel IndexPanel()
		{
			// Four jump buttons of 400 scaled units each, centered and stacked below the title
			// with half-margin gaps. The first gap is Utility.GetScaledLength applied to
			// InnerMargin.Y.
			Panel ret = new Panel();
			Label title = NewTitle(ManualItems.IndexTitle);
			UIFont indexFont = new UIFont(AssetCatalog.DefaultFontPath, Utility.GetScaledFontSize(24), FontStyle.Regular);
			float xSize = Utility.GetScaledLength(400.0f);
			float xShift = (PanelSize.X - xSize) * 0.5f;
			Button b0 = new Button();
			b0.TextFont = indexFont;
			b0.Text = ManualItems.OperationCaption;
			b0.Width = xSize;
			b0.Height = Utility.GetScaledLength(b0.Height);
			b0.SetPosition(xShift, title.Y + title.Height + Utility.GetScaledLength(InnerMargin.Y));
			// Add order must stay b0 to b3, because HandleIndexButtonAction compares the sender
			// against list positions 0 to 3.
			IndexButtons.Add(b0);
			Button b1 = new Button();
			b1.TextFont = indexFont;
			b1.Text = ManualItems.HowToPlayTitle;
			b1.Width = xSize;
			b1.Height = b0.Height;
			b1.SetPosition(xShift, b0.Y + b0.Height + Utility.GetScaledLength(InnerMargin.Y * 0.5f));
			IndexButtons.Add(b1);
			Button b2 = new Button();
			b2.TextFont = indexFont;
			b2.Text = CharacterCaption;
			b2.Width = xSize;
			b2.Height = b0.Height;
			b2.SetPosition(xShift, b1.Y + b1.Height + Utility.GetScaledLength(InnerMargin.Y * 0.5f));
			IndexButtons.Add(b2);
			Button b3 = new Button();
			b3.TextFont = indexFont;
			b3.Text = ManualItems.SupportTitle;
			b3.Width = xSize;
			b3.Height = b0.Height;
			b3.SetPosition(xShift, b2.Y + b2.Height + Utility.GetScaledLength(InnerMargin.Y * 0.5f));
			IndexButtons.Add(b3);

			// All four buttons share one handler, which tells them apart by reference.
			b0.ButtonAction += HandleIndexButtonAction;
			b1.ButtonAction += HandleIndexButtonAction;
			b2.ButtonAction += HandleIndexButtonAction;
			b3.ButtonAction += HandleIndexButtonAction;
			ret.AddChildLast(title);
			ret.AddChildLast(b0);
			ret.AddChildLast(b1);
			ret.AddChildLast(b2);
			ret.AddChildLast(b3);
			return ret;
		}

		/// <summary>
		/// Maps each index button to the first page of its section, following the order in
		/// Initialize.
		/// </summary>
		private void HandleIndexButtonAction(object sender, TouchEventArgs e)
		{
			// Page 1 is the pad page; 1 + 3 skips the three operation pages to reach the first
			// how-to-play page; 1 + 3 + 7 skips the seven how-to-play pages to reach the character
			// overview. The support page is the last page. A sender matching no button leaves v at
			// 0, the index page.
			int v = 0;
			if(sender == IndexButtons[0]) {
				v = 1;
			} else if (sender == IndexButtons[1]) {
				v = 1 + 3;
			} else if (sender == IndexButtons[2]) {
				v = 1 + 3 + 7;
			} else if (sender == IndexButtons[3]) {
				v = MainPanel.PageCount - 1;
			}
			MainPanel.CurrentPageIndex = v;
		}

		/// <summary>
		/// Height of num body-text lines including their gaps. With TextFontSize 30 and TextLineGap
		/// 0.5, one line is 30 + 15 = 45 and two lines are 90.
		/// </summary>
		private float GetHeightByTextLines(float num = 1.0f)
		{
			float ret = TextFontSize * num + TextFontSize * TextLineGap * num;
			return ret;
		}

		#endregion UI Panel

		/// <summary>
		/// Only the first press after Initialize reaches FinishPrizeList; IsBusy stays true
		/// afterwards.
		/// </summary>
		private void HandleBackButtonButtonAction (object sender, TouchEventArgs e)
		{
			if(IsBusy) { return; }
			IsBusy = true;
			Game.Instance.FinishPrizeList();
		}
	}
}
