// Stand-in for the host's shared library ManagedCommon, which is not available: the command,
// view-model base, tracing, usage-logging, promotion and visual-tree helpers that the plug-in calls.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace ManagedCommon.Commands
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public DelegateCommand(Action<T> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }
}

namespace ManagedCommon.ViewModel
{
    public class QBBaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

namespace ManagedCommon.Utils.Tracing
{
    public static class TraceMessage
    {
        public static void Error(string message)
        {
            Trace.WriteLine("Error: " + message);
        }
    }

    public enum LoggerAction
    {
        LogFilterAction,
        LogBulkAction,
        LogColorBarAction
    }

    /// <summary>
    /// Usage logging: each workflow action becomes one trace line.
    /// </summary>
    public static class QuickBaseLogger
    {
        public static void LogWorkflowAction(LoggerAction action, string detail, int value = 0)
        {
            Trace.WriteLine(string.Format("{0}: {1} {2}", action, detail, value));
        }
    }
}

namespace ManagedCommon.Policies
{
    /// <summary>
    /// The host's promotion service: the call is traced and nothing is shown.
    /// </summary>
    public static class FeatureBridgeProxy
    {
        public static void ShowCampaign(int campaignId, int placementId)
        {
            Trace.WriteLine(string.Format("Campaign {0} at {1}", campaignId, placementId));
        }
    }
}

namespace ManagedCommon
{
    public static class VisualTreeHelperExt
    {
        /// <summary>
        /// The first descendant of type T, depth first, or null.
        /// </summary>
        public static T FindChildByType<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? FindChildByType<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
