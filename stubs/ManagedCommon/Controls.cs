// Stand-in for the controls of the host's shared library ManagedCommon, which is not available:
// a plain progress bar and a split button that opens its menu below itself.
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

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
        public ContextMenu DropDownContextMenu { get; set; }

        protected override void OnClick()
        {
            base.OnClick();
            DropDownContextMenu.DataContext = DataContext;
            DropDownContextMenu.PlacementTarget = this;
            DropDownContextMenu.Placement = PlacementMode.Bottom;
            DropDownContextMenu.IsOpen = true;
        }
    }
}
