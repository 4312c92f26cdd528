namespace STUIMvvmCommon.View
{
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;

    public class BrowseArchiveContentView : ViewBase
    {
        // SelectUnSelectAllFileArchiveCommand takes the true/false to give every file: a check box passes its own state.
        private readonly CheckBox selectUnSelectAllFileArchive = new CheckBox();

        public BrowseArchiveContentView()
        {
            this.selectUnSelectAllFileArchive.SetBinding(ButtonBase.CommandProperty, "SelectUnSelectAllFileArchiveCommand");
            // The parameter is this check box's IsChecked at the time of the click, already
            // toggled, so checking selects every file and unchecking clears them all.
            this.selectUnSelectAllFileArchive.SetBinding(ButtonBase.CommandParameterProperty, new Binding("IsChecked") { RelativeSource = RelativeSource.Self });
        }
    }
}
