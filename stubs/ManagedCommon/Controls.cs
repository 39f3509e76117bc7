// Stand-in for the controls of the host's shared library ManagedCommon, which is not available:
// a plain progress bar and a split button that opens its menu below itself.
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace ManagedCommon.Windows
{
    public class CustomProgressBarView : ProgressBar
    {
        public CustomProgressBarView()
        {
            IsIndeterminate = true;
            Width = 200;
            Height = 16;
        }
    }
}

namespace ManagedCommon.UserControls
{
    public class SplitButton : Button
    {
        private ContextMenu _dropDownContextMenu;

        /// <summary>
        /// The menu's DataContext follows the button's.
        /// </summary>
        public ContextMenu DropDownContextMenu
        {
            get { return _dropDownContextMenu; }
            set
            {
                _dropDownContextMenu = value;
                _dropDownContextMenu.SetBinding(DataContextProperty, new Binding("DataContext") { Source = this });
            }
        }

        protected override void OnClick()
        {
            base.OnClick();
            DropDownContextMenu.PlacementTarget = this;
            DropDownContextMenu.Placement = PlacementMode.Bottom;
            DropDownContextMenu.IsOpen = true;
        }
    }
}
