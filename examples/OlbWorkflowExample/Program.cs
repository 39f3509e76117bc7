using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using OLB_Workflow.WPF.Model;
using OLB_Workflow.WPF.View;

namespace OlbWorkflowExample
{
    /// <summary>
    /// Does the host's part: a window with the transaction list of one bank account.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            UICtrl_OLBWorkflow workflow = new UICtrl_OLBWorkflow("Business Checking", "Bank", "123");
            workflow.Preferences["UseEnterAsTab"] = true;
            workflow.Preferences["UseClassTracking"] = true;
            workflow.Accounts.AddRange(new[] { "Office Supplies", "Rent", "Sales", "Utilities" });
            workflow.Classes.AddRange(new[] { "East", "West" });
            workflow.PayeeNames.AddRange(new[] { "City Power", "Corner Store", "Landlord Ltd", "Paper Co" });

            OlbTransaction[] rows =
            {
                new OlbTransaction(OlbTransaction.Status.Unmatched, "CITY POWER 0042", null)
                    { Date = new DateTime(2026, 11, 2), TransactionType = UIData.strTransactionTypeCheck, Payment = 120.50m, Memo = "Check 1042" },
                new OlbTransaction(OlbTransaction.Status.Unmatched, "CORNER STORE", null)
                    { Date = new DateTime(2026, 11, 5), TransactionType = UIData.strTransactionTypeCreditCard, Payment = 23.99m, Memo = "Card purchase" },
                new OlbTransaction(OlbTransaction.Status.Renamed, "Paper Co", "Office Supplies")
                    { Date = new DateTime(2026, 11, 9), TransactionType = UIData.strTransactionTypeCheck, Payment = 310.00m, Memo = "Check 1043" },
                new OlbTransaction(OlbTransaction.Status.Renamed, "Customer deposit", "Sales")
                    { Date = new DateTime(2026, 11, 12), TransactionType = UIData.strTransactionTypeDeposit, Deposit = 1500.00m, Memo = "Mobile deposit" },
                new OlbTransaction(OlbTransaction.Status.Matched, "Landlord Ltd", "Rent")
                    { Date = new DateTime(2026, 11, 15), TransactionType = UIData.strTransactionTypeTransfer, Payment = 900.00m, Memo = "Transfer out" },
                new OlbTransaction(OlbTransaction.Status.Matched, "Card refund", "Office Supplies")
                    { Date = new DateTime(2026, 11, 20), TransactionType = UIData.strTransactionTypeCreditCardCredit, Deposit = 15.00m, Memo = "Refund" },
                new OlbTransaction(OlbTransaction.Status.Unmatched, "Bank adjustment", null)
                    { Date = new DateTime(2026, 11, 30), TransactionType = UIData.strTransactionTypeGENJRNL, Deposit = 2.10m, Memo = "Interest" },
            };

            Window window = new Window { Title = "Bank feed", Width = 1100, Height = 600 };
            OlbWorkflowView view = new OlbWorkflowView(new WindowInteropHelper(window).EnsureHandle());
            window.Content = view;
            // Handed over once the view has loaded and opened its loading popup; the refresh closes it.
            view.Loaded += (sender, e) => view.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                new Action(() => OlbWorkflowModel.GetInstance().LoadTransactions(workflow, rows)));
            window.Closing += (sender, e) => view.DoCloseQBFormTransactionList();
            new Application().Run(window);
        }
    }
}
