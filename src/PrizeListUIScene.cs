/*
 * Builds and tears down the prize-list screen, a vertically scrolling panel holding a title, eight
 * rows of prize frames, sticker images for earned trophies, caption labels and a back button.
 * Initialize creates the frames before anything else, because every sticker and label position is
 * computed from the PrizeFrame list. It then pushes the scene and hides the busy dialog. Earned
 * trophies take the first grid slots in the order the player's trophy collection enumerates them.
 * Unearned ids below TrophyCount follow with captions only. FinishScene removes and disposes the
 * widgets and assets, then pops the scene.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.UI;

namespace net.calverex.packetqueen
{
	public class PrizeListUIScene : Scene
	{
		
		private Stopwatch					timer 							= new Stopwatch();
		private Vector2 					PanelSize;
		
		private ScrollPanel					MainPanel;
		
		//TitleImage
		private ImageAsset			 		TitleImageAsset;
		private string 						TitleImagePath					= "/Application/assets/prizetitle.png";
		private ImageBox 					TitleImage;
		
		//FrameImage
		private List<ImageBox>				PrizeFrame						= new List<ImageBox>();
		/// <summary>
		/// 5 columns by 8 rows give 40 slots, enough for the 37 trophies.
		/// </summary>
		private int 						FrameColumns					= 5;
		private int 						FrameLines						= 8;
		private ImageAsset 					FrameImageAsset;
		private string 						FrameImagePath					= "/Application/assets/prizeframe.png";
		private float 						FrameMarginBottom				= 70;
		private float 						FrameStartPositionY				= 150;
		
		private List<PrizeListStickerNameLabel> NameLabels 					= new List<PrizeListStickerNameLabel>();
		
		//Trophy
		private List<ImageBox>				TrophyImages					= new List<ImageBox>();
		private ImageAsset					HandsTrophyImageAsset;
		private ImageAsset					StageTrophyImageAsset;
		private ImageAsset					TotalScoreTrophyImageAsset;
		private ImageAsset					StageScoreTrophyImageAsset;
		
		private float 						PadScrollAmout					= Game.Instance.ScreenHeight * 0.5f;
		/// <summary>
		/// This must equal the length of the label's description tables.
		/// </summary>
		private int 						TrophyCount 					= 37;
		
		private Button 						BackButton;
		private ImageAsset					ButtonImageAsset;
		
		private bool						IsBusy;
		
		public PrizeListUIScene()
		{
		}
		
		public void Initialize()
		{
			timer.Start();
			long x = timer.ElapsedMilliseconds;
			// Initialize Main Panel
			PanelSize	= Utility.GetScaledSize(new Vector2(Game.Instance.ScreenWidth, Game.Instance.ScreenHeight));
			Vector2 PanelPosition = Utility.GetScaledAdjustedPosition(new Vector2(0.0f, 0.0f));
			
			MainPanel						= new ScrollPanel();
			MainPanel.SetSize(PanelSize.X, PanelSize.Y);
			MainPanel.SetPosition(PanelPosition.X, PanelPosition.Y);
			// The content height starts equal to the viewport. It is replaced further down, once
			// the last frame row's position is known.
			MainPanel.PanelWidth			= MainPanel.Width;
			MainPanel.PanelHeight			= MainPanel.Height;
			MainPanel.HorizontalScroll		= false;
			MainPanel.VerticalScroll		= true;
			MainPanel.ScrollBarVisibility	= ScrollBarVisibility.ScrollingVisible;
			
			// Initialize Title Image
			TitleImageAsset				= new ImageAsset(TitleImagePath);
			Vector2 TitleImageSize		= Utility.GetScaledSize(new Vector2(TitleImageAsset.Width, TitleImageAsset.Height));
			TitleImage					= new ImageBox();
			TitleImage.Image			= TitleImageAsset;
			TitleImage.SetSize( TitleImageSize.X, TitleImageSize.Y);
			// The title is centred horizontally, 50 scaled units from the top.
			TitleImage.SetPosition( (PanelSize.X - TitleImage.Width) * 0.5f, Utility.GetScaledLength(50f) );
			MainPanel.AddChildLast(TitleImage);
			
			// Initialize Prize Frame
			FrameImageAsset				= new ImageAsset(FrameImagePath);
			Vector2 FrameImageSize		= Utility.GetScaledSize(new Vector2(FrameImageAsset.Width, FrameImageAsset.Height));
			float LastFramePositionY	= 0f;
			for( int l = 0; l < FrameLines; l++) {
				ImageBox prizeFrame		= new ImageBox();
				prizeFrame.Image		= FrameImageAsset;
				prizeFrame.SetSize( FrameImageSize.X, FrameImageSize.Y);
				// Row l's top is l*(frame height + scaled 70) + scaled 150. For example, at scale
				// 1 with a 100-pixel frame, row 2 sits at 2*170 + 150 = 490.
				prizeFrame.SetPosition( (PanelSize.X - prizeFrame.Width) * 0.5f, (prizeFrame.Height + Utility.GetScaledLength(FrameMarginBottom)) * l + Utility.GetScaledLength(FrameStartPositionY) );
				MainPanel.AddChildLast(prizeFrame);
				PrizeFrame.Add(prizeFrame);
				// Only the last row is cropped to its left 327 source pixels and narrowed to
				// match. Its Y is kept to place the back button and set the scroll height. Cell
				// widths come from PrizeFrame[0], so this crop doesn't change them.
				if( l == (FrameLines - 1)) {
					prizeFrame.CropArea = new ImageRect(0, 0, 327, FrameImageAsset.Height);
					prizeFrame.Width = Utility.GetScaledLength(327);
					LastFramePositionY = prizeFrame.Y;
				}
			}
			
			// Initialize Back Button
			ButtonImageAsset			= new ImageAsset(AssetCatalog.BackButtonImagePath);					
			Vector2 ButtonImageSize		= Utility.GetScaledSize(new Vector2(ButtonImageAsset.Width, ButtonImageAsset.Height));
			BackButton					= new Button();
			BackButton.Style			= ButtonStyle.Custom;
			BackButton.CustomImage 		= new CustomButtonImageSettings();
			BackButton.CustomImage.BackgroundNormalImage = ButtonImageAsset;
			BackButton.CustomImage.BackgroundPressedImage = ButtonImageAsset;
			BackButton.SetSize( ButtonImageSize.X, ButtonImageSize.Y);
			// The button is right-aligned 50 scaled units from the panel edge. It is placed
			// vertically relative to the bottom of the last frame row.
			BackButton.SetPosition(PanelSize.X - (BackButton.Width + Utility.GetScaledLength(50)), LastFramePositionY + PrizeFrame[0].Height + Utility.GetScaledLength(33f - BackButton.Height));
			BackButton.ButtonAction += HandleBackButtonButtonAction;
			MainPanel.AddChildLast(BackButton);
			
			//Set MainPanel Height
			MainPanel.PanelHeight			= LastFramePositionY + PrizeFrame[0].Height + Utility.GetScaledLength(FrameMarginBottom);
			
			 //Load trophies
			LoadTrophy();
			
			RootWidget.AddChildFirst(MainPanel);
			
			UISystem.SetScene(this);
			
			IsBusy = false;
			
			Game.Instance.HideBusyDialog();
			
			timer.Stop();
		}

		private void HandleBackButtonButtonAction (object sender, TouchEventArgs e)
		{
			// Ignores taps after the first so FinishPrizeList is requested only once. Only
			// Initialize clears the flag again.
			if(IsBusy)
				return;
			
			IsBusy = true;
			
			Game.Instance.FinishPrizeList();
		}
		
		/// <summary>
		/// Must run once, after Initialize. The first loop indexes PrizeFrame up to FrameLines, and
		/// the list is empty after the first call.
		/// </summary>
		public void FinishScene()
		{
			//disposal frame
			for (int l = 0; l < FrameLines; l++) {
				MainPanel.RemoveChild(PrizeFrame[l]);
				PrizeFrame[l].Dispose();
			}
			PrizeFrame.Clear();
			
			//disposal sticker image
			for( int i = 0; i < TrophyImages.Count; i++){
				MainPanel.RemoveChild(TrophyImages[i]);
				TrophyImages[i].Dispose();
			}
			TrophyImages.Clear();
			
			//disposal sticker name label
			for (int i = 0; i < NameLabels.Count; i++) {
				MainPanel.RemoveChild	(NameLabels[i]);
				NameLabels[i].Dispose();
			}
			NameLabels.Clear();
			
			//disposal back button
			MainPanel.RemoveChild(BackButton);
			
			//dispose title image
			MainPanel.RemoveChild(TitleImage);
			RootWidget.RemoveChild(MainPanel);
			TitleImageAsset.UnloadFromCache();
			TitleImageAsset.Dispose();
			
			//dispose all ImageAssets which is not belonged to MainPanel
			FrameImageAsset.UnloadFromCache();
			FrameImageAsset.Dispose();
			ButtonImageAsset.UnloadFromCache();
			ButtonImageAsset.Dispose();
			HandsTrophyImageAsset.UnloadFromCache();
			HandsTrophyImageAsset.Dispose();
			StageTrophyImageAsset.UnloadFromCache();
			StageTrophyImageAsset.Dispose();
			TotalScoreTrophyImageAsset.UnloadFromCache();
			TotalScoreTrophyImageAsset.Dispose();
			StageScoreTrophyImageAsset.UnloadFromCache();
			StageScoreTrophyImageAsset.Dispose();
			
			RootWidget.RemoveChild(MainPanel);
			MainPanel.Dispose();
			// Clears focus before popping back to the previous scene.
			UISystem.FocusActive = false;
			UISystem.PopScene();
		}
		
		//Load and Set Trophy(with new sticker) and name label
		private void LoadTrophy()
		{
			// One sticker sheet is loaded per category. Every sticker ImageBox of that category
			// shares it.
			HandsTrophyImageAsset 		= new ImageAsset(AssetCatalog.StickerImagePath["hands"], true);
			StageTrophyImageAsset 		= new ImageAsset(AssetCatalog.StickerImagePath["stage"], true);
			TotalScoreTrophyImageAsset 	= new ImageAsset(AssetCatalog.StickerImagePath["totalscore"], true);
			StageScoreTrophyImageAsset 	= new ImageAsset(AssetCatalog.StickerImagePath["stagescore"], true);
			int i 						= 0;
			int index 					= 0;
			
			List<int> GettedList 		= new List<int>();
			
			// index counts grid slots. Each earned trophy takes the next slot, whatever its id.
			foreach(KeyValuePair<GameResultContainer.Trophy, DateTime> trophy in Game.Instance.ResultContainer.PlayerTrophies)
			{
				int id 						= (int)trophy.Key;
				ImageBox StickerImage 		= GetStickerByTrophyId(id);
				Vector2 pos					= GetStickerPosition(index, new Vector2(StickerImage.Width, StickerImage.Height));
				StickerImage.SetPosition(pos.X, pos.Y);
				MainPanel.AddChildLast(StickerImage);
				
				PrizeListStickerNameLabel Name = new PrizeListStickerNameLabel(GetLabelPosition(index));
				
				Name.SetLabelText(id);
				MainPanel.AddChildLast(Name);
				
				TrophyImages.Add(StickerImage);
				NameLabels.Add(Name);
				
				// Records earned ids so the loop below gives them no second caption.
				GettedList.Add(id);
				
				index++;
			}
			
			// Unearned ids continue from the next free slot. For example, with 3 earned trophies,
			// the first unearned caption lands in slot 3 (row 0, column 3).
			for (i = 0; i < TrophyCount; i++) 
			{
				if (!GettedList.Contains(i)) 
				{
					PrizeListStickerNameLabel Name			= new PrizeListStickerNameLabel(GetLabelPosition(index));
					Name.SetLabelText(i);
					MainPanel.AddChildLast(Name);
					NameLabels.Add(Name);
					index++;
				}
			}
		}
		
		/// <summary>
		/// Chooses a category by comparing id with the cumulative thresholds, then rebases it to
		/// localId within that category. If the hands threshold were 12, id 14 would become stage
		/// localId 2.
		/// </summary>
		private ImageBox GetStickerByTrophyId(int id)
		{
			string key = "";
			ImageBox image	= new ImageBox();
			int localId = id;
			
			if(id < AssetCatalog.StickerThreshold["hands"])
			{
				key = "hands";
				image.Image = HandsTrophyImageAsset;
			}
			else if(id < AssetCatalog.StickerThreshold["stage"])
			{
				key = "stage";
				image.Image = StageTrophyImageAsset;
				localId -= AssetCatalog.StickerThreshold["hands"];
			}
			else if(id < AssetCatalog.StickerThreshold["totalscore"])
			{
				key = "totalscore";
				image.Image = TotalScoreTrophyImageAsset;
				localId -= AssetCatalog.StickerThreshold["stage"];
			}
			else if(id < AssetCatalog.StickerThreshold["stagescore"])
			{
				key = "stagescore";
				image.Image = StageScoreTrophyImageAsset;
				localId -= AssetCatalog.StickerThreshold["totalscore"];
			}
			
			Vector2 imageSize 	= AssetCatalog.StickerSize[key];
			Vector2 localSize 	= Utility.GetScaledSize(imageSize);
			int index 			= AssetCatalog.StickerIndex[key].Y;
			
			// Each sheet is a vertical strip of StickerIndex[key].Y frames, and the crop row is
			// that count minus (localId + 1). So localId 0 is the bottom frame. With 4 frames,
			// localId 0 crops at y = 3 * frame height.
			image.CropArea		= new ImageRect(0, (int)(imageSize.Y * (index - (localId + 1))), (int)imageSize.X, (int)imageSize.Y);
			image.SetSize(localSize.X, localSize.Y);
			
			return image;
		}
		
		private Vector2 GetStickerPosition(int id, Vector2 size)
		{
			Vector2 FramePos 	= GetFramePosition(id);			
			// One frame image spans five cells, so a cell is a fifth of the uncropped first row's
			// width.
			float frameBlockWidth = PrizeFrame[0].Width/5.0f;
			float frameBlockHeight = PrizeFrame[0].Height;
			
			// The sticker is centred inside its cell.
			float x 			= (frameBlockWidth - size.X) * 0.5f + FramePos.X;
			float y 			= (frameBlockHeight - size.Y) * 0.5f + FramePos.Y;
			
			return new Vector2(x,y);
		}
		
		private Vector2 GetLabelPosition(int id)
		{
			Vector2 FramePos 	= GetFramePosition(id);
			float BlockHeight 	= PrizeFrame[0].Height;
			
			// The label starts at the cell's left edge, directly below the frame row. The label
			// adds its own margins.
			return new Vector2(FramePos.X, FramePos.Y + BlockHeight);
		}
		
		private Vector2 GetFramePosition(int id)
		{
			int line 			= (int)FMath.Floor(id / FrameColumns);
			int index			= id % FrameColumns;
			float frameBlockWidth = PrizeFrame[0].Width/5.0f;
			
			// Slots must stay below FrameColumns * FrameLines (40), or the row lookup goes past
			// the eight frames.
			float x 			= PrizeFrame[line].X + frameBlockWidth * index;
			float y 			= PrizeFrame[line].Y;
			
			return new Vector2(x,y);
		}
		
	}
}
