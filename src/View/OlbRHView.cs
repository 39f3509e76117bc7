using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using OLB_Workflow.WPF.Model;
using System.Diagnostics;

namespace OLB_Workflow.WPF.View
{
    /// <summary>
    /// Interaction logic for OlbRHView.xaml
    /// </summary>
    /// 

    public class OlbRHViewHelper
    {

        /// <summary>
        /// Because the Origin of almost all windows in the WPF portion of the
        /// OLBank Plugin (excepting the OLBank workflow itself) is the RHS.
        /// </summary>
        public static void LaunchRHView(System.Windows.Forms.UserControl embeddedControl, OlbTransaction transaction)
        {
            if (null != embeddedControl)
            {
                OlbRHView rhView = new OlbRHView(embeddedControl, transaction);

                WindowInteropHelper wih = new WindowInteropHelper(rhView);
                wih.Owner = OlbWorkflowView.GetQBParentHandle();


                rhView.ShowDialog();
            }
        }

    }
    public partial class OlbRHView : Window
    {
        public static bool IsRHViewLoaded = false;
        bool bNoAlert = false;
        System.Windows.Forms.UserControl m_embeddedControl;

        public OlbRHView(System.Windows.Forms.UserControl embeddedControl, OlbTransaction transaction)
        {
            InitializeComponent();
            m_embeddedControl = embeddedControl;

            UICtrl_OLBWorkflow olbWorkflow = OlbWorkflowModel.GetInstance().GetCurrentWorkflow();
            
            olbWorkflow.SetProcessing(true);
            m_embeddedControl.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;

            olbWorkflow.SetProcessing(false);
            wfRHPanelHost.Child = m_embeddedControl;

            if(OlbTransaction.Status.Matched == transaction.CurrentStatus)
            {
                buttonNotAMatch.Visibility = Visibility.Visible;
                buttonAddToQB.Content = "Confirm this Match";
            }
            else if (transaction.UserAction == OlbTransaction._matchTransactionString)
            {
                buttonAddToQB.Content = "Confirm Match";
            }

            DataContext = transaction;
            Title = Properties.Resource.StrOLBRHViewWindowTitle + " - " + transaction.UserAction;
            
            // We could override PreviewKeyDown or subscribe to an event.
            // Doing the latter as its the least risk of changing other behavior.
            Keyboard.AddKeyUpHandler(wfRHPanelHost, OlbRHView_KeyUp);
            IsRHViewLoaded = true;
        }
        void OlbRHView_KeyUp(object sender, KeyEventArgs e)
        {
            UICtrl_OLBWorkflow olbWorkflow = OlbWorkflowModel.GetInstance().GetCurrentWorkflow();
            System.Windows.Forms.Control curFocus = m_embeddedControl.ActiveControl;
            if (e.Key == Key.Tab)
            {
                bool bRespectActive = true;
                if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    bRespectActive = false;
                }
               else if (Keyboard.Modifiers != ModifierKeys.None) // Beyond scope of defined.
                   return;

                if(!olbWorkflow.MoveToNextHostedControl(curFocus, bRespectActive))
                {
                    buttonAddToQB.Focus();
                }
            }
           
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (bNoAlert)
            {
                OlbWorkflowView.ResetSelectedItem = true;
                IsRHViewLoaded = false;
                return;
            }

            //Check the state of the RHS Tab and prompt user if transaction information changed
            UICtrl_OLBWorkflow olbWorkflow = OlbWorkflowModel.GetInstance().GetCurrentWorkflow();
            if (!olbWorkflow.HandleRHSDirtyStateWhenClosingWPF())
            {
                e.Cancel = true;
                return;
            }
            // Only resetSelectedItem if the RH panel is closed.
            OlbWorkflowView.ResetSelectedItem = true;
            IsRHViewLoaded = false;
        }
        private void ButtonNotAMatch_Clicked(object sender, RoutedEventArgs e)
        {
            bNoAlert = true;
            OlbWorkflowModel.GetInstance().DoUnmatchQuickbooksRHS((OlbTransaction)DataContext);
            Close();
        }

        private void ButtonAddToQB_Clicked(object sender, RoutedEventArgs e)
        {
            bNoAlert = true;
            if(OlbWorkflowModel.GetInstance().AddToQuickbooksRHS((OlbTransaction)DataContext))
            {
#if DEBUG
                Trace.WriteLine("Add to QB closing window");
#endif
                Close();
            }
            bNoAlert = false;
        }

        private void RHViewLoaded(object sender, RoutedEventArgs e)
        {
            m_embeddedControl.Width = 895;
            m_embeddedControl.Height = 476;

            try
            {
                UICtrl_OLBWorkflow olbWorkflow = OlbWorkflowModel.GetInstance().GetCurrentWorkflow();
                System.Windows.Forms.Control ctrl = olbWorkflow.HostedPaneFirstControl();
                if (null != ctrl)
                {
                    //Set focus to the first control in tab order. The delay is needed to ensure the focus is set.
                    wfRHPanelHost.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ctrl.Focus();

                    }),
                    System.Windows.Threading.DispatcherPriority.Background);
                }
            }
            catch (Exception exp)
            {
#if DEBUG
                MessageBox.Show(Properties.Resource.StrOLBExpLogFoundInformation + exp.ToString());
#endif
            }
        }
    }
}
