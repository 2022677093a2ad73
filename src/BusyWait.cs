/*
 * Shows a modal dialog whose only content is a centered "Please Wait..." label drawn over a fully
 * transparent custom background. The parameterless constructor gives the base Dialog null show and
 * hide effects and builds the widget in the horizontal layout. SetWidgetLayout sizes the dialog
 * and label for an orientation and records it, and the onShowing and onShown handlers branch on
 * that recorded value.
 */
using System;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;


namespace net.calverex.packetqueen
{
	public class BusyWait : Dialog
	{		
		private Label Label_1;
		private LayoutOrientation _currentLayoutOrientation;
		
		// example: InitializeWidget(LayoutOrientation.Vertical);
		private void InitializeWidget()
		{
			// The parameterless overload always builds the layout that SetWidgetLayout handles in
			// its default branch.
			InitializeWidget(LayoutOrientation.Horizontal);
		}
							
		private void InitializeWidget(LayoutOrientation orientation)
		{
			
			// Dialog : BusyWait
			
			// Label_1
			this.Label_1 					= new global::Sce.PlayStation.HighLevel.UI.Label();
			this.Label_1.Name 				= "Label_1";
			this.Label_1.TextColor			= new global::Sce.PlayStation.HighLevel.UI.UIColor(((float)(0.6745098f)), ((float)(0.9568628f)), ((float)(1f)), ((float)(1f)));
			this.Label_1.Font 				= new global::Sce.PlayStation.HighLevel.UI.UIFont(global::Sce.PlayStation.Core.Imaging.FontAlias.System, 20, global::Sce.PlayStation.Core.Imaging.FontStyle.Regular);
			this.Label_1.LineBreak 			= global::Sce.PlayStation.HighLevel.UI.LineBreak.Character;
			this.Label_1.HorizontalAlignment 		= global::Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Center;
							
			// A null background image and a colour with zero alpha leave nothing visible behind
			// the label.
			this.BackgroundStyle 			= global::Sce.PlayStation.HighLevel.UI.DialogBackgroundStyle.Custom;
			this.CustomBackgroundImage 		= ((ImageAsset)(null));
			this.CustomBackgroundNinePatchMargin = new global::Sce.PlayStation.HighLevel.UI.NinePatchMargin(34, 34, 34, 34);
			this.CustomBackgroundColor 		= new global::Sce.PlayStation.HighLevel.UI.UIColor(((float)(0f)), ((float)(0f)), ((float)(0f)), ((float)(0f)));
			this.AddChildLast(this.Label_1);
												
			// Apply Orientation
			this.SetWidgetLayout(orientation);
			// This runs after the layout is applied. It sets fixed English text whatever the
			// system locale.
			UpdateLanguage();
		}
		public void SetWidgetLayout(LayoutOrientation orientation)
		{			
			// Vertical gives a 240x480 dialog with the label shifted 6 pixels left. Every other
			// orientation gives a 208x108 box with the label filling its full width. These are raw
			// pixel values and are not passed through any screen scaling.
			switch(orientation)
			{
				case LayoutOrientation.Vertical:
					this.SetPosition(0, 0);
					this.SetSize(240, 480);
					this.Anchors = Anchors.None;
					Label_1.SetPosition(-6, 35);
					Label_1.SetSize(214, 36);
					Label_1.Anchors	= Anchors.None;
					Label_1.Visible = true;
										
					break;
				default:
					this.SetPosition(0, 0);
					this.SetSize(208, 108);
					this.Anchors = Anchors.None;
					Label_1.SetPosition(0, 35);
					Label_1.SetSize(208, 36);
					Label_1.Anchors	= Anchors.None;
					Label_1.Visible = true;
					break;
			}
			// Stored so the show handlers can branch on the layout that was last applied.
			this._currentLayoutOrientation = orientation;
		}
		public void UpdateLanguage()
		{
			Label_1.Text = "Please Wait...";
		}
		private void onShowing(System.Object sender, System.EventArgs e)
		{
			switch(_currentLayoutOrientation)
			{
				case LayoutOrientation.Vertical:
																			
					break;
				default:
																														break;
			}
		}
		private void onShown(System.Object sender, System.EventArgs e)
		{
			switch(_currentLayoutOrientation)
			{
				case LayoutOrientation.Vertical:										
					break;
				default:
											break;
			}
		}
		public BusyWait() : 
				base((Effect)null, (Effect)null)
		{
			// Initialize the Widget
			InitializeWidget();
		}
	}
}
