/*
 * Builds a yes/no confirmation dialog with a bold heading label, a smaller note label and two
 * buttons, all in white system font. The constructor creates and lays out the children through
 * InitializeWidget in horizontal orientation and fills their text from UIStringTable for the
 * current language. It then may swap the two buttons' X positions to follow the system yes/no
 * order, and gives ButtonYes the initial focus.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.UI;

namespace net.calverex.packetqueen
{
	public class ConfirmDialog : Sce.PlayStation.HighLevel.UI.Dialog
	{
		private Sce.PlayStation.HighLevel.UI.Label Label_1;
		public Sce.PlayStation.HighLevel.UI.Button ButtonYes;
		public Sce.PlayStation.HighLevel.UI.Button ButtonNo;
		private Sce.PlayStation.HighLevel.UI.Label Label_2;
		/// <summary>
		/// Last orientation passed to SetWidgetLayout; onShowing and onShown switch on it.
		/// </summary>
		private Sce.PlayStation.HighLevel.UI.LayoutOrientation _currentLayoutOrientation;

		private void InitializeWidget() 
		{
			// The parameterless form, used by the constructor, always starts in horizontal layout.
			InitializeWidget(Sce.PlayStation.HighLevel.UI.LayoutOrientation.Horizontal);
		}

		/// <summary>
		/// Widgets must be created before SetWidgetLayout and UpdateLanguage run, because both
		/// dereference the four fields without null checks.
		/// </summary>
		private void InitializeWidget(Sce.PlayStation.HighLevel.UI.LayoutOrientation orientation) 
		{
			// Create all widgets
			this.Label_1 = new Sce.PlayStation.HighLevel.UI.Label();
			this.Label_1.Name = "Label_1";
			this.ButtonYes = new Sce.PlayStation.HighLevel.UI.Button();
			this.ButtonYes.Name = "ButtonYes";
			this.ButtonNo = new Sce.PlayStation.HighLevel.UI.Button();
			this.ButtonNo.Name = "ButtonNo";
			this.Label_2 = new Sce.PlayStation.HighLevel.UI.Label();
			this.Label_2.Name = "Label_2";
			
			// Initialize Label_1
			this.Label_1.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(1f, 1f, 1f, 1f);
			// The heading uses 32-point bold; the buttons and the note use 25-point regular.
			this.Label_1.Font = new Sce.PlayStation.HighLevel.UI.UIFont(Sce.PlayStation.Core.Imaging.FontAlias.System, 32.0f, Sce.PlayStation.Core.Imaging.FontStyle.Bold);
			// Character line breaks let text without spaces, such as the Japanese strings in
			// UIStringTable, wrap at any character.
			this.Label_1.LineBreak = Sce.PlayStation.HighLevel.UI.LineBreak.Character;
			
			// Initialize ButtonYes
			this.ButtonYes.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(1f, 1f, 1f, 1f);
			this.ButtonYes.TextFont = new Sce.PlayStation.HighLevel.UI.UIFont(Sce.PlayStation.Core.Imaging.FontAlias.System, 25.0f, Sce.PlayStation.Core.Imaging.FontStyle.Regular);
			
			// Initialize ButtonNo
			this.ButtonNo.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(1f, 1f, 1f, 1f);
			this.ButtonNo.TextFont = new Sce.PlayStation.HighLevel.UI.UIFont(Sce.PlayStation.Core.Imaging.FontAlias.System, 25.0f, Sce.PlayStation.Core.Imaging.FontStyle.Regular);
			
			// Initialize Label_2
			this.Label_2.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(1f, 1f, 1f, 1f);
			this.Label_2.Font = new Sce.PlayStation.HighLevel.UI.UIFont(Sce.PlayStation.Core.Imaging.FontAlias.System, 25.0f, Sce.PlayStation.Core.Imaging.FontStyle.Regular);
			this.Label_2.LineBreak = Sce.PlayStation.HighLevel.UI.LineBreak.Character;
			
			// Add Widgets
			this.AddChildLast(this.Label_1);
			this.AddChildLast(this.ButtonYes);
			this.AddChildLast(this.ButtonNo);
			this.AddChildLast(this.Label_2);
			
			// Set Dialog effect
			this.ShowEffect = new Sce.PlayStation.HighLevel.UI.BunjeeJumpEffect();
			this.HideEffect = new Sce.PlayStation.HighLevel.UI.TiltDropEffect();
			
			// Set default layout
			this.SetWidgetLayout(orientation);
			
			// Update language
			this.UpdateLanguage();
		}

		/// <summary>
		/// Places every child at fixed pixel coordinates for the given orientation: a 544 by 960
		/// dialog for Vertical and 560 by 320 for any other value. It also makes all children
		/// visible. It writes X directly, so a call made after construction puts ButtonYes back at
		/// 40 and ButtonNo at 306 in horizontal layout, undoing any swap the constructor did.
		/// </summary>
		public void SetWidgetLayout(Sce.PlayStation.HighLevel.UI.LayoutOrientation orientation) {
			if(orientation == Sce.PlayStation.HighLevel.UI.LayoutOrientation.Vertical) {
				// Update Dialog
				this.SetPosition(0, 0);
				this.SetSize(544, 960);
				this.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
				// Update Label_1
				this.Label_1.SetPosition(102, 125);
				this.Label_1.SetSize(214, 36);
				this.Label_1.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
				this.Label_1.Visible = true;
				// Update ButtonYes
				this.ButtonYes.SetPosition(102, 358);
				this.ButtonYes.SetSize(214, 56);
				this.ButtonYes.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
				this.ButtonYes.Visible = true;
				// Update ButtonNo
				this.ButtonNo.SetPosition(477, 358);
				this.ButtonNo.SetSize(214, 56);
				this.ButtonNo.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
				this.ButtonNo.Visible = true;
				// Update Label_2
				this.Label_2.SetPosition(-24, 134);
				this.Label_2.SetSize(214, 36);
				this.Label_2.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
				this.Label_2.Visible = true;
			} else { // Horizontal
				// Update Dialog
				this.SetPosition(0, 0);
				this.SetSize(560, 320);
				this.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
				// Update Label_1
				this.Label_1.SetPosition(40, 60);
				this.Label_1.SetSize(480, 36);
				this.Label_1.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
				this.Label_1.Visible = true;
				// Update ButtonYes
				this.ButtonYes.SetPosition(40, 204);
				this.ButtonYes.SetSize(214, 56);
				this.ButtonYes.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
				this.ButtonYes.Visible = true;
				// Update ButtonNo
				this.ButtonNo.SetPosition(306, 204);
				this.ButtonNo.SetSize(214, 56);
				this.ButtonNo.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
				this.ButtonNo.Visible = true;
				// Update Label_2
				this.Label_2.SetPosition(40, 115);
				this.Label_2.SetSize(480, 36);
				this.Label_2.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
				this.Label_2.Visible = true;
			} 
			// Recorded after the positions are set, so the field names the layout now shown.
			this._currentLayoutOrientation = orientation;
		}

		/// <summary>
		/// Rereads all four texts from UIStringTable; after UIStringTable.UILanguage changes this
		/// must be called again, since each widget keeps the string assigned here until then.
		/// </summary>
		public void UpdateLanguage() 
		{
			Label_1.Text = UIStringTable.Get(UIStringID.CONFIRM);
			ButtonYes.Text = UIStringTable.Get(UIStringID.YES);
			ButtonNo.Text = UIStringTable.Get(UIStringID.NO);
			Label_2.Text = UIStringTable.Get(UIStringID.NOTICE);
		}

		void onShowing(object sender, EventArgs e)
		{
			switch (this._currentLayoutOrientation) {
			}
		}

		void onShown(object sender, EventArgs e)
		{
			switch (this._currentLayoutOrientation) {
			}
		}

		public ConfirmDialog():base(null,null)
		{
			this.InitializeWidget();
			// Under horizontal system yes/no layout the buttons trade X positions: with the
			// default layout ButtonYes moves from 40 to 306 and ButtonNo from 306 to 40. Their Y
			// and sizes are equal, so only X needs swapping.
			if (Sce.PlayStation.Core.Environment.SystemParameters.YesNoLayout==Sce.PlayStation.Core.Environment.YesNoLayout.Horizontal) {
				float tempButtonX = this.ButtonYes.X;
				this.ButtonYes.X = this.ButtonNo.X;
				this.ButtonNo.X = tempButtonX;
			}
			// Focus goes to ButtonYes wherever the swap placed it.
			this.DefaultFocusWidget = this.ButtonYes;
		}
	}
}
