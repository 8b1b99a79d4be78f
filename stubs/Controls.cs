// Stand-in for the host's GUI control library (not to be had here): plain Windows Forms
// controls under the names that the plug-in's forms use.
using System.Drawing;
using System.Windows.Forms;

namespace MelsatiaGUILib
{
	/// <summary>The host draws its dialogs with round corners; here a plain form.</summary>
	public class RoundForm : Form
	{
	}
}

namespace CyreZo
{
	/// <summary>An image button; here a button that shows its Caption as its text.</summary>
	public class ImgButton : Button
	{
		public string Caption
		{
			get { return Text; }
			set { Text = value; }
		}
		public bool CaptionAlignment;
		public bool CaptionAtBottom;
		public Image ImageOff;
		public Image ImageOn;
		public bool ShowFocusRect;
	}

	/// <summary>A panel with a header caption.</summary>
	public class flexInfoArcCaption : Panel
	{
		public Image HeaderCaptionImage;
		public string HeaderCaptionText;
	}

	public class ZMAdvanceDataGrid : Infragistics.Win.UltraWinGrid.UltraGrid
	{
	}

	public class ZMContextMenu : ContextMenu
	{
	}
}
