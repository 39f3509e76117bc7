using System.Windows.Controls;

namespace OLB_Workflow.WPF.Controls
{
    /// <summary>
    /// The account, its transaction count and its bank above the list; the DataContext is the list's view model.
    /// </summary>
    public partial class TxnlistToolbar : UserControl
    {
        public TxnlistToolbar()
        {
            InitializeComponent();
        }
    }
}
