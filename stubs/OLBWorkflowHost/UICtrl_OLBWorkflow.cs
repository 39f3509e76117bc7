// Stand-in for the host accounting program's online-banking workflow, which is not available: one
// bank account with its preferences and lists, a record of the rows the plug-in adds or keeps for
// later, and a plain Windows Forms panel in place of the host's transaction details panel.
using System.Collections.Generic;
using System.Windows.Forms;

public class UICtrl_OLBWorkflow
{
    private UserControl _hostedPane;
    private TextBox _payeeBox;
    private TextBox _accountBox;
    private bool _hostedPaneDirty;

    public UICtrl_OLBWorkflow(string accountName, string accountType, string bankID)
    {
        AccountName = accountName;
        AccountType = accountType;
        BankID = bankID;
    }

    public string AccountName { get; private set; }
    public string AccountType { get; private set; }
    public string BankID { get; private set; }

    public Dictionary<string, bool> Preferences { get; } = new Dictionary<string, bool>();
    public List<string> Accounts { get; } = new List<string>();
    public List<string> Classes { get; } = new List<string>();
    public List<string> PayeeNames { get; } = new List<string>();

    /// <summary>
    /// The rows recorded in the company file, and the rows kept for a later session.
    /// </summary>
    public List<object> AddedTransactions { get; } = new List<object>();
    public List<object> PendingTransactions { get; } = new List<object>();

    public bool GetPreference(string name)
    {
        return Preferences.TryGetValue(name, out bool value) && value;
    }

    public void AddTransaction(object transaction)
    {
        AddedTransactions.Add(transaction);
    }

    public void KeepForLater(IEnumerable<object> transactions)
    {
        PendingTransactions.AddRange(transactions);
    }

    public void OpenRegisters()
    {
        MessageBox.Show("The registers of " + AccountName + " open here.", AccountName);
    }

    public bool AskFinishLater()
    {
        return MessageBox.Show("Keep the edited transactions and finish later?", AccountName,
            MessageBoxButtons.YesNo) == DialogResult.Yes;
    }

    public void SetProcessing(bool processing)
    {
        Cursor.Current = processing ? Cursors.WaitCursor : Cursors.Default;
    }

    /// <summary>
    /// The details panel, made on first use, filled with one row's payee and account.
    /// </summary>
    public UserControl GetHostedPane(string payee, string account)
    {
        if (_hostedPane == null || _hostedPane.IsDisposed)
        {
            _hostedPane = new UserControl();
            _payeeBox = new TextBox { Left = 10, Top = 10, Width = 300 };
            _accountBox = new TextBox { Left = 10, Top = 40, Width = 300 };
            _payeeBox.TextChanged += (sender, e) => _hostedPaneDirty = true;
            _accountBox.TextChanged += (sender, e) => _hostedPaneDirty = true;
            _hostedPane.Controls.Add(_payeeBox);
            _hostedPane.Controls.Add(_accountBox);
        }
        _payeeBox.Text = payee;
        _accountBox.Text = account;
        _hostedPaneDirty = false;
        return _hostedPane;
    }

    public string HostedPanePayee
    {
        get { return _payeeBox.Text; }
    }

    public string HostedPaneAccount
    {
        get { return _accountBox.Text; }
    }

    public Control HostedPaneFirstControl()
    {
        return _payeeBox;
    }

    /// <summary>
    /// Focuses the panel's control after (or before) the current one; false past either end.
    /// </summary>
    public bool MoveToNextHostedControl(Control current, bool forward)
    {
        int index = _hostedPane.Controls.IndexOf(current) + (forward ? 1 : -1);
        if (index < 0 || index >= _hostedPane.Controls.Count)
        {
            return false;
        }
        _hostedPane.Controls[index].Focus();
        return true;
    }

    /// <summary>
    /// True when the panel may close: it was not edited, or the user chose to discard the edit.
    /// </summary>
    public bool HandleRHSDirtyStateWhenClosingWPF()
    {
        return !_hostedPaneDirty || MessageBox.Show("Discard the changes to this transaction?", AccountName,
            MessageBoxButtons.YesNo) == DialogResult.Yes;
    }
}
