/*
 * Draws a WinForms menu item itself, with a 16x16 icon in a tinted left gutter, its text, a
 * right-aligned localized shortcut, and a check tick. Initialize switches on OwnerDraw and builds
 * the font and brushes, so WinForms calls OnMeasureItem to size the item and then OnDrawItem to
 * paint it. Both methods read the shared font, brushes and icons that the constructors and
 * property setters prepare. Every constructor calls Initialize before setting icons, because the
 * font only exists once DefaultItem has been set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Quabemex.Components
{
	/// <summary>
	/// Enhances the standard menu items by letting you put an image left of the text.
	/// 
	/// Usage:
	/// 
	/// mfiOpenFile = new IconMenuItem("&Open File", new EventHandler(miOpenFile_Click), Properties.Resources.openfile);
	/// 
	/// Icon is 16x16.  
	/// 
	/// </summary>
	public class IconMenuItem:MenuItem
	{
		public const string csFontName = "Tahoma";
		public const int ciFontSize = 8;
		public const int ciIconSize = 16;
		/// <summary>
		/// Added to the measured text width in OnMeasureItem; for example, text measuring 80 pixels
		/// gives an item 130 pixels wide.
		/// </summary>
		public const int ciItemPadding = 50; // allow room for left and right text margins

		public Object Tag = null;
		
		Font fnt;
		Icon iImage;
		Icon iChecked;
		Brush foSelectedBrush;
		Brush foIconBackground;
		Brush foBackgroundBrush;
		Brush foTextColorBrush;
		Pen foBorderPen;
		/// <summary>
		/// The alpha of 40 makes this blue tint mostly transparent, so the highlight fill painted
		/// over the text in OnDrawItem leaves the text readable.
		/// </summary>
		protected Color clIconBackColor = Color.FromArgb(40, 10, 10, 255);
		private Pen foCheckPen = new Pen(Brushes.Black, 2.0F);
		#region Constructors
		public IconMenuItem(string text, System.EventHandler onClick):base(text, onClick)
		{
			Initialize();
		}

		public IconMenuItem(string text, System.EventHandler onClick,Icon icon):base(text, onClick)
		{
			Initialize();
			Icon = icon;
		}
		
		public IconMenuItem(string text, System.EventHandler onClick,Icon icon,Icon checkMark):base(text, onClick)
		{
			Initialize();
			Icon = icon;
			CheckedIcon = checkMark;
		}
		
		public IconMenuItem(string text, System.EventHandler onClick,Icon icon,Icon checkMark, Shortcut shortcut):base(text,onClick)
		{
			Initialize();
			Icon = icon;
			CheckedIcon = checkMark;
			this.Shortcut = shortcut;
			ShowShortcut = true;
		}
		
		public IconMenuItem(MenuMerge mergeType, int mergeOrder, Shortcut shortcut, string text, System.EventHandler onClick, System.EventHandler onPopup, System.EventHandler onSelect, System.Windows.Forms.MenuItem[] items):base(mergeType,  mergeOrder,  shortcut,  text,  onClick, onPopup, onSelect, items) 
		{
			Initialize();
		}
		
		public IconMenuItem(MenuMerge mergeType, int mergeOrder, Shortcut shortcut, string text, Icon icon, System.EventHandler onClick, System.EventHandler onPopup, System.EventHandler onSelect, System.Windows.Forms.MenuItem[] items):base(mergeType, mergeOrder,  shortcut, text, onClick, onPopup, onSelect, items)
		{
			Initialize();
			Icon = icon;
		}
		#endregion Constructors

		//---------------------------
		public Icon Icon {
			get {return iImage;}
			// The icon is copied at 16x16. A null value keeps the previous image, while a failing
			// conversion clears it.
			set {
				try {
					if (value != null) {
						iImage = new Icon(value, ciIconSize, ciIconSize);
					}
				} catch {
					iImage = null;
				}
			}
		}

		//---------------------------
		public Icon CheckedIcon {
			get {return iChecked;}
			// Works like Icon: null is ignored and a failed conversion leaves no check icon.
			set {
					try {
						if (value != null)
						{
							iChecked = new Icon(value, ciIconSize, ciIconSize);
						}
					} catch {
						iChecked = null;
					}
			}
		}
	
		//---------------------------
		/// <summary>
		/// Bold the default menu item.
		/// </summary>
		public new bool DefaultItem {
			get {return base.DefaultItem;}
			// The font is rebuilt on every set, bold for the default item. Initialize relies on
			// this to create the font that drawing and measuring need.
			set {
				base.DefaultItem = value;
				fnt = new Font(csFontName, ciFontSize, value ? FontStyle.Bold : FontStyle.Regular);
			}
		}
		/// <summary>
		/// Draw greyed text if the menu item is disabled.
		/// </summary>
		public new bool Enabled {
			get {return base.Enabled;}
			// Because this hides the base property, the text brush changes only when the property
			// is set through an IconMenuItem reference.
			set {
				base.Enabled = value;
				if (value)
					foTextColorBrush = Brushes.Black;
				else 
					foTextColorBrush = Brushes.Gray;
			}
		}
		//---------------------------
		private void Initialize()
		{
			DefaultItem = false;  // bolds menu item if true
			OwnerDraw = true;  // let us do the drawing
			foSelectedBrush = new SolidBrush(clIconBackColor);
			foIconBackground = new SolidBrush(clIconBackColor);
			foBackgroundBrush = Brushes.White;
			foTextColorBrush = Brushes.Black;
			foBorderPen = Pens.BlueViolet;
		}
	
		//---------------------------
		private string msShortcutToString(Shortcut s)
		{
		// Shortcut enum names join the modifier words, so CtrlShiftS becomes the Ctrl label, a
		// plus, the Shift label, a plus and then S. Each modifier word is replaced by the text
		// Localizer.gsText returns for it.
		string sS, sShortcut = s.ToString();

			if (sShortcut.IndexOf("Ctrl") >= 0)
			{
				sS = Briritor.Data.Localizer.gsText(1, 403, "Ctrl");
				sShortcut = sShortcut.Replace("Ctrl", sS + "+");
			}

			if (sShortcut.IndexOf("Alt") >= 0)
			{
				sS = Briritor.Data.Localizer.gsText(1, 401, "Alt");
				sShortcut = sShortcut.Replace("Alt", sS + "+");
			}

			if (sShortcut.IndexOf("Shift") >= 0)
			{
				sS = Briritor.Data.Localizer.gsText(1, 402, "Shift");
				sShortcut = sShortcut.Replace("Shift", sS + "+");
			}

			return sShortcut;
		}
	
		//---------------------------
		private void mDrawMenuCheck(DrawItemEventArgs e)
		{

			// Two 2-pixel strokes form a tick, from (7,8) down to (10,12) and then up to (14,4),
			// relative to the item's top-left corner.
			e.Graphics.DrawLine(foCheckPen, 
				e.Bounds.X + 7,
				e.Bounds.Y + 8,
				e.Bounds.X + 10,
				e.Bounds.Y + 12 );

			e.Graphics.DrawLine(foCheckPen,
				e.Bounds.X + 10,
				e.Bounds.Y + 12,
				e.Bounds.X + 14,
				e.Bounds.Y + 4);
		}

		//---------------------------
		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			// The paint order matters: background, gutter, icon, text and shortcut come first,
			// then the translucent highlight, then the tick, so each later layer sits on top.
			try
			{
				e.Graphics.FillRectangle(foBackgroundBrush,
					e.Bounds.X,
					e.Bounds.Y,
					e.Bounds.Width + 1,
					e.Bounds.Height + 1);

				e.Graphics.FillRectangle(foIconBackground, // Das Bild-Sizer des Menüs
					e.Bounds.X,
					e.Bounds.Y,
					20,
					e.Bounds.Height + 1);

				// A "-" item is a separator, drawn as a tinted band right of the 20-pixel gutter
				// and inset 2 pixels at the top.
				if (Text == "-")
					e.Graphics.FillRectangle(foIconBackground, e.Bounds.X+20, e.Bounds.Y+2, e.Bounds.Width - 20, e.Bounds.Height -2);
				else
				{
				// draw icon in left gutter
					Rectangle oBound = new Rectangle(e.Bounds.X +2,
						e.Bounds.Y + 1,
						ciIconSize,
						ciIconSize);

					if (iImage != null)
					{
						if((e.State & DrawItemState.Disabled) == DrawItemState.Disabled)
						{
							// Disabled items show a greyed bitmap of the icon rather than the icon
							// itself.
							ControlPaint.DrawImageDisabled(e.Graphics, iImage.ToBitmap(), oBound.X , oBound.Y, ControlPaint.ContrastControlDark );
						}
						else
						{
							e.Graphics.DrawIcon(iImage, oBound); 
						}
					}

					// The check icon is drawn unscaled over the same 16x16 slot, on top of any
					// item icon.
					if (base.Checked && iChecked != null)
						e.Graphics.DrawIconUnstretched(iChecked, oBound);
					
					// draw text on top of background color
					e.Graphics.DrawString(Text,
						fnt,
						foTextColorBrush,
						e.Bounds.X + ciIconSize + 6,
						e.Bounds.Y + 2);
                    
                    
                //	draw shortcut if present
				//	the width of the string is used to determine the position of the shortcut
				//	for right flush indenting
					if (ShowShortcut && Shortcut != Shortcut.None)
					{
						string sShortcut = msShortcutToString(Shortcut);
						// The measured width places the shortcut flush right with a 5-pixel
						// margin.
						int	iLength = Convert.ToInt32(e.Graphics.MeasureString(sShortcut, fnt).Width);
						e.Graphics.DrawString(sShortcut,
							fnt,
							foTextColorBrush,
							e.Bounds.Right - iLength - 5, e.Bounds.Y + 2);
					}

				// color highlight rectangle
					if((e.State & DrawItemState.Selected) == DrawItemState.Selected && (e.State & DrawItemState.Disabled) == 0)
					{
					// fill highlight rectangle
						e.Graphics.FillRectangle(foSelectedBrush, e.Bounds);

					// draw border on highlight rectangle
					e.Graphics.DrawRectangle(foBorderPen,
						e.Bounds.X,
						e.Bounds.Y,
						e.Bounds.Width - 1,
						e.Bounds.Height - 1);
					}

					// draws the check mark that shows the choice of menu
					if((e.State & DrawItemState.Checked) == DrawItemState.Checked)
					{
						// This tick is drawn after the highlight so a selected, checked item still
						// shows it.
						mDrawMenuCheck(e);
					}

				}  // else			
			}
			catch (Exception ex)
			{
				// Painting errors are only traced, so a failure leaves a partly drawn item instead
				// of stopping the menu.
				System.Diagnostics.Trace.WriteLine(ex.ToString(), "IconMenuItem (" + this.Text +  "): Drawing ");
			}
		}
	
		//---------------------------
		private string msAppendShortcut()
		{
		// The shortcut is appended with no separator; the result is used only to measure the
		// item's width.
		string	sShortcut = base.Text;
			if (ShowShortcut && Shortcut != Shortcut.None)
					sShortcut += msShortcutToString(Shortcut);

			return sShortcut;
		}

		//---------------------------
		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
		
			base.OnMeasureItem (e);

			try
			{
				// Separators get a fixed height of 4, and other items get a height of 18 so the
				// 16-pixel icon fits at a 1-pixel offset.
				if (base.Text == "-") // spacer
					e.ItemHeight = 4;
				else
				{
					e.ItemWidth = Convert.ToInt32(e.Graphics.MeasureString(msAppendShortcut(), fnt).Width) + ciItemPadding;
					e.ItemHeight = 18;
				}

			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex.ToString(), "IconMenuItem (" + this.Text + "): Measuring ");
			}
		}
	}			
}
