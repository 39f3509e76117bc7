using System;
using System.Collections.Generic;
using System.Linq;
using ManagedCommon.ViewModel;
using OLB_Workflow.WPF.View;

namespace OLB_Workflow.WPF.Model
{
    /// <summary>
    /// The one model of the plug-in: the host's workflow, its downloaded transactions, and the
    /// callbacks through which the view model refreshes.
    /// </summary>
    public class OlbWorkflowModel : QBBaseViewModel
    {
        private static readonly OlbWorkflowModel _instance = new OlbWorkflowModel();

        private UICtrl_OLBWorkflow _workflow;
        private Action _gridRefreshCallback;
        private Action _gridPartialRefreshCallback;
        private Action<string> _errorCallback;
        private Action<bool> _loadingCallback;

        public static OlbWorkflowModel GetInstance()
        {
            return _instance;
        }

        public List<OlbTransaction> TransactionList { get; private set; } = new List<OlbTransaction>();

        /// <summary>
        /// Kept by the cell editors for the view's key and mouse handlers.
        /// </summary>
        public bool WPFComboBoxOpen { get; set; }
        public bool WinformComboboxEnabled { get; set; }
        public bool WinformComboboxEditing { get; set; }

        public int TotalUnmatchedCount
        {
            get { return TransactionList.Count(x => x.CurrentStatus == OlbTransaction.Status.Unmatched); }
        }

        public int TotalRulesAppliedCount
        {
            get { return TransactionList.Count(x => x.CurrentStatus == OlbTransaction.Status.Renamed); }
        }

        public int TotalAutomatchedCount
        {
            get { return TransactionList.Count(x => x.CurrentStatus == OlbTransaction.Status.Matched); }
        }

        /// <summary>
        /// The host's one call: hands over its workflow and the rows downloaded for its account.
        /// </summary>
        public void LoadTransactions(UICtrl_OLBWorkflow workflow, IEnumerable<OlbTransaction> transactions)
        {
            _workflow = workflow;
            TransactionList = transactions.ToList();
            _gridRefreshCallback?.Invoke();
        }

        public UICtrl_OLBWorkflow GetCurrentWorkflow()
        {
            return _workflow;
        }

        public string GetAccountName()
        {
            return _workflow.AccountName;
        }

        public string GetAccountType()
        {
            return _workflow.AccountType;
        }

        public string GetBankID()
        {
            return _workflow.BankID;
        }

        public bool IsUseClassTrackingPreferenceOn()
        {
            return _workflow.GetPreference("UseClassTracking");
        }

        public void SetGridRefreshCallback(Action callback)
        {
            _gridRefreshCallback = callback;
        }

        public void SetGridPartialRefreshCallback(Action callback)
        {
            _gridPartialRefreshCallback = callback;
        }

        public void SetErrorCallback(Action<string> callback)
        {
            _errorCallback = callback;
        }

        public void SetLoadingCallback(Action<bool> callback)
        {
            _loadingCallback = callback;
        }

        public void SetLoading(bool isLoading)
        {
            _loadingCallback?.Invoke(isLoading);
        }

        /// <summary>
        /// A matched row has its match confirmed; any other row is recorded when it has an account.
        /// Rows done are marked for removal; the others stay and are reported in one error text,
        /// which is empty when every row was done.
        /// </summary>
        public void LaunchAddWorkflow(IEnumerable<OlbTransaction> transactions)
        {
            int withoutAccount = 0;
            foreach (OlbTransaction transaction in transactions)
            {
                if (transaction.CurrentStatus != OlbTransaction.Status.Matched && string.IsNullOrEmpty(transaction.Account))
                {
                    withoutAccount++;
                    continue;
                }
                _workflow.AddTransaction(transaction);
                transaction.MarkedForRemoval = true;
            }
            _errorCallback?.Invoke(withoutAccount == 0 ? string.Empty :
                string.Format("{0} transaction(s) not added: choose an account first.", withoutAccount));
            _gridPartialRefreshCallback?.Invoke();
        }

        public void LaunchDeleteWorkflow(IEnumerable<OlbTransaction> transactions)
        {
            foreach (OlbTransaction transaction in transactions)
            {
                transaction.MarkedForRemoval = true;
            }
            _gridPartialRefreshCallback?.Invoke();
        }

        public void LaunchUnmatchWorkflow(IEnumerable<OlbTransaction> transactions)
        {
            foreach (OlbTransaction transaction in transactions.Where(x => x.CurrentStatus == OlbTransaction.Status.Matched))
            {
                transaction.CurrentStatus = OlbTransaction.Status.Unmatched;
                transaction.UserAction = "Add";
            }
            _gridPartialRefreshCallback?.Invoke();
        }

        public void UpdateTransactions()
        {
            TransactionList.RemoveAll(x => x.MarkedForRemoval);
        }

        /// <summary>
        /// Opens the details window for one row, with the host's panel filled from it.
        /// </summary>
        public void LaunchRowActionAdd(OlbTransaction transaction)
        {
            OlbRHViewHelper.LaunchRHView(_workflow.GetHostedPane(transaction.Payee, transaction.Account), transaction);
        }

        /// <summary>
        /// Takes the panel's payee and account into the row and adds it; true when it was added.
        /// </summary>
        public bool AddToQuickbooksRHS(OlbTransaction transaction)
        {
            transaction.Payee = _workflow.HostedPanePayee;
            transaction.Account = _workflow.HostedPaneAccount;
            LaunchAddWorkflow(new[] { transaction });
            return transaction.MarkedForRemoval;
        }

        public void DoUnmatchQuickbooksRHS(OlbTransaction transaction)
        {
            LaunchUnmatchWorkflow(new[] { transaction });
        }

        public void OpenRegistersCommand()
        {
            _workflow.OpenRegisters();
        }

        /// <summary>
        /// False when no row is edited and not added; else the host's answer to whether to finish later.
        /// </summary>
        public bool DoFinishLaterForWPF()
        {
            return PendingTransactions().Any() && _workflow.AskFinishLater();
        }

        public void ProcessPendingTransactions()
        {
            _workflow.KeepForLater(PendingTransactions().ToList());
        }

        private IEnumerable<OlbTransaction> PendingTransactions()
        {
            return TransactionList.Where(x => x.IsEdited && !x.MarkedForRemoval);
        }
    }
}
