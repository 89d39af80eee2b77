/*
 * Provides selector building blocks: a panel holding a drop-down list with an optional picture,
 * and an owner-drawn combo box that draws an image from an ImageList before each item's text.
 * SelectorPanel chooses the owner-drawn ComboBoxEx when icons are requested. That combo expects
 * ComboBoxExItem entries, which carry display text, an image index and optionally the ParamItemSel
 * they came from.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Quabemex;

namespace Devices {
	public class SelectorPanel : Panel {
		public ComboBox oCombo = null;
		public PictureBox oPicture = null;

		/// <summary>
		/// The combo first spans the full panel width. With a right-aligned picture, oImagePosition
		/// is ignored: the picture sits at the top right and the combo is narrowed by the picture
		/// width plus a 4-pixel gap. For example, panel 200 and image 32 put the picture at x=168
		/// with a combo 164 wide. The panel grows taller if needed to contain the picture.
		/// </summary>
		public SelectorPanel(bool bHasPicture, Size oPanelSize, 
				Size oImageSize, Point oImagePosition, bool bSelectionIcon, bool bAlignRight) {
			this.Width = oPanelSize.Width;
			this.Height = oPanelSize.Height;

			if (bSelectionIcon) oCombo = new ComboBoxEx();
			else oCombo = new ComboBox();
			this.Controls.Add(oCombo);
			oCombo.Width = this.Width;
			oCombo.DropDownStyle = ComboBoxStyle.DropDownList;

			if (bHasPicture) {
				oPicture = new PictureBox();
				oPicture.Width = oImageSize.Width;
				oPicture.Height = oImageSize.Height;
				if (bAlignRight) {
					oPicture.Location = new Point(this.Width - oPicture.Width, 0);
					oCombo.Width = this.Width - oPicture.Width - 4;
				}
				else {
					oPicture.Left = oImagePosition.X;
					oPicture.Top = oImagePosition.Y;
				}
				if (this.Height < oPicture.Height + oPicture.Top)
					this.Height = oPicture.Height + oPicture.Top;

				this.Controls.Add(oPicture);

				oCombo.Dock = System.Windows.Forms.DockStyle.None;
				oCombo.Location = new Point(0, 0);
			}
		}
	}

	#region ComboBoxExItem
	/// <summary>
	/// Image index -1 means the item has no image. ToString returns the text, so a plain ComboBox
	/// and the draw fallback show it.
	/// </summary>
	internal class ComboBoxExItem {
		private ParamItemSel foItem;
		private string		fsText;
		private int			fiImageIndex;
		
		public string psText {
			get {return fsText;} 
			set {fsText = value;}
		}

		public int piImageIndex {
			get {return fiImageIndex;} 
			set {fiImageIndex = value;}
		}

		public ParamItemSel poItem {
			get {return foItem;}
			set {foItem = value;}
		}

		public ComboBoxExItem() : this("") {
		}
		public ComboBoxExItem(string text) : this(text,-1) {
		}
		public ComboBoxExItem(string sText, int iImageIndex) {
			fsText = sText;
			fiImageIndex = iImageIndex;
		}
		/// <summary>
		/// The display text is copied from the item's sText when the item is created.
		/// </summary>
		public ComboBoxExItem(ParamItemSel oItem, int iImageIndex) {
			foItem = oItem;
			fsText = oItem.sText;
			fiImageIndex = iImageIndex;
		}
		public override string ToString() {
			return fsText;
		}
	}
	#endregion

	#region ComboBoxEx
	public class ComboBoxEx : ComboBox {

		private ImageList foImageList;

		public ImageList poImageList {
			get {return foImageList;}
			set {foImageList = value;}
		}

		public ComboBoxEx() {
			this.DrawMode = DrawMode.OwnerDrawFixed;
		}


		/// <summary>
		/// With no ImageList, only text is drawn, greyed when the control is disabled. Otherwise
		/// the image is drawn at the left edge and the text is shifted by the image width. Any
		/// exception falls back to the item's ToString, or to the control's Text when the index is
		/// -1. base.OnDrawItem, which raises DrawItem, is reached only after the image path or the
		/// fallback, not after the text-only return.
		/// </summary>
		protected override void OnDrawItem(DrawItemEventArgs ea) {			
			ea.DrawBackground();
			ea.DrawFocusRectangle();

			Rectangle r = ea.Bounds;
			try {
				ComboBoxExItem oItem = (ComboBoxExItem)Items[ea.Index];

				if (foImageList==null) {
					if (this.Enabled)
						ea.Graphics.DrawString(oItem.psText, ea.Font, 
								new SolidBrush(ea.ForeColor), r.Left + 2, r.Top);
					else
						ea.Graphics.DrawString(oItem.psText, ea.Font, 
							SystemBrushes.Control, r.Left + 2, r.Top);

					return;
				}
				
				if (oItem.piImageIndex!=-1) {
					foImageList.Draw(ea.Graphics, r.Left,
						r.Top, oItem.piImageIndex);
					ea.Graphics.DrawString(oItem.psText, ea.Font, new SolidBrush(ea.ForeColor), r.Left + foImageList.ImageSize.Width, r.Top);
				}
				else ea.Graphics.DrawString(oItem.psText, ea.Font, new SolidBrush(ea.ForeColor),r.Left,r.Top);
			}
			catch {
				if (ea.Index != -1)
					ea.Graphics.DrawString(Items[ea.Index].ToString(), ea.Font, 
							new SolidBrush(ea.ForeColor), r.Left, r.Top);
				else
					ea.Graphics.DrawString(Text, ea.Font, new SolidBrush(ea.ForeColor), 
							r.Left, r.Top);
			}

			base.OnDrawItem(ea);
		}
	}
	#endregion
}
