using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms.Integration;
using OLB_Workflow.WPF.Model;
using OLBUICustomControlLibrary.WPF.Controls;

namespace OLB_Workflow.WPF.Controls
{
    /// <summary>
    /// A Windows Forms combo box in a grid cell, listing one of the host's lists. Its Text binds
    /// both ways, and the model is told while the combo is shown and while it is being edited.
    /// </summary>
    public abstract class EmbeddedComboboxHost : WindowsFormsHost
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string),
            typeof(EmbeddedComboboxHost), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextChanged));

        private readonly EmbeddedCombobox _combo = new EmbeddedCombobox();

        protected EmbeddedComboboxHost()
        {
            _combo.Items.AddRange(GetItems(OlbWorkflowModel.GetInstance().GetCurrentWorkflow()).ToArray());
            _combo.TextChanged += (sender, e) => Text = _combo.Text;
            _combo.Enter += (sender, e) => OlbWorkflowModel.GetInstance().WinformComboboxEditing = true;
            _combo.Leave += (sender, e) => OlbWorkflowModel.GetInstance().WinformComboboxEditing = false;
            Loaded += (sender, e) => OlbWorkflowModel.GetInstance().WinformComboboxEnabled = IsEnabled;
            Unloaded += (sender, e) => OlbWorkflowModel.GetInstance().WinformComboboxEnabled = false;
            Child = _combo;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        protected abstract IEnumerable<string> GetItems(UICtrl_OLBWorkflow workflow);

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EmbeddedCombobox combo = ((EmbeddedComboboxHost)d)._combo;
            // A row without a value shows an empty box, which does not count as an edit.
            string text = (string)e.NewValue ?? string.Empty;
            if (combo.Text != text)
            {
                combo.Text = text;
            }
        }
    }

    public class AccountComboboxQB : EmbeddedComboboxHost
    {
        protected override IEnumerable<string> GetItems(UICtrl_OLBWorkflow workflow)
        {
            return workflow.Accounts;
        }
    }

    public class ClassComboboxQB : EmbeddedComboboxHost
    {
        protected override IEnumerable<string> GetItems(UICtrl_OLBWorkflow workflow)
        {
            return workflow.Classes;
        }
    }
}
