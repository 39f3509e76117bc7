/*
 * This is the code-behind for a WPF user control built around a transaction DataGrid. It steers
 * keyboard and mouse input so that the grid's combo-box columns go into edit mode and move focus
 * the same way every time. The constructor stores the host handle and the view instance in
 * statics, links the view model back to the view, and registers SetLoadingStatus as the model's
 * loading callback. Long model operations open a progress popup and then run on the UI thread
 * after a short thread-pool delay. The key handlers share flags such as isActionDropDownOpen and
 * donotProcessGotFocusForProgrammaticKeyPress, which hold back normal handling while synthetic
 * keys are being injected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Timers;
using System.Windows.Media;
using System.Runtime.InteropServices;
using ManagedCommon.Policies;
using ManagedCommon.Windows;
using ManagedCommon.Utils.Tracing;
using ManagedCommon.UserControls;
using ManagedCommon;
using System.Threading;
using System.Diagnostics;
using OLB_Workflow.WPF.Model;
using OLB_Workflow.WPF.ViewModel;
using OLB_Workflow.WPF.Controls;
using System.Windows.Media.Effects;
using OLBUICustomControlLibrary.WPF.Controls;
using OLBUICustomControlLibrary.WPF.ViewModel;
using System.Windows.Controls.Primitives;


namespace OLB_Workflow.WPF.View
{
    /// <summary>
    /// Interaction logic for OlbWorkflowView.xaml
    /// </summary>
    public partial class OlbWorkflowView : UserControl
    {
        /// <summary>
        /// ExecuteKeyboardCommand uses this to pass a message code straight to the native window
        /// handle of the focused embedded combo box, with both parameters set to zero.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// DoMouseClick uses this to fake a click at the current cursor position. The dx and dy
        /// coordinates are passed as zero.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern void mouse_event(uint dwFlags, uint dx, uint dy, uint cButtons, UIntPtr dwExtraInfo);

        //FTU 2024:- Constants are defined to show DTM2.0 popup
        private const int DTM_CAMPAIGN_ID_BANKFEED = 9999;
        /// <summary>
        /// GetFtuRect compares its argument with these two ids to decide which control's screen
        /// bounds to measure.
        /// </summary>
        private const int COLOR_BAR_FTU_ID = 1038;
        private const int RULES_BTN_FTU_ID = 1039;

        /// <summary>
        /// This handle is static, so it is shared by the whole process. Every view constructed
        /// overwrites it, and the last one built wins.
        /// </summary>
        private static IntPtr _qbParent = IntPtr.Zero;

        /// <summary>
        /// In debug builds this asserts that a view has already been constructed. In release builds
        /// it returns IntPtr.Zero if no view has been.
        /// </summary>
        public static nint GetQBParentHandle()
        {
            Debug.Assert(_qbParent != IntPtr.Zero);

            return _qbParent;
        }

        public OlbWorkflowView(nint qbParent)
        {
            InitializeComponent();

            // These flags are static and outlive earlier views, so each new view resets them to a
            // known starting state.
            bGridEdited = false;

            bDisplayAgain = false;

            ResetWarningPopUpFlags();

            _qbParent = qbParent;

            // DataContext has to be an OlbWorkflowViewModel by the time InitializeComponent
            // returns. Otherwise the as-cast yields null and the next line throws.
            ViewModel = DataContext as OlbWorkflowViewModel;
            ViewModel.View = this;
            
            // The model may call this callback from a non-UI thread. SetLoadingStatus handles that
            // by going through Dispatcher.Invoke.
            OlbWorkflowModel.GetInstance().SetLoadingCallback(SetLoadingStatus);

            // Hack proposed by the architect to set the global current instance
            CurrentView = this;
            // Closing either popup sends the grid's current cell back to the first row and column.
            LoadingView.Closed += PopupClosing;
            ProgressView.Closed += PopupClosing;
        }

        /// <summary>
        /// CurrentView and the fields below are static, so every instance of the view reads and
        /// writes the same values.
        /// </summary>
        public static OlbWorkflowView CurrentView;
        public static int iPayeeNamechanged;
        public static int iAccountChanged;
        public static string PreviousTransactionAcc;
        public static string PreviousTransactionPayee;
        public static bool bGridEdited;
        public static bool bDisplayAgain;

        public OlbWorkflowViewModel ViewModel;

        /// <summary>
        /// This clears the two change counters and the two remembered values together, so they
        /// never disagree after a reset.
        /// </summary>
        public void ResetWarningPopUpFlags()
        {
            iPayeeNamechanged = 0;
            iAccountChanged = 0;
            PreviousTransactionAcc = string.Empty;
            PreviousTransactionPayee = string.Empty;
        }

        /// <summary>
        /// The nullable sender matches the EventHandler signature of the popups' Closed events.
        /// </summary>
        private void PopupClosing(object? sender, EventArgs e)
        {
            ResetSelectedItemInGrid();
        }

        /// <summary>
        /// With two or more transactions, the progress popup opens first and the add workflow runs
        /// later. With zero or one transaction, LaunchAddWorkflow runs at once with no popup. For
        /// example, three selected rows open ProgressView, and the popup closes once the workflow
        /// returns. Count() walks the whole sequence, and LaunchAddWorkflow then receives that same
        /// sequence.
        /// </summary>
        public void BulkAddTransactions(IEnumerable<OlbTransaction> selectedTransactions)
        {
            if (selectedTransactions.Count() > 1)
            {
                SetProgressStatus(isShow: true);
                // The worker waits 100 ms before marshaling back. This gives the dispatcher time
                // to handle the popup opening before LaunchAddWorkflow takes over the UI thread
                // inside Invoke.
                ThreadPool.QueueUserWorkItem(state =>
                {
                    Thread.Sleep(100);
                    Dispatcher.Invoke(() =>
                    {
                        OlbWorkflowModel.GetInstance().LaunchAddWorkflow(selectedTransactions);
                        SetProgressStatus(isShow: false);
                    });
                });
            }
            else
            {
                OlbWorkflowModel.GetInstance().LaunchAddWorkflow(selectedTransactions);
            }
        }

        /// <summary>
        /// This static request flag is read and cleared in
        /// dGridTransactionDetails_SelectionChanged, which then resets the grid to its first cell.
        /// </summary>
        public static bool ResetSelectedItem = false;

        /// <summary>
        /// Dispatcher.Invoke blocks the calling thread until the popup state has changed, so this
        /// is safe to call from the UI thread or a worker thread.
        /// </summary>
        private void SetLoadingStatus(bool value)
        {
            Dispatcher.Invoke(() =>
            {
                LoadingView.IsOpen = value;
            });
        }

        /// <summary>
        /// This does not go through the dispatcher, so it must be called on the UI thread. Both
        /// callers do so, either directly or inside Dispatcher.Invoke.
        /// </summary>
        private void SetProgressStatus(bool isShow)
        {
            ProgressView.IsOpen = isShow;
        }

        private void dGridTransactionDetails_Loaded(object sender, RoutedEventArgs e)
        {
            ResetSelectedItemInGrid();
        }

        /// <summary>
        /// Loading is turned on as soon as the control loads, and the color bar is bound to the
        /// shared InteractiveColorBarViewModel instance.
        /// </summary>
        private void View_OnLoaded(object sender, RoutedEventArgs e)
        {
            OlbWorkflowModel.GetInstance().SetLoading(true);

            // This expects the DatePicker templates to be applied by Loaded, so that PART_Button
            // is found and can get the DatePickerButtonTemplate resource.
            Button presentationElement = (Button)minTransactonDate.Template.FindName("PART_Button", minTransactonDate);
            presentationElement.Template = (ControlTemplate)this.olbWin.FindResource("DatePickerButtonTemplate");

            Button presentationElement_Max_Date = (Button)maxTransactonDate.Template.FindName("PART_Button", maxTransactonDate);
            presentationElement_Max_Date.Template = (ControlTemplate)this.olbWin.FindResource("DatePickerButtonTemplate");

            ColorBarControl.DataContext = InteractiveColorBarViewModel.CurrentInstance;
            InteractiveColorBarViewModel.CurrentInstance.IsTransactionListInvoked=true;
        }

        private void View_OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Unloading the view shows a campaign, passing the same constant for both arguments.
            FeatureBridgeProxy.ShowCampaign(DTM_CAMPAIGN_ID_BANKFEED, DTM_CAMPAIGN_ID_BANKFEED);
        }

        /// <summary>
        /// This is true while dGridTransactionDetails_KeyUp injects synthetic key presses. It stops
        /// DataGridCell_GotFocus from forcing edit mode on the cells those keys move focus to.
        /// </summary>
        private bool donotProcessGotFocusForProgrammaticKeyPress = false;
        /// <summary>
        /// This flag carries over from one KeyUp to the next. It is set when a navigation key lands
        /// on an ACCOUNT, PAYEE or CLASS column while WinformComboboxEnabled is false. The next
        /// KeyUp that reaches the Up/Down replay then skips re-sending the arrow key once and
        /// clears the flag.
        /// </summary>
        private bool donotSendUpDownKeyIfAutoMatchAdjacent = false;

        /// <summary>
        /// This puts a newly focused, enabled cell into edit mode once. Example: focusing A edits
        /// A, focusing A again does nothing, focusing B edits B, and returning to A edits A again.
        /// </summary>
        private void DataGridCell_GotFocus(object sender, System.EventArgs e)
        {
            if (donotProcessGotFocusForProgrammaticKeyPress)
                return;

            if (sender is DataGridCell cell && cell.IsEnabled)
            {
                if (cell != lastCellForIsEditing)
                {
                    cell.IsEditing = true;
                    lastCellForIsEditing = cell;
                }
            }
        }

        /// <summary>
        /// This is static, so the last cell made editable is remembered across every instance of
        /// the view.
        /// </summary>
        private static DataGridCell lastCellForIsEditing;

        /// <summary>
        /// BeginEdit runs first. The method then finds the cell container for the selected item at
        /// the current column and makes sure that cell is focused, selected and editing. It returns
        /// early when there is no selection, or when a row or cell container has not been
        /// generated. Any exception is logged and not rethrown.
        /// </summary>
        private void SetCellEdit()
        {
            dGridTransactionDetails.BeginEdit();

            try
            {
                if (dGridTransactionDetails.SelectedItem == null)
                {
                    return;
                }
                // DisplayIndex is the column's on-screen position, which matches the order of the
                // cells the presenter generates. If there is no current cell, the exception that
                // follows is caught and logged below.
                int columnIndex = dGridTransactionDetails.CurrentCell.Column.DisplayIndex;

                // ContainerFromItem returns null for rows that have no generated container, such
                // as virtualized rows scrolled out of view.
                DataGridRow row = dGridTransactionDetails.ItemContainerGenerator.ContainerFromItem(dGridTransactionDetails.SelectedItem) as DataGridRow;
                if (row == null)
                {
                    return;
                }

                DataGridCellsPresenter presenter = VisualTreeHelperExt.FindChildByType<DataGridCellsPresenter>(row);
                if (presenter == null)
                {
                    return;
                }

                DataGridCell cell = presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
                if (cell == null)
                {
                    return;
                }
                if (!cell.IsFocused)
                {
                    cell.Focus();
                }
                if (!cell.IsSelected)
                {
                    cell.IsSelected = true;
                }
                if (!cell.IsEditing)
                {
                    cell.IsEditing = true;
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Navigation keys on the ACCOUNT, PAYEE, ACTION, CLASS and CHECKBOX columns, matched by
        /// header text, end with the new current cell put back into edit mode. The checks before
        /// that leave a key alone while a dropdown or combo box is dealing with it. Keys on other
        /// columns are left to the grid's default behavior.
        /// </summary>
        private void dGridTransactionDetails_KeyUp(object sender, KeyEventArgs args)
        {
            if (dGridTransactionDetails.CurrentColumn == null || dGridTransactionDetails.CurrentColumn.Header == null)
            {
                return;
            }

            // Modifiers must be exactly Control here. That is why Ctrl+Shift+Right skips this
            // branch and moves focus to MemoCheck instead.
            if (Keyboard.Modifiers == (ModifierKeys.Control) && args.Key == Key.Right)
            {
                BatchActionsButton.Focus();
                return;
            }
            else if (args.Key == Key.Right && (Keyboard.Modifiers & (ModifierKeys.Shift | ModifierKeys.Control)) == (ModifierKeys.Control | ModifierKeys.Shift))
            {
                MemoCheck.Focus();
                return;
            }

            if ((dGridTransactionDetails.CurrentColumn.Header.ToString()) == "ACCOUNT" || (dGridTransactionDetails.CurrentColumn.Header.ToString()) == "PAYEE" || (dGridTransactionDetails.CurrentColumn.Header.ToString() == "ACTION") || (dGridTransactionDetails.CurrentColumn.Header.ToString()) == "CLASS" || (dGridTransactionDetails.CurrentColumn.Header.ToString()) == "CHECKBOX")
            {
                // In PAYEE, Shift+Up and Shift+Down are left alone so the payee control can handle
                // them.
                if (dGridTransactionDetails.CurrentColumn.Header.ToString() == "PAYEE" && Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    if (args.Key == Key.Up || args.Key == Key.Down)
                    {
                        return;
                    }
                }

                // While the ACTION dropdown is open, arrow keys and Shift belong to its list.
                // isActionDropDownOpen is kept up to date by ActionCombo_PreviewKeyDown and
                // SplitButton_KeyDown.
                if (Keyboard.Modifiers == ModifierKeys.Shift || args.Key == Key.Down || args.Key == Key.Up)
                {
                    if (dGridTransactionDetails.CurrentColumn.Header.ToString() == "ACTION" && isActionDropDownOpen)
                    {
                        return;
                    }
                }

                // The same rule applies while the model reports that a WPF combo box is open.
                if (Keyboard.Modifiers == ModifierKeys.Shift || args.Key == Key.Down || args.Key == Key.Up)
                {
                    if (OlbWorkflowModel.GetInstance().WPFComboBoxOpen)
                    {
                        return;
                    }
                }

                // If current cell header is PAYEE and key_pressed is shift or shift+tab.
                if (dGridTransactionDetails.CurrentColumn.Header.ToString() == "PAYEE")
                {
                    // In PAYEE, a bare Shift key or Shift+Tab returns here, so focus is not pushed
                    // back into the cell being left.
                    if (args.Key == Key.LeftShift || args.Key == Key.RightShift || (args.Key == Key.Tab && Keyboard.Modifiers == ModifierKeys.Shift))
                    {
                        return;
                    }
                }

                if (args.Key == Key.Tab || args.Key == Key.LeftShift || args.Key == Key.RightShift
                    || args.Key == Key.Return || args.Key == Key.Down || args.Key == Key.Up || args.Key == Key.Left
                    || args.Key == Key.Right)
                {

                    // When WinformComboboxEnabled is false, the three combo columns skip
                    // re-editing and instead set the flag that suppresses the next arrow replay.
                    if (!OlbWorkflowModel.GetInstance().WinformComboboxEnabled)
                    {
                        if (dGridTransactionDetails.CurrentColumn.Header.ToString() == "ACCOUNT" ||
                            dGridTransactionDetails.CurrentColumn.Header.ToString() == "PAYEE" ||
                            dGridTransactionDetails.CurrentColumn.Header.ToString() == "CLASS")
                        {
                            donotSendUpDownKeyIfAutoMatchAdjacent = true;
                            return;
                        }
                    }
                    // This runs after the key has already moved the current cell, so it is the
                    // destination cell that enters edit mode.
                    SetCellEdit();

                    // This is set before any synthetic input is sent and cleared at the end of the
                    // block, so that focus changes caused by that input do not trigger edit mode
                    // in GotFocus.
                    donotProcessGotFocusForProgrammaticKeyPress = true;


                    // On the combo and action columns, the arrow key is replayed as a KeyDown so
                    // that the control now editing receives it. Edit mode is then applied again to
                    // the resulting cell.
                    if (args.Key == Key.Up || args.Key == Key.Down)
                    {
                        if (dGridTransactionDetails.CurrentColumn.Header.ToString() == "ACCOUNT" ||
                            dGridTransactionDetails.CurrentColumn.Header.ToString() == "PAYEE" ||
                            dGridTransactionDetails.CurrentColumn.Header.ToString() == "CLASS" ||
                            dGridTransactionDetails.CurrentColumn.Header.ToString() == "ACTION")
                        {
                            if (!donotSendUpDownKeyIfAutoMatchAdjacent)
                            {
                                // The synthetic event uses the primary keyboard's active source
                                // and a timestamp of zero. Setting RoutedEvent to KeyDownEvent is
                                // what allows ProcessInput to raise it.
                                var e = new KeyEventArgs(Keyboard.PrimaryDevice,
                                                    Keyboard.PrimaryDevice.ActiveSource, 0, args.Key);
                                e.RoutedEvent = Keyboard.KeyDownEvent;
                                InputManager.Current.ProcessInput(e);
                            }
                            SetCellEdit();
                        }
                    }
                    // This is cleared on every pass that gets this far, so the suppression affects
                    // only one replay.
                    donotSendUpDownKeyIfAutoMatchAdjacent = false;
                    // If focus is still on the DataGridCell itself rather than on a control inside
                    // it, and no modifier is held, a synthetic Tab KeyDown is injected.
                    if (Keyboard.FocusedElement is DataGridCell && Keyboard.Modifiers == ModifierKeys.None)
                    {
                        var e = new KeyEventArgs(Keyboard.PrimaryDevice,
                                            Keyboard.PrimaryDevice.ActiveSource, 0, Key.Tab);
                        e.RoutedEvent = Keyboard.KeyDownEvent;
                        InputManager.Current.ProcessInput(e);
                    }
                    donotProcessGotFocusForProgrammaticKeyPress = false;
                }
            }
        }

        /// <summary>
        /// Both the button-down and button-up flags are sent in a single call, producing one left
        /// click at the current cursor position.
        /// </summary>
        public static void DoMouseClick()
        {
            const int MOUSEEVENTF_LEFTDOWN = 0x0002;
            const int MOUSEEVENTF_LEFTUP = 0x0004;
            const int MOUSEEVENTF_RIGHTDOWN = 0x0008;
            const int MOUSEEVENTF_RIGHTUP = 0x0010;
            mouse_event(MOUSEEVENTF_LEFTDOWN | MOUSEEVENTF_LEFTUP, 0, 0, 0, 0);
        }

        /// <summary>
        /// On ACCOUNT or CLASS, unless a Winform combobox is being edited, the click first puts the
        /// cell into edit mode. If the pointer is over a TextBlock or over no element at all, a
        /// second, synthetic click is sent at the cursor. Over any other element the handler
        /// returns. e.Handled is never set, so the original click always continues to route.
        /// </summary>
        private void dGridTransactionDetails_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (dGridTransactionDetails.CurrentColumn == null || dGridTransactionDetails.CurrentColumn.Header == null)
            {
                return;
            }
            if ((dGridTransactionDetails.CurrentColumn.Header.ToString()) == "ACCOUNT" || (dGridTransactionDetails.CurrentColumn.Header.ToString() == "CLASS"))
            {
                if (!OlbWorkflowModel.GetInstance().WinformComboboxEditing)
                {
                    SetCellEdit();
                    if (e.MouseDevice.DirectlyOver is TextBlock)
                    {
                        DoMouseClick();
                    }
                    else if (e.MouseDevice.DirectlyOver != null)
                    {
                        return;
                    }
                    else
                    {
                        DoMouseClick();
                    }
                }
            }
        }

        /// <summary>
        /// The editing element is searched for three named combo boxes, and each one found receives
        /// focus in turn. If more than one is found, the last one focused keeps the focus.
        /// </summary>
        private void dGridTransactionDetails_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            /* focus the relevant combo box on opening */

            var vendorComboBox = e.EditingElement.FindName("VendorColumnCombo") as VendorComboboxQB;
            if (vendorComboBox != null)
            {
                vendorComboBox.Focus();
            }

            var accountComboBox = e.EditingElement.FindName("AccountColumnCombo") as AccountComboboxQB;
            if (accountComboBox != null)
            {
                accountComboBox.Focus();
            }

            var classComboBox = e.EditingElement.FindName("TargClassCombo") as ClassComboboxQB;
            if (classComboBox != null)
            {
                classComboBox.Focus();
            }
        }

        /* Open things in the post to column on hitting return key */
        private void ActionCombo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Any modifier, including Shift+Tab, lets the key pass through with no special
            // handling.
            if (Keyboard.Modifiers != ModifierKeys.None)
            {
                return;
            }

            if (sender is ComboBox cmb)
            {
                // With the list closed, Return on a row that has an account starts the row-add
                // action. BeginInvoke queues the call so that this key handler finishes before the
                // workflow starts.
                if (!cmb.IsDropDownOpen)
                {

                    var transaction = dGridTransactionDetails.SelectedItem as OlbTransaction;
                    if (transaction != null && !string.IsNullOrEmpty(transaction.Account)
                        && e.Key == Key.Return)
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                            OlbWorkflowModel.GetInstance().LaunchRowActionAdd(transaction)));
                        e.Handled = true;
                    }

                    isActionDropDownOpen = false;

                    if (e.Key == Key.Up)
                    {
                        cmb.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                    }
                    else if (e.Key == Key.Down)
                    {
                        cmb.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                    }
                    else if (e.Key == Key.Left)
                    {
                        cmb.MoveFocus(new TraversalRequest(FocusNavigationDirection.Left));
                    }
                    else if (e.Key == Key.Right)
                    {
                        cmb.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
                    }

                    // With the list closed, every key except Tab is marked handled, so arrows
                    // cannot open the ComboBox or change its selection. Tab continues to normal
                    // focus navigation.
                    if (e.Key != Key.Tab)
                    {
                        e.Handled = true;
                    }
                }
                else
                {
                    // With the list open, Tab moves focus away from the combo box. Other keys
                    // reach the open list untouched.
                    isActionDropDownOpen = true;
                    if (e.Key == Key.Tab)
                    {
                        if (Keyboard.Modifiers == ModifierKeys.Shift)
                        {
                            cmb.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                        }
                        else
                        {
                            cmb.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This returns the control's bounds in screen coordinates. An unrecognised id returns an
        /// empty Rect at (0,0). Example: top-left at (100,200) and bottom-right at (400,230) give
        /// X=100, Y=200, Width=300, Height=30. Converting both corners, rather than using
        /// ActualWidth directly, keeps any scaling applied by PointToScreen in the size.
        /// PointToScreen throws if the control is not attached to a presentation source.
        /// </summary>
        public Rect GetFtuRect(long ftuId)
        {
            Rect FtuRect = new Rect();

            switch (ftuId)
            {
                case COLOR_BAR_FTU_ID:
                    {
                        Point ptControlTopLeft = new Point(0, 0);
                        ptControlTopLeft = this.ColorBarControl.PointToScreen(ptControlTopLeft);
                        FtuRect.X = ptControlTopLeft.X;
                        FtuRect.Y = ptControlTopLeft.Y;

                        Point ptControlBottomRight;
                        ptControlBottomRight = new Point();
                        ptControlBottomRight.X = this.ColorBarControl.ActualWidth;
                        ptControlBottomRight.Y = this.ColorBarControl.ActualHeight;
                        ptControlBottomRight = this.ColorBarControl.PointToScreen(ptControlBottomRight);

                        FtuRect.Width = ptControlBottomRight.X - FtuRect.X;
                        FtuRect.Height = ptControlBottomRight.Y - FtuRect.Y;
                    }
                    break;
                case RULES_BTN_FTU_ID:
                    {
                        Point ptControlTopLeft = new Point(0, 0);
                        ptControlTopLeft = this.OLBToolBar.OlbRulesButton.PointToScreen(ptControlTopLeft);
                        FtuRect.X = ptControlTopLeft.X;
                        FtuRect.Y = ptControlTopLeft.Y;

                        Point ptControlBottomRight;
                        ptControlBottomRight = new Point();
                        ptControlBottomRight.X = this.OLBToolBar.OlbRulesButton.ActualWidth;
                        ptControlBottomRight.Y = this.OLBToolBar.OlbRulesButton.ActualHeight;
                        ptControlBottomRight = this.OLBToolBar.OlbRulesButton.PointToScreen(ptControlBottomRight);

                        FtuRect.Width = ptControlBottomRight.X - FtuRect.X;
                        FtuRect.Height = ptControlBottomRight.Y - FtuRect.Y;
                    }
                    break;
                default:
                    break;
            }

            return FtuRect;
        }

        /// <summary>
        /// Any one of the three request flags triggers a single reset to the first cell. All three
        /// are then cleared, so each request causes only one reset.
        /// </summary>
        private void dGridTransactionDetails_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OlbWorkflowViewModel viewModel = DataContext as OlbWorkflowViewModel;
            if (viewModel.SelectedIndexNeedsReset || ResetSelectedItem || dGridTransactionDetails.IsResetSelectionRequired)
            {
                ResetSelectedItemInGrid();
                viewModel.SelectedIndexNeedsReset = false;
                ResetSelectedItem = false;
                dGridTransactionDetails.IsResetSelectionRequired = false;
            }
        }

        /// <summary>
        /// This returns without doing anything while either date picker's dropdown is open, so the
        /// calendar keeps keyboard focus. An empty grid is left unchanged. Otherwise the first row
        /// is scrolled into view and its first column becomes the current cell. The method assumes
        /// Columns[0] exists whenever the grid has items.
        /// </summary>
        public void ResetSelectedItemInGrid()
        {
            if (minTransactonDate.IsDropDownOpen || maxTransactonDate.IsDropDownOpen)
            {
                return;
            }

            if (dGridTransactionDetails.Items != null)
            {
                if (dGridTransactionDetails.Items.Count > 0)
                {
                    dGridTransactionDetails.Focus();
                    dGridTransactionDetails.ScrollIntoView(dGridTransactionDetails.Items[0], dGridTransactionDetails.Columns[0]);
                    dGridTransactionDetails.CurrentCell = new
                                DataGridCellInfo(dGridTransactionDetails.Items[0],
                                                                          dGridTransactionDetails.Columns[0]);
                    // An edit is begun and then committed at once, which leaves the first cell
                    // current but not in edit mode.
                    dGridTransactionDetails.BeginEdit();
                    dGridTransactionDetails.CommitEdit();
                }
            }
        }

        /// <summary>
        /// This moves keyboard focus onto the error label.
        /// </summary>
        public void FocusErrorLabel()
        {
            lblErrorBox.Focus();
        }

        /// <summary>
        /// This is set when a combo handler sees its dropdown open and cleared when it sees it
        /// closed. KeyUp and PreviewKeyDown read it to leave keys to the open list.
        /// </summary>
        bool isActionDropDownOpen = false;
        /// <summary>
        /// This mirrors the batch-actions menu state and is written in BatchActionsButton_KeyDown.
        /// </summary>
        bool isBatchActionDropDownOpen = false;

        private void olbWin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (dGridTransactionDetails.CurrentColumn != null)
            {
                var header = dGridTransactionDetails.CurrentColumn.Header;

            }
        }

        /// <summary>
        /// This walks up the visual tree one parent per call, recursing as deep as the tree. It
        /// returns the first Window it finds, or null when it reaches the root without finding one.
        /// VisualTreeHelper.GetParent throws if the element is not a Visual or Visual3D.
        /// </summary>
        public static System.Windows.Window GetParentWindow(DependencyObject child)
        {
            var parent = VisualTreeHelper.GetParent(child);
            if (parent == null)
            {
                return null;
            }

            var parentWindow = parent as Window;
            if (parentWindow != null)
            {
                return parentWindow;
            }

            return GetParentWindow(parent);
        }


        /// <summary>
        /// An embedded combobox takes priority and receives the raw message on its native handle.
        /// If none is focused, a focused WPF payee text box handles cut, copy and paste itself and
        /// ignores other codes. If neither is focused, nothing happens.
        /// </summary>
        public void ExecuteKeyboardCommand(int msg)
        {
            if (EmbeddedCombobox.FocussedControl != null)
            {
                // SetControlInsideGrid is called on the focused control before the message is sent
                // to its handle.
                EmbeddedCombobox.FocussedControl.SetControlInsideGrid();
                SendMessage(EmbeddedCombobox.FocussedControl.Handle, msg, IntPtr.Zero, IntPtr.Zero);
            }
            else if (WPFQuickFillComboPayee.FocusedWPFEditableTextBox != null)
            {
                if (msg == 0x0300)//WM_CUT
                {
                    WPFQuickFillComboPayee.FocusedWPFEditableTextBox.Cut();
                }
                else if (msg == 0x0301)//WM_Copy
                {
                    WPFQuickFillComboPayee.FocusedWPFEditableTextBox.Copy();
                }
                else if (msg == 0x0302)//WM_Paste
                {
                    WPFQuickFillComboPayee.FocusedWPFEditableTextBox.Paste();
                }
            }
        }


        /// <summary>
        /// When DoFinishLaterForWPF returns true, pending transactions are processed behind the
        /// progress popup, using the same 100 ms thread-pool delay as BulkAddTransactions. When it
        /// returns false, nothing else happens.
        /// </summary>
        public void DoCloseQBFormTransactionList()
        {
            if (OlbWorkflowModel.GetInstance().DoFinishLaterForWPF())
            {
                SetProgressStatus(isShow: true);
                ThreadPool.QueueUserWorkItem(state =>
                {
                    Thread.Sleep(100);
                    Dispatcher.Invoke(() =>
                    {
                        OlbWorkflowModel.GetInstance().ProcessPendingTransactions();
                        SetProgressStatus(isShow: false);
                    });
                });
            }
        }

        /// <summary>
        /// On the CHECKBOX and ACTION columns, when the UseEnterAsTab preference is on, Return is
        /// swallowed and replaced by a synthetic Tab KeyDown. While the action dropdown is open,
        /// Return is left to the list so it can pick an item.
        /// </summary>
        private void dGridTransactionDetails_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (dGridTransactionDetails == null || dGridTransactionDetails.CurrentColumn == null)
            {
                return;
            }

            if ((dGridTransactionDetails.CurrentColumn.Header.ToString() == "CHECKBOX") || 
                ((dGridTransactionDetails.CurrentColumn.Header.ToString() == "ACTION")) )
            {
                var currentWorkflow = OlbWorkflowModel.GetInstance().GetCurrentWorkflow();
                if (currentWorkflow.GetPreference("UseEnterAsTab") && e.Key == Key.Return)
                {
                    if (isActionDropDownOpen)
                    {
                        return;
                    }

                    e.Handled = true;
                    {
                        KeyEventArgs key_e = new KeyEventArgs(Keyboard.PrimaryDevice,
                                            Keyboard.PrimaryDevice.ActiveSource, 0, Key.Tab);
                        key_e.RoutedEvent = Keyboard.KeyDownEvent;
                        InputManager.Current.ProcessInput(key_e);
                    }
                }
            }
        }

        /// <summary>
        /// A null transaction is ignored. Otherwise the model call is queued on the dispatcher, so
        /// it runs after the current input handler returns.
        /// </summary>
        public void LaunchRowActionAdd(OlbTransaction transaction)
        {
            if (transaction != null)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                    OlbWorkflowModel.GetInstance().LaunchRowActionAdd(transaction)));
            }
        }

        /// <summary>
        /// This works like ActionCombo_PreviewKeyDown but has no modifier check, no Return action
        /// and no Left or Right moves. It updates the same isActionDropDownOpen flag.
        /// </summary>
        private void SplitButton_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is ComboBox cmb)
            {
                if (!cmb.IsDropDownOpen)
                {
                    isActionDropDownOpen = false;
                    if (e.Key == Key.Up)
                    {
                        cmb.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                    }
                    else if (e.Key == Key.Down)
                    {
                        cmb.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                    }

                    if (e.Key != Key.Tab)
                    {
                        e.Handled = true;
                    }
                }
                else
                {
                    isActionDropDownOpen = true;
                    if (e.Key == Key.Tab)
                    {
                        if (Keyboard.Modifiers == ModifierKeys.Shift)
                        {
                            cmb.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                        }
                        else
                        {
                            cmb.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This is armed when an Alt SystemKey arrives and disarmed by the next KeyDown. In that
        /// next event, Down opens the batch menu below the button and Up closes it. Any other key
        /// disarms it and continues with normal handling.
        /// </summary>
        bool AltKeyPressed = false;
        private void BatchActionsButton_KeyDown(object sender, KeyEventArgs e)
        {
            if (AltKeyPressed == true)
            {
                AltKeyPressed = false;
                if (e.SystemKey == Key.Down)
                {
                    // The placement target and mode are set on every open, so the menu always
                    // appears directly under BatchActionsButton.
                    BatchActionsButton.DropDownContextMenu.PlacementTarget = BatchActionsButton;
                    BatchActionsButton.DropDownContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    BatchActionsButton.DropDownContextMenu.IsOpen = true;
                    return;
                }
                else if (e.SystemKey == Key.Up)
                {
                    BatchActionsButton.DropDownContextMenu.IsOpen = false;
                    return;
                }
            }

            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
            {
                AltKeyPressed = true;
                return;
            }

            // With the menu closed, Up and Down move focus to the previous or next element
            // relative to the menu. Every key except Tab is marked handled.
            if (!BatchActionsButton.DropDownContextMenu.IsOpen)
            {
                isBatchActionDropDownOpen = false;
                if (e.Key == Key.Up)
                {
                    BatchActionsButton.DropDownContextMenu.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                }
                else if (e.Key == Key.Down)
                {
                    BatchActionsButton.DropDownContextMenu.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }

                if (e.Key != Key.Tab)
                {
                    e.Handled = true;
                }
            }
            else
            {
                // With the menu open, Tab and Shift+Tab step forward or backward through it, and
                // other keys reach the menu untouched.
                isBatchActionDropDownOpen = true;
                if (e.Key == Key.Tab)
                {
                    if (Keyboard.Modifiers == ModifierKeys.Shift)
                    {
                        BatchActionsButton.DropDownContextMenu.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    }
                    else
                    {
                        BatchActionsButton.DropDownContextMenu.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    }
                }
            }
        }

        /// <summary>
        /// The item is selected on preview mouse-down, before the ComboBox does its own click
        /// handling. The explicit cast throws on any sender that is not a ComboBoxItem, so the null
        /// check only catches a null sender.
        /// </summary>
        private void StatusComboItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ComboBoxItem item = (ComboBoxItem)sender;
            if (item != null)
            {
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// This is the same selection-on-press behavior, used for the action combo's items.
        /// </summary>
        private void ActionComboItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ComboBoxItem item = (ComboBoxItem)sender;
            if (item != null)
            {
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// This is the same selection-on-press behavior, used for the transaction combo's items.
        /// </summary>
        private void TransactionComboItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ComboBoxItem item = (ComboBoxItem)sender;
            if (item != null)
            {
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// This is the same selection-on-press behavior, used for the payee items.
        /// </summary>
        private void PayeeWPF_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ComboBoxItem item = (ComboBoxItem)sender;
            if (item != null)
            {
                item.IsSelected = true;
            }
        }
    }
}
