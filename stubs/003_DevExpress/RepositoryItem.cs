// Stands in for the editor framework's repository item: an editor's properties.
using DevExpress.XtraPrinting;

namespace DevExpress.XtraEditors.Repository {
	public class RepositoryItem {
		int updateCount;
		int bestFitWidth;
		/// <summary>
		/// The editor repainted when a property changes; null for an item outside an editor.
		/// </summary>
		internal BaseEdit OwnerEdit { get; set; }
		/// <summary>
		/// An item type hides this to run its registration; the base item registers nothing.
		/// </summary>
		public static void Register() { }
		public virtual string EditorTypeName { get { return string.Empty; } }
		public virtual bool AutoHeight { get { return true; } }
		public virtual bool Editable { get { return true; } }
		public int BestFitWidth {
			get { return bestFitWidth; }
			set {
				if(bestFitWidth == value) return;
				bestFitWidth = value;
				OnPropertiesChanged();
			}
		}
		public virtual void Assign(RepositoryItem item) {
			BeginUpdate();
			try {
				BestFitWidth = item.BestFitWidth;
			}
			finally {
				EndUpdate();
			}
		}
		#region Updates
		public void BeginUpdate() {
			updateCount++;
		}
		/// <summary>
		/// Ends one BeginUpdate; the last one raises a single change.
		/// </summary>
		public void EndUpdate() {
			if(--updateCount == 0) OnPropertiesChanged();
		}
		protected void OnPropertiesChanged() {
			if(updateCount > 0 || OwnerEdit == null) return;
			OwnerEdit.Invalidate();
		}
		#endregion
		#region Printing
		/// <summary>
		/// The brick that prints the value; the base item prints nothing.
		/// </summary>
		public virtual IVisualBrick GetBrick(PrintCellHelperInfo info) {
			return null;
		}
		/// <summary>
		/// Sets what every brick takes from the cell: the value's text as the hint.
		/// </summary>
		protected void SetCommonBrickProperties(IVisualBrick brick, PrintCellHelperInfo info) {
			brick.Hint = System.Convert.ToString(info.EditValue);
		}
		#endregion
	}
}
