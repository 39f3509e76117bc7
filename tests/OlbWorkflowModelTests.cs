/*
 * Tests drive the shared transaction model the way the host and view model do, with the stub
 * workflow standing in for the host. Because the model instance outlives each test object, every
 * test object's constructor points the model's callbacks at its own error list and refresh
 * counter. Load hands the rows to the model together with the stub workflow. Assertions then check
 * what the stub recorded, along with the model's counts and remaining rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using OLB_Workflow.WPF.Model;
using Xunit;

namespace OLB_Workflow.WPF.Tests
{
    /// <summary>
    /// The model's rules, through the calls the host and the view model make. The model is one
    /// instance, so these tests run one after another in this class.
    /// </summary>
    public class OlbWorkflowModelTests
    {
        private readonly OlbWorkflowModel _model = OlbWorkflowModel.GetInstance();
        private readonly UICtrl_OLBWorkflow _workflow = new UICtrl_OLBWorkflow("Checking", "Bank", "123");
        private readonly List<string> _errors = new List<string>();
        private int _partialRefreshes;

        public OlbWorkflowModelTests()
        {
            _model.SetErrorCallback(_errors.Add);
            _model.SetGridPartialRefreshCallback(() => _partialRefreshes++);
            // Passing null replaces any grid refresh callback an earlier test left behind, such as
            // the closure set in LoadCountsRowsByStatusAndRefreshesTheGrid.
            _model.SetGridRefreshCallback(null);
        }

        private static OlbTransaction Row(OlbTransaction.Status status, string account = null)
        {
            // The account defaults to null; the Add tests rely on that to tell rows that get
            // recorded apart from rows that get reported.
            return new OlbTransaction(status, "Payee", account) { Date = new DateTime(2026, 3, 5), TransactionType = UIData.strTransactionTypeCheck };
        }

        private List<OlbTransaction> Load(params OlbTransaction[] rows)
        {
            _model.LoadTransactions(_workflow, rows);
            // The returned list holds the same row objects, so tests can compare them by reference
            // and edit them after loading.
            return rows.ToList();
        }

        [Theory]
        [InlineData(OlbTransaction.Status.Unmatched)]
        [InlineData(OlbTransaction.Status.Renamed)]
        [InlineData(OlbTransaction.Status.Matched)]
        public void StatusComboTextMapsBackToItsStatus(OlbTransaction.Status status)
        {
            Assert.Equal(status, StatusExtensions.GetValueFromDescription(status.GetDescription()));
        }

        [Fact]
        public void LoadCountsRowsByStatusAndRefreshesTheGrid()
        {
            bool refreshed = false;
            _model.SetGridRefreshCallback(() => refreshed = true);

            Load(Row(OlbTransaction.Status.Unmatched), Row(OlbTransaction.Status.Unmatched), Row(OlbTransaction.Status.Renamed),
                Row(OlbTransaction.Status.Matched), Row(OlbTransaction.Status.Matched), Row(OlbTransaction.Status.Matched));

            Assert.True(refreshed);
            Assert.Same(_workflow, _model.GetCurrentWorkflow());
            // Trace for six rows: two Unmatched give 2, one Renamed is counted under rules applied
            // as 1, and three Matched are counted as automatched, giving 3.
            Assert.Equal(new[] { 2, 1, 3 }, new[] { _model.TotalUnmatchedCount, _model.TotalRulesAppliedCount, _model.TotalAutomatchedCount });
        }

        [Fact]
        public void AddRecordsRowsWithAnAccountAndMatchedRowsAndReportsTheRest()
        {
            var rows = Load(Row(OlbTransaction.Status.Unmatched, "Utilities"), Row(OlbTransaction.Status.Matched),
                Row(OlbTransaction.Status.Renamed));

            _model.LaunchAddWorkflow(rows);
            // Launching only marks the rows; UpdateTransactions applies the marks. Here the
            // Unmatched row with an account and the Matched row are recorded. The Renamed row has
            // no account, so it stays in the list, and a single error mentioning the count 1 is
            // raised, along with one partial refresh.
            _model.UpdateTransactions();

            Assert.Equal(rows.Take(2), _workflow.AddedTransactions);
            Assert.Equal(new[] { rows[2] }, _model.TransactionList);
            Assert.Contains("1", Assert.Single(_errors));
            Assert.Equal(1, _partialRefreshes);
        }

        [Fact]
        public void DeleteThenUpdateRemovesTheRows()
        {
            var rows = Load(Row(OlbTransaction.Status.Unmatched), Row(OlbTransaction.Status.Matched));

            // Only the first row is marked, and it leaves the list only once UpdateTransactions
            // runs.
            _model.LaunchDeleteWorkflow(rows.Take(1));
            _model.UpdateTransactions();

            Assert.Equal(new[] { rows[1] }, _model.TransactionList);
            Assert.Empty(_workflow.AddedTransactions);
            Assert.Equal(1, _partialRefreshes);
        }

        [Fact]
        public void UnmatchMovesAMatchedRowToUnmatchedWithTheAddAction()
        {
            var rows = Load(Row(OlbTransaction.Status.Matched));
            // A matched row starts with the match action rather than Add.
            Assert.Equal(OlbTransaction._matchTransactionString, rows[0].UserAction);

            _model.LaunchUnmatchWorkflow(rows);

            Assert.Equal(OlbTransaction.Status.Unmatched, rows[0].CurrentStatus);
            Assert.Equal("Add", rows[0].UserAction);
            Assert.Equal(1, _model.TotalUnmatchedCount);
        }

        [Fact]
        public void SelectingARowRaisesSelectAllInModel()
        {
            var rows = Load(Row(OlbTransaction.Status.Unmatched));
            var notices = new List<string>();
            PropertyChangedEventHandler handler = (sender, e) => notices.Add(e.PropertyName);
            _model.PropertyChanged += handler;

            rows[0].IsSelected = true;
            rows[0].IsSelected = false;
            // Selecting and then clearing the row each raise SelectAllInModel, which gives two
            // notices. The handler is removed because the model outlives this test.
            _model.PropertyChanged -= handler;

            Assert.Equal(new[] { "SelectAllInModel", "SelectAllInModel" }, notices);
        }

        [Fact]
        public void EditedRowsNotAddedReachTheHostToKeep()
        {
            var rows = Load(Row(OlbTransaction.Status.Unmatched), Row(OlbTransaction.Status.Unmatched), Row(OlbTransaction.Status.Unmatched));
            Assert.False(_model.DoFinishLaterForWPF());

            rows[0].Account = "Utilities";
            rows[1].Payee = "Store";
            _model.LaunchAddWorkflow(rows.Take(1));
            // Of the three rows, row 0 is edited and then added, row 1 is edited but not added,
            // and row 2 is untouched. Only row 1 should reach the host's pending list.
            _model.ProcessPendingTransactions();

            Assert.Equal(new[] { rows[1] }, _workflow.PendingTransactions);
        }
    }
}
