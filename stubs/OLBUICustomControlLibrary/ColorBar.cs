// Stand-in for the host's online-banking control library, which is not available: the colour bar
// of transaction counts by status, its view model and the interface of the view that hosts it.
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using ManagedCommon.ViewModel;
using OLBUICustomControlLibrary.WPF.ViewModel;

namespace OLBUICustomControlLibrary.WPF
{
    public enum BarTypes
    {
        UnMatchedBar,
        RenamedBar,
        MatchedBar,
        AssociationHistory
    }

    public interface IColorBarContainer
    {
        void OnBarClicked(BarTypes clickedItem);
    }
}

namespace OLBUICustomControlLibrary.WPF.ViewModel
{
    public class InteractiveColorBarViewModel : QBBaseViewModel
    {
        public static InteractiveColorBarViewModel CurrentInstance { get; } = new InteractiveColorBarViewModel();

        private IColorBarContainer _container;
        private int _txnCntUnmatched;
        private int _txnCntRuleAppld;
        private int _txnCntAutoMatchd;
        private int _txnCntManAdded;
        private int _totalCount;

        public bool IsTransactionListInvoked { get; set; }

        public int TxnCntUnmatched
        {
            get { return _txnCntUnmatched; }
            set { _txnCntUnmatched = value; NotifyPropertyChanged("TxnCntUnmatched"); }
        }

        public int TxnCntRuleAppld
        {
            get { return _txnCntRuleAppld; }
            set { _txnCntRuleAppld = value; NotifyPropertyChanged("TxnCntRuleAppld"); }
        }

        public int TxnCntAutoMatchd
        {
            get { return _txnCntAutoMatchd; }
            set { _txnCntAutoMatchd = value; NotifyPropertyChanged("TxnCntAutoMatchd"); }
        }

        public int TxnCntManAdded
        {
            get { return _txnCntManAdded; }
            set { _txnCntManAdded = value; NotifyPropertyChanged("TxnCntManAdded"); }
        }

        public int TotalCount
        {
            get { return _totalCount; }
        }

        public void UpdateTotalCount()
        {
            _totalCount = _txnCntUnmatched + _txnCntRuleAppld + _txnCntAutoMatchd + _txnCntManAdded;
            NotifyPropertyChanged("TotalCount");
        }

        public void RegisterCallbackInterface(IColorBarContainer container)
        {
            _container = container;
        }

        public void BarClicked(BarTypes clickedItem)
        {
            _container.OnBarClicked(clickedItem);
        }
    }
}

namespace OLBUICustomControlLibrary.WPF.Controls
{
    /// <summary>
    /// One clickable bar per BarTypes showing its count; the DataContext is the colour bar's view model.
    /// </summary>
    public class InteractiveColorBar : UserControl
    {
        public InteractiveColorBar()
        {
            UniformGrid bars = new UniformGrid { Rows = 1 };
            AddBar(bars, BarTypes.UnMatchedBar, "TxnCntUnmatched", "{0} Unmatched", Brushes.Orange);
            AddBar(bars, BarTypes.RenamedBar, "TxnCntRuleAppld", "{0} Rules applied", Brushes.LightSkyBlue);
            AddBar(bars, BarTypes.MatchedBar, "TxnCntAutoMatchd", "{0} Matched", Brushes.LightGreen);
            AddBar(bars, BarTypes.AssociationHistory, "TxnCntManAdded", "{0} Added (history)", Brushes.LightGray);
            SetBinding(ToolTipProperty, new Binding("TotalCount") { StringFormat = "{0} in all" });
            Content = bars;
        }

        private void AddBar(UniformGrid bars, BarTypes barType, string countPath, string format, Brush colour)
        {
            Button bar = new Button { Background = colour, ContentStringFormat = format };
            bar.SetBinding(ContentProperty, new Binding(countPath));
            bar.Click += (sender, e) => ((InteractiveColorBarViewModel)DataContext).BarClicked(barType);
            bars.Children.Add(bar);
        }
    }
}
