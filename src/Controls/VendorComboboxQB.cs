using System;
using OLB_Workflow.WPF.Model;
using OLBUICustomControlLibrary.WPF.Controls;

namespace OLB_Workflow.WPF.Controls
{
    /// <summary>
    /// The payee editor: lists the host's payee names and tells the model while it is dropped down.
    /// </summary>
    public class VendorComboboxQB : WPFQuickFillComboPayee
    {
        public VendorComboboxQB()
        {
            ItemsSource = OlbWorkflowModel.GetInstance().GetCurrentWorkflow().PayeeNames;
        }

        protected override void OnDropDownOpened(EventArgs e)
        {
            OlbWorkflowModel.GetInstance().WPFComboBoxOpen = true;
            base.OnDropDownOpened(e);
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            OlbWorkflowModel.GetInstance().WPFComboBoxOpen = false;
            base.OnDropDownClosed(e);
        }
    }
}
