namespace OLB_Workflow.WPF.Model
{
    /// <summary>
    /// The transaction types that a row's TransactionType holds and the type filter lists.
    /// </summary>
    public static class UIData
    {
        public const string strTransactionTypeTransfer = "Transfer";
        public const string strTransactionTypeCheck = "Check";
        public const string strTransactionTypeDeposit = "Deposit";
        public const string strTransactionTypeGENJRNL = "General Journal";
        public const string strTransactionTypeCreditCard = "Credit Card";
        public const string strTransactionTypeCreditCardCredit = "Credit Card Credit";
    }
}
