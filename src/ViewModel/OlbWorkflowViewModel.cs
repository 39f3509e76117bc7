/*
 * Holds the state behind the online banking transaction grid. It copies the model's
 * TransactionList into AllTransactions, filtered by status, transaction type or date range, and
 * keeps the SelectAll checkbox in step with each row's IsSelected flag. The constructor registers
 * DataGridRefresh, PartialDataGridRefresh and SetErrorLabel as callbacks on the model, and
 * registers itself with the color bar view model. This lets the model drive full reloads, partial
 * updates and error display, while bar clicks come back through OnBarClicked. Each rebuild of the
 * filtered list removes and then re-adds the model PropertyChanged handler, so one subscription
 * stays active. The bulk add, delete and unmatch commands act only on the selected rows of the
 * current filtered list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ManagedCommon.Commands;
using ManagedCommon.Utils.Tracing;
using OLB_Workflow.WPF.Model;
using OLB_Workflow.WPF.View;
using OLBUICustomControlLibrary.WPF;
using OLBUICustomControlLibrary.WPF.ViewModel;
using ManagedCommon.ViewModel;
using OLB_Workflow.WPF.Properties;

namespace OLB_Workflow.WPF.ViewModel
{
    public class OlbWorkflowViewModel : QBBaseViewModel, IColorBarContainer
    {
        /// <summary>
        /// Source of every filter below: all filtering starts from this model's TransactionList,
        /// and the filtered copy is held in _allTransactions.
        /// </summary>
        private OlbWorkflowModel _olbWorkflowModel = OlbWorkflowModel.GetInstance();
        public ICommand LaunchBatchActionAddCommand { get; set; }
        public ICommand LaunchBatchActionDeleteCommand { get; set; }
        private ICommand _launchBatchActionUnmatchCommand;

        public CollectionView StatusComboCollection { get; set; }
        public CollectionView TransactionTypeComboCollection { get; set; }
        public ICommand LaunchBatchActionUnmatchCommand
        {
            get { return _launchBatchActionUnmatchCommand; }
            set { _launchBatchActionUnmatchCommand = value; }
        }

        private OlbTransaction _selectedItem;

        public OlbTransaction SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                NotifyPropertyChanged("SelectedItem");
            }
        }
        /// <summary>
        /// Set to true each time the visible list is replaced by a date, status or type filter or
        /// by a partial refresh. Nothing in this class clears it after the constructor, so clearing
        /// it is left to whoever reads it.
        /// </summary>
        public bool SelectedIndexNeedsReset;
        private bool _selectAll;
  
        private ObservableCollection<OlbTransaction> _allTransactions;
        private string _accountName;
        private string _maxTransactionDate;
        private string _minTransactionDate;
        private bool _classPreferenceOn;
        private bool _inProgress;
        private string _paymentTitle;
        private string _depositTitle;
        private int _totTxnsFromBank;
        private int _indexforselectedstatus;
        private string _selectedItemStatus;
        private int _indexforselectedTxnType;
        private string _selectedTxnType;
        private bool _hasError;
        private string _errorLabel;
        private bool _isMemoCheckSelected;
        private string _institutionNameLabel;
        private string _accountNoLabel;
        private ImageSource _onlineBankLogo;
        public OlbWorkflowView View;

        /// <summary>
        /// Checking or unchecking pushes the value onto every row of the current filtered list
        /// only, so selected rows hidden by a filter keep their own flag. The filter code writes
        /// _selectAll directly when it recomputes the state, so rows are not overwritten.
        /// </summary>
        public bool SelectAll
        {
            get { return _selectAll; }
            set
            {
                if (_selectAll != value)
                {
                    _selectAll = value;
                    foreach (var item in _allTransactions)
                    {
                        item.IsSelected = value;
                    }
                    NotifyPropertyChanged("SelectAll");
                }
            }
        }

        /// <summary>
        /// Internal code usually assigns _allTransactions and raises "AllTransactions" itself.
        /// Those paths rebuild the list and then notify once, after the related state has been
        /// updated.
        /// </summary>
        public ObservableCollection<OlbTransaction> AllTransactions
        {
            get { return _allTransactions; }
            set
            {
                _allTransactions = value;
                NotifyPropertyChanged("AllTransactions");
            }
        }

        public string AccountName
        {
            get { return _accountName; }
            set
            {
                _accountName = value;
                NotifyPropertyChanged("AccountName");
            }
        }

        /// <summary>
        /// Changing either date bound refilters at once through dateFilters. SetupDateFilters
        /// writes the backing fields directly, so recomputing the bounds does not trigger a
        /// refilter.
        /// </summary>
        public string MaxTransactionDate
        {
            get { return _maxTransactionDate; }
            set
            {
                if (_maxTransactionDate != value)
                {
                    _maxTransactionDate = value;
                    SelectedIndexNeedsReset = true;
                    dateFilters();
                    NotifyPropertyChanged("MaxTransactionDate");
                }
            }
        }

        /// <summary>
        /// Same behaviour as MaxTransactionDate. The two bounds may be entered in either order,
        /// because dateFilters swaps them when they are reversed.
        /// </summary>
        public string MinTransactionDate
        {
            get { return _minTransactionDate; }
            set
            {
                if (_minTransactionDate != value)
                {
                    _minTransactionDate = value;
                    SelectedIndexNeedsReset = true;
                    dateFilters();
                    NotifyPropertyChanged("MinTransactionDate");
                }

            }
        }

        public bool ClassPreferenceOn
        {
            get { return _classPreferenceOn; }
            set
            {
                _classPreferenceOn = value;
                NotifyPropertyChanged("ClassPreferenceOn");
            }
        }

        public bool InProgress
        {
            get { return _inProgress; }
            set
            {
                _inProgress = value;
                NotifyPropertyChanged("InProgress");
            }
        }

        /// <summary>
        /// Rebuilds the visible list from the full model list by date alone. Any status or type
        /// filter is dropped while the combo strings stay as they were. Both bounds go through
        /// ToShortDateString and are parsed again, which drops the time of day. If min is 3/10 and
        /// max is 3/1, they are swapped, and rows dated 3/1 through 3/10 inclusive are shown. A
        /// parse failure logs only the stack trace and leaves the list unchanged.
        /// </summary>
        private void dateFilters()
        {
            try
            {
                // Does nothing while either bound is still null, for example before the first load
                // has filled them.
                if (_minTransactionDate != null && _maxTransactionDate != null)
                {
                    string TempminTransactionDate = Convert.ToDateTime(_minTransactionDate).ToShortDateString();
                        string TempmaxTransactionDate = Convert.ToDateTime(_maxTransactionDate).ToShortDateString();
                    if (Convert.ToDateTime(TempminTransactionDate) > Convert.ToDateTime(TempmaxTransactionDate))
                    {
                        string temp = TempminTransactionDate;
                        TempminTransactionDate = TempmaxTransactionDate;
                        TempmaxTransactionDate = temp;
                    }
                    _allTransactions = new ObservableCollection<OlbTransaction>(_olbWorkflowModel.TransactionList.Where(x => Convert.ToDateTime(x.Date) <= Convert.ToDateTime(TempmaxTransactionDate) && Convert.ToDateTime(x.Date) >= Convert.ToDateTime(TempminTransactionDate)));
                    // Removing before adding keeps exactly one subscription; removing a handler
                    // that is not attached has no effect.
                    _olbWorkflowModel.PropertyChanged -= _olbWorkflowModel_PropertyChanged;
                    _olbWorkflowModel.PropertyChanged += _olbWorkflowModel_PropertyChanged;
                    NotifyPropertyChanged("AllTransactions");
                    // Logged only after a successful rebuild, because a conversion error jumps
                    // straight to the catch.
                    QuickBaseLogger.LogWorkflowAction(LoggerAction.LogFilterAction, "Date");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error(ex.StackTrace);
            }
        }

        // Monitoring when to refresh this viewmodel
        private void _olbWorkflowModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Recomputes the checkbox from the visible rows when the model reports
            // "SelectAllInModel". It is true only if every shown row is selected, so an empty list
            // also gives true. The field is written directly so the rows are not reassigned.
            if (e.PropertyName.CompareTo("SelectAllInModel") == 0)
            {
                bool isAnyTransactionNotSelected = false;
                foreach (var item in AllTransactions)
                {
                    if (!item.IsSelected)
                    {
                        isAnyTransactionNotSelected = true;
                        break;
                    }
                }
                if (isAnyTransactionNotSelected)
                {
                    _selectAll = false;
                }
                else
                {
                    _selectAll = true;
                }
                NotifyPropertyChanged("SelectAll");
            }
        }

        public string PaymentTitle
        {
            get { return _paymentTitle; }
            set
            {
                _paymentTitle = value;
                NotifyPropertyChanged("PaymentTitle");
            }
        }

        public string DepositTitle
        {
            get { return _depositTitle; }
            set
            {
                _depositTitle = value;
                NotifyPropertyChanged("DepositTitle");
            }
        }

        // Holds the total number of transactions from the bank
        public int TotalTxnsFromBank
        {
            get { return _totTxnsFromBank; }
            set
            {
                _totTxnsFromBank = value;
                // The color bar is told about the new total before the label notification goes
                // out.
                InteractiveColorBarViewModel.CurrentInstance.UpdateTotalCount();
                // TotalTxnsLabel is derived from this field, so its change is announced here rather
                // than one for this property.
                NotifyPropertyChanged("TotalTxnsLabel");
            }
        }

        public int IndexForSelectedStatus
        {
            get { return _indexforselectedstatus; }
            set
            {
                _indexforselectedstatus = value;
                NotifyPropertyChanged("IndexForSelectedStatus");
            }
        }

        /// <summary>
        /// Picks one of four cases from the status and type combo strings, where "All" and "All
        /// types" mean no filter on that axis. Choosing the Unmatched description also shows
        /// Renamed rows. Any other description is mapped back to its enum through
        /// GetValueFromDescription and compared by name. For the type, a row is kept only when
        /// TransactionType.ToString() equals the combo string exactly.
        /// </summary>
        public string SelectedItemStatus
        {
            get { return _selectedItemStatus; }
            set
            {
                try
                {
                    // Setting the same value again does nothing. OnBarClicked clears the field
                    // first so that this check passes even for the status already shown.
                    if (_selectedItemStatus != value)
                    {
                        _selectedItemStatus = value;
                        if (_selectedItemStatus == "All" && _selectedTxnType == "All types")
                        {
                            //show all transactions 
                            _allTransactions = new ObservableCollection<OlbTransaction>(_olbWorkflowModel.TransactionList);
                        }
                        else if (_selectedItemStatus != "All" && _selectedTxnType == "All types")
                        {
                            if (_selectedItemStatus == StatusExtensions.GetDescription(OlbTransaction.Status.Unmatched))
                            {
                                _allTransactions =
                                    new ObservableCollection<OlbTransaction>(_olbWorkflowModel.TransactionList.Where(x => x.CurrentStatus == OlbTransaction.Status.Unmatched || x.CurrentStatus == OlbTransaction.Status.Renamed).ToList());
                            }
                            else
                            {
                                _allTransactions =
                                    new ObservableCollection<OlbTransaction>(_olbWorkflowModel.TransactionList.Where(x => x.CurrentStatus.ToString() == StatusExtensions.GetValueFromDescription(_selectedItemStatus).ToString()));
                            }
                        }
                        else if (_selectedItemStatus == "All" && _selectedTxnType != "All types")
                        {
                            _allTransactions = new ObservableCollection<OlbTransaction>(_olbWorkflowModel.TransactionList.Where(x => x.TransactionType.ToString() == _selectedTxnType));

                        }
                        else
                        {
                            // Type is applied first and status second; the result is the same set
                            // SelectedTxnType produces when it filters in the other order.
                            var filteredForTxnType = _olbWorkflowModel.TransactionList
                                .Where(x => x.TransactionType.ToString() == _selectedTxnType)
                                .ToList();

                            if (_selectedItemStatus == StatusExtensions.GetDescription(OlbTransaction.Status.Unmatched))
                            {
                                _allTransactions =
                                    new ObservableCollection<OlbTransaction>(filteredForTxnType.Where(x => x.CurrentStatus == OlbTransaction.Status.Unmatched || x.CurrentStatus == OlbTransaction.Status.Renamed).ToList());
                            }
                            else
                            {
                                _allTransactions =
                                    new ObservableCollection<OlbTransaction>(filteredForTxnType.Where(x => x.CurrentStatus.ToString() == StatusExtensions.GetValueFromDescription(_selectedItemStatus).ToString()));
                            }
                        }


                        _olbWorkflowModel.PropertyChanged -= _olbWorkflowModel_PropertyChanged;
                        _olbWorkflowModel.PropertyChanged += _olbWorkflowModel_PropertyChanged;

                        // Recomputed for the new list. Any returns false on an empty list, so an
                        // empty result shows the checkbox as checked.
                        _selectAll = !_allTransactions.Any(x => x.IsSelected == false);
                        NotifyPropertyChanged("SelectAll");

                        SelectedIndexNeedsReset = true;
                        NotifyPropertyChanged("AllTransactions");

                        QuickBaseLogger.LogWorkflowAction(LoggerAction.LogFilterAction, "Status");
                        NotifyPropertyChanged("SelectedItemStatus");

                    }
                }
                catch (Exception ex)
                {
                    // The new status is already stored when this runs, so a failure leaves the
                    // combo value out of step with the list shown.
                    TraceMessage.Error(ex.ToString());
                }
            }
        }

        public int IndexForSelectedTxnType
        {
            get { return _indexforselectedTxnType; }
            set
            {
                _indexforselectedTxnType = value;
                NotifyPropertyChanged("IndexForSelectedTxnType");
            }
        }

        /// <summary>
        /// Mirrors SelectedItemStatus with the same four cases. This keeps the visible list the
        /// same whichever combo the user changed last.
        /// </summary>
        public string SelectedTxnType
        {
            get { return _selectedTxnType; }
            set
            {
                try
                {
                    if (_selectedTxnType != value)
                    {
                        _selectedTxnType = value;
                        if (_selectedItemStatus == "All" && _selectedTxnType == "All types")
                        {
                            //show all transactions 
                            _allTransactions = new ObservableCollection<OlbTransaction>(_olbWorkflowModel.TransactionList);
                        }
                        else if (_selectedItemStatus == "All" && _selectedTxnType != "All types")
                        {
                            _allTransactions = new ObservableCollection<OlbTransaction>(_olbWorkflowModel.TransactionList.Where(x => x.TransactionType.ToString() == _selectedTxnType));

                        }
                        else if (_selectedItemStatus != "All" && _selectedTxnType == "All types")
                        {
                            if (_selectedItemStatus == StatusExtensions.GetDescription(OlbTransaction.Status.Unmatched))
                            {
                                _allTransactions =
                                    new ObservableCollection<OlbTransaction>(_olbWorkflowModel.TransactionList.Where(x => x.CurrentStatus == OlbTransaction.Status.Unmatched || x.CurrentStatus == OlbTransaction.Status.Renamed).ToList());
                            }
                            else
                            {
                                _allTransactions =
                                    new ObservableCollection<OlbTransaction>(_olbWorkflowModel.TransactionList.Where(x => x.CurrentStatus.ToString() == StatusExtensions.GetValueFromDescription(_selectedItemStatus).ToString()));
                            }
                        }
                        else
                        {
                            // Status first (Unmatched again including Renamed), then exact type
                            // name; the lists are materialized before the type pass.
                            List<OlbTransaction> FilteredForStatus;
                            if (_selectedItemStatus == StatusExtensions.GetDescription(OlbTransaction.Status.Unmatched))
                            {
                                FilteredForStatus = _olbWorkflowModel.TransactionList
                                    .Where(x => x.CurrentStatus == OlbTransaction.Status.Unmatched || x.CurrentStatus == OlbTransaction.Status.Renamed)
                                    .ToList();

                            }
                            else
                            {
                                FilteredForStatus = _olbWorkflowModel.TransactionList
                                                            .Where(x => x.CurrentStatus.ToString() == StatusExtensions.GetValueFromDescription(_selectedItemStatus).ToString()).ToList();
                            }

                            _allTransactions = new ObservableCollection<OlbTransaction>(FilteredForStatus.Where(x => x.TransactionType.ToString() == _selectedTxnType));
                        }
                        _olbWorkflowModel.PropertyChanged -= _olbWorkflowModel_PropertyChanged;
                        _olbWorkflowModel.PropertyChanged += _olbWorkflowModel_PropertyChanged;

                        // Same recomputation as in the status setter; an empty filtered list
                        // yields true.
                        _selectAll = !_allTransactions.Any(x => x.IsSelected == false);
                        NotifyPropertyChanged("SelectAll");

                        SelectedIndexNeedsReset = true;
                        NotifyPropertyChanged("AllTransactions");

                        QuickBaseLogger.LogWorkflowAction(LoggerAction.LogFilterAction, "Type");
                        NotifyPropertyChanged("SelectedTxnType");

                    }
                }
                catch (Exception ex)
                {
                    TraceMessage.Error(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Raises a notification only on an actual change; ErrorLabel is the usual way this gets
        /// set.
        /// </summary>
        public bool HasError
        {
            get { return _hasError; }
            set
            {
                if (_hasError != value)
                {
                    _hasError = value;
                    NotifyPropertyChanged("HasError");
                }
            }
        }

        // Holds session level errors
        public string ErrorLabel
        {
            get { return _errorLabel; }
            // HasError follows the text: null or empty text clears it, and anything else sets it.
            // It is assigned before the label, so both notifications fire when the text changes.
            set { if (_errorLabel != value)
            {
                HasError = !string.IsNullOrEmpty(value);
                _errorLabel = value;
                NotifyPropertyChanged("ErrorLabel");
            }
            }
        }

        /// <summary>
        /// On each real change the grid selection is cleared through View, so View must already be
        /// assigned.
        /// </summary>
        public bool IsMemoCheckSelected
        {
            get { return _isMemoCheckSelected; }
            set
            {
                if (_isMemoCheckSelected != value)
                {
                    _isMemoCheckSelected = value;
                    NotifyPropertyChanged("IsMemoCheckSelected");
                    View.ResetSelectedItemInGrid();
                }
            }
        }

        public string InstitutionNameLabel
        {
            get { return _institutionNameLabel; }
            set
            {
                if (_institutionNameLabel != value)
                {
                    _institutionNameLabel = value;
                    NotifyPropertyChanged("InstitutionNameLabel");
                }
            }
        }

        /// <summary>
        /// Computed on every read from InstitutionNameLabel; it is true only when that label is
        /// non-empty.
        /// </summary>
        public bool InstitutionNameVisible
        {
            get
            {
                if (string.IsNullOrEmpty(InstitutionNameLabel))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public string AccountNoLabel
        {
            get { return _accountNoLabel; }
            set
            {
                if (_accountNoLabel != value)
                {
                    _accountNoLabel = value;
                    NotifyPropertyChanged("AccountNoLabel");
                }
            }
        }

        /// <summary>
        /// Computed on every read; it is true only when AccountNoLabel is non-empty.
        /// </summary>
        public bool AccountNoLabelVisible
        {
            get
            {
                if (string.IsNullOrEmpty(AccountNoLabel))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Uses the bank total, not the filtered count. For example, 1 gives "1 Transaction", 0
        /// gives "0 Transactions" and 5 gives "5 Transactions".
        /// </summary>
        public String TotalTxnsLabel
        {
            get
            {
                string tranCntValue = _totTxnsFromBank == 1 ? "Transaction" : "Transactions";
                return string.Format("{0} {1}", _totTxnsFromBank, tranCntValue);
            }
        }

        //Funtion to get the bank logo url and convert that handle it to BitmapImage 
        public void GetBankLogo()
        {
            try
            {
                // An empty or null bank ID leaves OnlineBankLogo as it was.
                var bankId = OlbWorkflowModel.GetInstance().GetBankID();
                if (!string.IsNullOrEmpty(bankId))
                {
                    // Left-pads to five digits, so "123" becomes "00123" and the file name becomes
                    // "00123.gif" after the resource base address. IDs of five or more digits are
                    // unchanged.
                    bankId = bankId.PadLeft(5, '0');
                    string url = string.Format("{0}{1}.gif", Resource.StrHttpsOfxProdFilistIntuitComImages, bankId);
                    Uri uri = new Uri(url);
                    OnlineBankLogo = new BitmapImage(uri);
                }
            }
            catch (Exception exception)
            {
                // A malformed address or image failure is logged and the previous logo stays in
                // place.
                TraceMessage.Error(exception.ToString());
            }
        }

        // Holds the image of the bank logo or null(if logo not available)
        public ImageSource OnlineBankLogo
        {
            // Remove the image as few logo's image are getting displayed as blank
            get { return _onlineBankLogo == null || (_onlineBankLogo.Height <= 1 && _onlineBankLogo.Width <= 1 ) ? null : _onlineBankLogo; }
            set
            {
                _onlineBankLogo = value;
                NotifyPropertyChanged("OnlineBankLogo");
            }
        }

        public string LabelWithBankLogo
        {
            get { return Resource.StrServiceProvidedBy; }
        }

        /// <summary>
        /// The combos are set up first, so both filter fields hold their "All" values before any
        /// callback can fire. Only then are the model callbacks and the color bar container
        /// registered.
        /// </summary>
        public OlbWorkflowViewModel()
        {
            LaunchBatchActionAddCommand = new DelegateCommand<Object>(LaunchBatchActionAdd);
            LaunchBatchActionDeleteCommand = new DelegateCommand<Object>(LaunchBatchActionDelete);
            _launchBatchActionUnmatchCommand = new DelegateCommand<Object>(LaunchBatchActionUnmatch);

            // Combo setup
            SetupStatusCombo();
            SetupTransactionCombo();

            _olbWorkflowModel.SetGridRefreshCallback(DataGridRefresh);
            _olbWorkflowModel.SetGridPartialRefreshCallback(PartialDataGridRefresh);
            _olbWorkflowModel.SetErrorCallback(SetErrorLabel);
            // Registers this instance as the color bar container, through which bar clicks arrive
            // at OnBarClicked; the manually added count is then reset to zero.
            InteractiveColorBarViewModel.CurrentInstance.RegisterCallbackInterface(this);
            InteractiveColorBarViewModel.CurrentInstance.TxnCntManAdded = 0;
            SelectedIndexNeedsReset = false;
        }

        /// <summary>
        /// Full reload. It resets both filters to their "All" values and shows the whole model
        /// list. It then pushes the unmatched, rules applied and auto matched counts to the color
        /// bar, sets the total and recomputes the date bounds. Finally it clears the model's
        /// loading flag. An exception skips every later step; for example, a failing View call
        /// leaves the total and date bounds unchanged.
        /// </summary>
        private void LoadTransactionList()
        {
            try
            {
                AccountName = _olbWorkflowModel.GetAccountName();

                SetupColumnHeaders();

                // Get the Bank Logo
                GetBankLogo();
                ClassPreferenceOn = _olbWorkflowModel.IsUseClassTrackingPreferenceOn();

                // The fields are written directly so their setters do not filter a list that is
                // about to be replaced anyway; the notifications only move the combos back to
                // their first entries.
                _selectedItemStatus = "All";
                NotifyPropertyChanged("SelectedItemStatus");

                _selectedTxnType = "All types";
                NotifyPropertyChanged("SelectedTxnType");

                // At this point the visible list is the full model list, so SetupDateFilters below
                // spans every transaction.
                _allTransactions = new ObservableCollection<OlbTransaction>(_olbWorkflowModel.TransactionList);
                InteractiveColorBarViewModel.CurrentInstance.TxnCntUnmatched = _olbWorkflowModel.TotalUnmatchedCount;
                InteractiveColorBarViewModel.CurrentInstance.TxnCntRuleAppld =
                    _olbWorkflowModel.TotalRulesAppliedCount;
                InteractiveColorBarViewModel.CurrentInstance.TxnCntAutoMatchd =
                    _olbWorkflowModel.TotalAutomatchedCount;
                View.ResetWarningPopUpFlags();
                // Counts the full model list, independent of any filter the user applies later.
                TotalTxnsFromBank = _olbWorkflowModel.TransactionList.Count;
                SetupDateFilters();
                // Loading is cleared only after the list, counts and date bounds are in place.
                _olbWorkflowModel.SetLoading(false);

                _olbWorkflowModel.PropertyChanged -= _olbWorkflowModel_PropertyChanged;
                _olbWorkflowModel.PropertyChanged += _olbWorkflowModel_PropertyChanged;

                // An empty list makes Any false, so the checkbox shows checked.
                _selectAll = !_allTransactions.Any(x => x.IsSelected==false);
                NotifyPropertyChanged("SelectAll");
                NotifyPropertyChanged("AllTransactions");

            }
            catch (Exception ex)
            {
                TraceMessage.Error(ex.ToString());
            }
        }

        private void SetProgressStatus(bool value)
        {
            InProgress = value;
        }

        /// <summary>
        /// Partial refresh that keeps the current filters. Rows flagged MarkedForRemoval are
        /// dropped from the visible list, then the model updates its transactions. Counts, total
        /// and date bounds are refreshed, and the checkbox is recomputed for what remains.
        /// </summary>
        private void UpdateTransactionList()
        {
            try
            {
                ClassPreferenceOn = _olbWorkflowModel.IsUseClassTrackingPreferenceOn();

                // The query is lazy, but Count and the loop below enumerate it before
                // UpdateTransactions runs, so it reads the flags as they stand before the model
                // updates.
                var deletedTransactions = _olbWorkflowModel.TransactionList.Where(item => item.MarkedForRemoval);

                if (deletedTransactions != null && deletedTransactions.Count() > 0)
                {
                    foreach (var deletedTxns in deletedTransactions)
                    {
                        _allTransactions.Remove(deletedTxns);
                    }
                }


                _olbWorkflowModel.UpdateTransactions();
                InteractiveColorBarViewModel.CurrentInstance.TxnCntUnmatched = _olbWorkflowModel.TotalUnmatchedCount;
                InteractiveColorBarViewModel.CurrentInstance.TxnCntRuleAppld =
                    _olbWorkflowModel.TotalRulesAppliedCount;
                InteractiveColorBarViewModel.CurrentInstance.TxnCntAutoMatchd =
                    _olbWorkflowModel.TotalAutomatchedCount;
                TotalTxnsFromBank = _olbWorkflowModel.TransactionList.Count;
                // Bounds come from the filtered list, so after a partial refresh they span only
                // the rows still visible.
                SetupDateFilters();
                SelectedIndexNeedsReset = true;
                _olbWorkflowModel.PropertyChanged -= _olbWorkflowModel_PropertyChanged;
                _olbWorkflowModel.PropertyChanged += _olbWorkflowModel_PropertyChanged;

                
                _selectAll = !_allTransactions.Any(x => x.IsSelected == false);
                NotifyPropertyChanged("SelectAll");
               
                NotifyPropertyChanged("AllTransactions");
            }
            catch (Exception ex)
            {
                TraceMessage.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Column titles depend on the account type string. "Other Current Liabilities" and "Credit
        /// Card" get their own pairs, and every other type falls back to deposit and payment.
        /// </summary>
        private void SetupColumnHeaders()
        {
            string accountType = _olbWorkflowModel.GetAccountType();
            if (accountType == "Other Current Liabilities")
            {
                DepositTitle = "DECREASE";
                PaymentTitle = "INCREASE";
            }
            else if (accountType == "Credit Card")
            {
                DepositTitle = "PAYMENT";
                PaymentTitle = "CHARGE";
            }
            else
            {
                DepositTitle = "DEPOSIT";
                PaymentTitle = "PAYMENT";
            }
        }

        /// <summary>
        /// Sets both bounds from the visible rows without refiltering, because the fields are
        /// written directly. For rows dated 3/2, 3/15 and 3/9 the bounds become 3/2 and 3/15. An
        /// empty list sets both bounds to today.
        /// </summary>
        private void SetupDateFilters()
        {
            var transactionListQuery = AllTransactions.AsQueryable();
            if (_allTransactions != null && _allTransactions.Count > 0)
            {
                _maxTransactionDate =
                    transactionListQuery.Max(trans => Convert.ToDateTime(trans.Date)).ToShortDateString();
                NotifyPropertyChanged("MaxTransactionDate");

                _minTransactionDate =
                    transactionListQuery.Min(trans => Convert.ToDateTime(trans.Date)).ToShortDateString();
                NotifyPropertyChanged("MinTransactionDate");
            }
            else
            {
                _maxTransactionDate = _minTransactionDate = DateTime.Today.ToShortDateString();
                NotifyPropertyChanged("MaxTransactionDate");
                NotifyPropertyChanged("MinTransactionDate");
            }
        }

        /// <summary>
        /// The first entry is the "All types" value the filter setters test for. The other entries
        /// are compared against TransactionType.ToString() when filtering.
        /// </summary>
        private void SetupTransactionCombo()
        {
            IList allTxnType = new List<string>();
            allTxnType.Add("All types");
            allTxnType.Add(UIData.strTransactionTypeTransfer);
            allTxnType.Add(UIData.strTransactionTypeCheck);
            allTxnType.Add(UIData.strTransactionTypeDeposit);
            allTxnType.Add(UIData.strTransactionTypeGENJRNL);
            allTxnType.Add(UIData.strTransactionTypeCreditCard);
            allTxnType.Add(UIData.strTransactionTypeCreditCardCredit);
            TransactionTypeComboCollection = new CollectionView(allTxnType);
            _selectedTxnType = "All types";
        }

        /// <summary>
        /// "All" is the no-filter value the setters test for. The other entries are status
        /// descriptions, and picking the Unmatched one also shows Renamed rows.
        /// </summary>
        private void SetupStatusCombo()
        {
            IList header = new List<string>();
            header.Add("All");
            header.Add(StatusExtensions.GetDescription(OlbTransaction.Status.Unmatched));
            header.Add(StatusExtensions.GetDescription(OlbTransaction.Status.Renamed));
            header.Add(StatusExtensions.GetDescription(OlbTransaction.Status.Matched));
            StatusComboCollection = new CollectionView(header);
            _selectedItemStatus = "All";
        }

        /// <summary>
        /// Only selected rows of the current filtered list are passed, as a lazy query that runs
        /// when the view enumerates it.
        /// </summary>
        private void LaunchBatchActionAdd(Object obj)
        {
            QuickBaseLogger.LogWorkflowAction(LoggerAction.LogBulkAction, "Add");
            View.BulkAddTransactions(AllTransactions.Where(item => item.IsSelected));
        }

        /// <summary>
        /// The selection is copied into a list here, so later changes to AllTransactions do not
        /// alter what the delete workflow receives.
        /// </summary>
        private void LaunchBatchActionDelete(Object obj)
        {
            QuickBaseLogger.LogWorkflowAction(LoggerAction.LogBulkAction, "Delete");
            _olbWorkflowModel.LaunchDeleteWorkflow(AllTransactions.Where(item => item.IsSelected).ToList());
        }

        /// <summary>
        /// Like Add, passes a lazy query over the visible selected rows.
        /// </summary>
        private void LaunchBatchActionUnmatch(Object obj)
        {
            QuickBaseLogger.LogWorkflowAction(LoggerAction.LogBulkAction, "Unmatch");
            _olbWorkflowModel.LaunchUnmatchWorkflow(AllTransactions.Where(item => item.IsSelected));
        }

        /// <summary>
        /// Registered with the model in the constructor; runs the full reload.
        /// </summary>
        public void DataGridRefresh()
        {
            LoadTransactionList();
        }

        /// <summary>
        /// Registered with the model in the constructor; runs the partial refresh.
        /// </summary>
        public void PartialDataGridRefresh()
        {
            UpdateTransactionList();
        }

        /// <summary>
        /// Non-empty text also clears the grid selection and moves focus to the error label; null
        /// or empty text only clears the error.
        /// </summary>
        public void SetErrorLabel(string ErrorText)
        {
            ErrorLabel = ErrorText;
            if (!string.IsNullOrEmpty(ErrorText))
            {
                View.ResetSelectedItemInGrid();
                View.FocusErrorLabel();
            }
        }

        /// <summary>
        /// Renamed, UnMatched and Matched bars map to their statuses; any other bar type gives
        /// Status.None.
        /// </summary>
        private OlbTransaction.Status BarTypeToStatus(BarTypes barType)
        {
            switch (barType)
            {
                case BarTypes.RenamedBar:
                {
                    return OlbTransaction.Status.Renamed;
                }
                case BarTypes.UnMatchedBar:
                {
                    return OlbTransaction.Status.Unmatched;
                }
                case BarTypes.MatchedBar:
                {
                    return OlbTransaction.Status.Matched;
                }
            }
            return OlbTransaction.Status.None;

        }
        /// <summary>
        /// The association history bar opens the registers dialog and returns without filtering.
        /// Any other bar resets the type filter and filters by the bar's status, then recomputes
        /// the date bounds from the rows now shown.
        /// </summary>
        public void OnBarClicked(BarTypes clickedItem)
        {
            // The bar type is logged as its integer value.
            QuickBaseLogger.LogWorkflowAction(LoggerAction.LogColorBarAction, "Clicked", (int) clickedItem);
                //if the user click on the Association history bar open the dialog.
              if (clickedItem == BarTypes.AssociationHistory)
            {
                _olbWorkflowModel.OpenRegistersCommand();
                return;
            }

            OlbTransaction.Status selectedStatus = BarTypeToStatus(clickedItem);

            //Make txn type default to All Types if a color bar is clicked on
            _selectedTxnType = "All types";
            // The type field is written directly so that only the status setter below filters,
            // once, with "All types" already set. The status field is cleared so that the setter
            // filters even when the bar's status is the one already selected.
            NotifyPropertyChanged("SelectedTxnType");
            _selectedItemStatus = null;
            // Will cause the list to be filtered based on the color bar clicked.
            SelectedItemStatus = StatusExtensions.GetDescription(selectedStatus);
            // Runs after the status filter, so the date bounds span only the rows of the clicked
            // bar's status.
            SetupDateFilters();
        }
    }
}
