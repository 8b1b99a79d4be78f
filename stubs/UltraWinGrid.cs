// Stand-in for the Infragistics UltraWinGrid (a commercial grid that no registry here serves):
// a DataGridView that shows the rows of the DataTable bound to it and answers Rows, ActiveRow,
// Cells and the hit test from them. The band, column, appearance and Override settings are kept
// as plain fields; the grid is read-only and selects one whole row, as frmVPNConns sets it.
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Infragistics.Win
{
	public enum DefaultableBoolean { Default, True, False }

	public class Appearance
	{
		public Color BackColor;
		public Color ForeColor;
	}

	public class UIElement
	{
		internal UltraWinGrid.UltraGrid Grid;
		/// <summary>The row under the element, or null.</summary>
		public object SelectableItem;

		public UIElement ElementFromPoint(Point point)
		{
			return new UIElement { Grid = Grid, SelectableItem = Grid.RowAt(point) };
		}
	}
}

namespace Infragistics.Win.UltraWinGrid
{
	public enum SelectType { Default, None, Single, Extended }
	public enum CellClickAction { Default, RowSelect }
	public enum Activation { AllowEdit, ActivateOnly }
	public enum AllowColMoving { Default, NotAllowed }
	public enum AllowColSizing { Default, None }
	public enum AllowColSwapping { Default, NotAllowed }
	public enum FixedRowIndicator { Default, None }
	public enum RowSizing { Default, Fixed }

	public class ColumnHeader
	{
		public int VisiblePosition;
	}

	public class UltraGridColumn
	{
		public bool AutoEdit;
		public Activation CellActivation;
		public ColumnHeader Header = new ColumnHeader();
		public int Width;

		public UltraGridColumn(string key)
		{
		}
	}

	public class UltraGridBand
	{
		public ArrayList Columns = new ArrayList();

		public UltraGridBand(string key, int parentIndex)
		{
		}
	}

	public class UltraGridOverride
	{
		public AllowColMoving AllowColMoving;
		public AllowColSizing AllowColSizing;
		public AllowColSwapping AllowColSwapping;
		public DefaultableBoolean AllowRowFiltering;
		public int CellPadding;
		public CellClickAction CellClickAction;
		public FixedRowIndicator FixedRowIndicator;
		public DefaultableBoolean RowSelectors;
		public RowSizing RowSizing;
		public Appearance SelectedRowAppearance = new Appearance();
		public SelectType SelectTypeCell;
		public SelectType SelectTypeCol;
		public SelectType SelectTypeGroupByRow;
		public SelectType SelectTypeRow;
	}

	public class UltraGridLayout
	{
		public ArrayList BandsSerializer = new ArrayList();
		public int MaxRowScrollRegions;
		public UltraGridOverride Override = new UltraGridOverride();
		public UIElement UIElement;
	}

	public class UltraGridCell
	{
		public object Value;
		/// <summary>The value in the bound DataRow.</summary>
		public object OriginalValue;
	}

	public class UltraGridRow
	{
		readonly DataGridViewRow row;

		internal UltraGridRow(DataGridViewRow row)
		{
			this.row = row;
		}

		public bool Selected
		{
			get { return row.Selected; }
			set { row.Selected = value; }
		}

		public Dictionary<string, UltraGridCell> Cells
		{
			get
			{
				DataRow bound = ((DataRowView)row.DataBoundItem).Row;
				return row.Cells.Cast<DataGridViewCell>().ToDictionary(cell => cell.OwningColumn.DataPropertyName,
					cell => new UltraGridCell { Value = cell.Value, OriginalValue = bound[cell.OwningColumn.DataPropertyName] });
			}
		}
	}

	public class UltraGrid : DataGridView
	{
		public UltraGridLayout DisplayLayout = new UltraGridLayout();

		public UltraGrid()
		{
			DisplayLayout.UIElement = new UIElement { Grid = this };
			AllowUserToAddRows = false;
			ReadOnly = true;
			RowHeadersVisible = false;
			MultiSelect = false;
			SelectionMode = DataGridViewSelectionMode.FullRowSelect;
		}

		public new List<UltraGridRow> Rows
		{
			get { return base.Rows.Cast<DataGridViewRow>().Select(row => new UltraGridRow(row)).ToList(); }
		}

		/// <summary>The row that the user clicked last (the first row until then).</summary>
		public UltraGridRow ActiveRow
		{
			get { return CurrentRow == null ? null : new UltraGridRow(CurrentRow); }
		}

		internal UltraGridRow RowAt(Point point)
		{
			int index = HitTest(point.X, point.Y).RowIndex;
			return index < 0 ? null : new UltraGridRow(base.Rows[index]);
		}
	}
}
