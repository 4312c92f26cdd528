// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Notification
{
    public enum NotificationType
    {
        AccountNotActivated,
        AccountSuspended,
        BACKUP_ERROR_DEVICE_FULL,
        BackupError,
        CloudCreationSuccess,
        CloudFull,
        CloudMaintenance,
        CloudMigrated,
        CloudProtectionAvailable,
        CloudUpsell,
        FreeUseOverSoon,
        HelpSupport,
        OSMigration,
        OSMigrationNewMedia,
        OSMigrationOldRecovery,
        Overview,
        PremiumUpsell,
        RenewSubscription,
        RestoreCanceled,
        RestoreError,
        RestoreFail,
        RestoreFailed,
        RestoreTargetMissing,
        SERVER_MAINTENANCE,
        SERVER_STROAGE_IS_FULL,
        SetupScheduleForBackupDevice,
        SubscriptionDevice,
        SubscriptionRescue,
        TipsTricks,
        UpdateAvailable,
        UpdateFailed,
        Welcome,
    }
}
