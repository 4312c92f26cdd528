using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using STUIMvvmCommon.View;
using ViewBase = STUIMvvmCommon.View.ViewBase;

namespace STUIViews.Notification
{
    public class NotificationMainView : ViewBase
    {
        // A notification's DeleteCommand acts on its NotificationID, not on the whole item that the list's buttons pass:
        // a button per notification (its title) passes the ID.
        private readonly ItemsControl deleteCommand = new ItemsControl { ItemTemplate = new DataTemplate { VisualTree = DeleteButton() } };

        public NotificationMainView()
        {
            // A path-only binding resolves against the DataContext, so the list fills only once a
            // view model is set.
            this.deleteCommand.SetBinding(ItemsControl.ItemsSourceProperty, "Notifications");
        }

        /// <summary>
        /// Each button is built inside the item template, so its bindings resolve against its own
        /// notification and not against the page's view model.
        /// </summary>
        private static FrameworkElementFactory DeleteButton()
        {
            var button = new FrameworkElementFactory(typeof(Button));
            button.SetBinding(ContentControl.ContentProperty, new Binding("TitleLabel"));
            button.SetBinding(ButtonBase.CommandProperty, new Binding("DeleteCommand"));
            button.SetBinding(ButtonBase.CommandParameterProperty, new Binding("NotificationID"));
            return button;
        }
    }
}
