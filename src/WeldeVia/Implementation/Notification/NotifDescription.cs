using System;
using STUICore.Notification;
using System.Windows.Input;

namespace WeldeVia.Implementation.Notification
{
    /// <summary>
    /// Select all element to be displayed inside
    /// a notification element
    /// </summary>
    public class NotifDescription
    {
        /// <summary>
        /// Title label 
        /// </summary>
        public string TitleLabel { get; set; }

        /// <summary>
        /// Descripton text
        /// </summary>
        public string DescripLabel { get; set; }

        /// <summary>
        /// Label of button if exist, may be null if no button
        /// is required
        /// </summary>
        public string BtnLabel { get; set; }

        /// <summary>
        /// button action if exist, may be not null if required
        /// </summary>
        public ICommand BtnCommand { get; set; }

        /// <summary>
        /// Specified if the current notification has a button
        /// </summary>
        public bool HasCommand { get; set; }


        /// <summary>
        /// Creation date of notification
        /// </summary>
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Notification criticality
        /// </summary>
        public CriticalityEnum Criticality { get; set; }

        /// <summary>
        /// Delete current notification
        /// </summary>
        public ICommand DeleteCommand { get; set; }

        /// <summary>
        /// Notification ID
        /// </summary>
        public int NotificationID { get; set; }

        /// <summary>
        /// Type of Notification (Message, Log, Alert)
        /// </summary>
        public NotificationType NotifType { get; set; }
    }
}
