// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace WCFComm
{
    public enum ToasterMessageEnum
    {
        ADR_ARCHIVED_REFRESH_DETECTION,
        BACKUPPROCESSLNCH_MSG,
        BACKUP_ERROR_DEVICE_FULL,
        BUSY_ICON,
        CDPSettingsChanged_Successfully,
        CDP_ACTIVATION_CHANGE,
        ClearRestoreNotifEvent,
        FIRST_UPGRADE,
        HlpToaster_Detach,
        HlpToaster_DisableRelaunch,
        HlpToaster_EnableCancel,
        HlpToaster_EnableRelaunch,
        HlpToaster_Update,
        IDLE_ICON,
        MSG_ACTION_MODIF_PROFIL,
        MessageReportsDeleted,
        ONLINEBACKUP_BACKUPRESTORE_START_BACKUP,
        ONLINEBACKUP_DASHBOARD_START,
        ONLINEBACKUP_DASHBOARD_STOP,
        ONLINEBACKUP_PULSE_STOP,
        ONLINEBACKUP_TOASTER_QUIT,
        ORBROfflineCDPChanged,
        ORBRScheduleCDPChanged,
        ProtectionIndChgNotifMsg,
        ProtectionIndexChange,
        SCHEDULER_END_TASK,
        SCHEDULER_PERFORMING_TASK,
        SCHEDULER_PERFORMING_TASK_SCHEDULE,
        SHOWTOASTER_CLOUDACTIVATION,
        SHOWTOASTER_CLOUDDEACTIVATION,
        TOASTERMSG_DBRUIISMINIZED,
        ToasterMessage_RMC_Creation_Done,
        ToasterRecoveryMediaRefresh,
        UpgradeSucceeded,
        api_ToasterNewSchedulerInfoForActivatedProfile,
        toasterLaunchProtectionListView,
        toasterOLTabSendCommand,
    }
}
