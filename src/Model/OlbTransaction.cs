using System;
using System.Collections.Generic;
using System.ComponentModel;
using ManagedCommon.ViewModel;

namespace OLB_Workflow.WPF.Model
{
    /// <summary>
    /// One transaction downloaded from the bank, as the list shows and edits it.
    /// </summary>
    public class OlbTransaction : QBBaseViewModel
    {
        public enum Status
        {
            [Description("None")]
            None,
            [Description("Unmatched")]
            Unmatched,
            [Description("Rules applied")]
            Renamed,
            [Description("Matched")]
            Matched
        }

        public static string _matchTransactionString = "Match";

        private static readonly List<string> _userActions = new List<string> { "Add", _matchTransactionString };

        private Status _currentStatus;
        private string _payee;
        private string _account;
        private string _class;
        private string _userAction;
        private bool _isSelected;

        /// <summary>
        /// A matched row starts on the match action, any other row on "Add".
        /// </summary>
        public OlbTransaction(Status status, string payee, string account)
        {
            _currentStatus = status;
            _payee = payee;
            _account = account;
            _userAction = status == Status.Matched ? _matchTransactionString : "Add";
        }

        public DateTime Date { get; init; }
        public string TransactionType { get; init; }
        public string Memo { get; init; }
        public decimal? Payment { get; init; }
        public decimal? Deposit { get; init; }
        public bool MarkedForRemoval { get; set; }

        /// <summary>
        /// True once the payee, account or class has been changed.
        /// </summary>
        public bool IsEdited { get; private set; }

        public IList<string> UserActions
        {
            get { return _userActions; }
        }

        public Status CurrentStatus
        {
            get { return _currentStatus; }
            set { _currentStatus = value; NotifyPropertyChanged("CurrentStatus"); }
        }

        public string Payee
        {
            get { return _payee; }
            set { SetEdited(ref _payee, value, "Payee"); }
        }

        public string Account
        {
            get { return _account; }
            set { SetEdited(ref _account, value, "Account"); }
        }

        public string Class
        {
            get { return _class; }
            set { SetEdited(ref _class, value, "Class"); }
        }

        public string UserAction
        {
            get { return _userAction; }
            set { _userAction = value; NotifyPropertyChanged("UserAction"); }
        }

        /// <summary>
        /// Each change also tells the model, whose "SelectAllInModel" notice keeps the header check box in step.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                    OlbWorkflowModel.GetInstance().NotifyPropertyChanged("SelectAllInModel");
                }
            }
        }

        private void SetEdited(ref string field, string value, string propertyName)
        {
            if (field != value)
            {
                field = value;
                IsEdited = true;
                NotifyPropertyChanged(propertyName);
            }
        }
    }
}
