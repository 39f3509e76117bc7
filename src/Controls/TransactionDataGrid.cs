using System.Collections;
using System.Windows.Controls;

namespace OLB_Workflow.WPF.Controls
{
    /// <summary>
    /// The transaction grid: a new list of rows asks the view to reset the selection.
    /// </summary>
    public class TransactionDataGrid : DataGrid
    {
        public bool IsResetSelectionRequired { get; set; }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            IsResetSelectionRequired = true;
        }
    }
}
