// Stand-in for the host's online-banking control library, which is not available: the quick-fill
// combo boxes that the plug-in's cell editors are built on.
using System.Windows.Controls;

namespace OLBUICustomControlLibrary.WPF.Controls
{
    /// <summary>
    /// A Windows Forms combo box that completes typed text from its list.
    /// </summary>
    public class EmbeddedCombobox : System.Windows.Forms.ComboBox
    {
        /// <summary>
        /// The combo that has the keyboard focus, or null.
        /// </summary>
        public static EmbeddedCombobox FocussedControl;

        public bool IsInsideGrid { get; private set; }

        public EmbeddedCombobox()
        {
            AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
        }

        public void SetControlInsideGrid()
        {
            IsInsideGrid = true;
        }

        protected override void OnGotFocus(System.EventArgs e)
        {
            FocussedControl = this;
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(System.EventArgs e)
        {
            if (FocussedControl == this)
            {
                FocussedControl = null;
            }
            base.OnLostFocus(e);
        }
    }

    /// <summary>
    /// An editable WPF combo box whose text box is published while it has the keyboard focus.
    /// </summary>
    public class WPFQuickFillComboPayee : ComboBox
    {
        public static TextBox FocusedWPFEditableTextBox;

        public WPFQuickFillComboPayee()
        {
            IsEditable = true;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_EditableTextBox") is TextBox textBox)
            {
                textBox.GotFocus += (sender, e) => FocusedWPFEditableTextBox = textBox;
                textBox.LostFocus += (sender, e) =>
                {
                    if (FocusedWPFEditableTextBox == textBox)
                    {
                        FocusedWPFEditableTextBox = null;
                    }
                };
            }
        }
    }
}
