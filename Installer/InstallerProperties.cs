namespace BrilaLix.hyperDroid.Installer
{
    /// <summary>
    /// What one run of the installer works with: the folders, the kind of install, the user's
    /// choices and what the checks found.
    /// </summary>
    public class InstallerProperties
    {
        public string InstallDir { get; set; }
        public string DataDir { get; set; }
        public string GameManagerDir { get; set; }
        public string PrevVersionGameManagerDir { get; set; }
        public string BackupInstallDir { get; set; }
        public string BackupDataDir { get; set; }
        public string BackupGameManagerDir { get; set; }
        public bool IsUpgradeScenario { get; set; }
        public bool IsRecoverMode { get; set; }
        public bool IsLaunchAppPlayerOnInstallation { get; set; }
        public bool AppComm { get; set; } = true;
        public bool AppStoreAccess { get; set; } = true;
        public string InstallerExeName { get; set; }
        public string LogFilePath { get; set; }
        public int PreInstallCheckResults { get; set; }
        public int GlMode { get; set; }
        public int GlRenderMode { get; set; }
        public string GlRenderer { get; set; }
        public string GlVendor { get; set; }
        public string GlVersion { get; set; }
        public long AndroidDataSize { get; set; }
    }

    // Stage names reported through the worker's progress; each is also a locale key.
    public enum InstallerStages
    {
        PRE_INSTALL_CHECKS,
        CREATE_BACKUP,
        ROLLBACK_CREATE_BACKUP_FAILED,
        COPY_BRILALIX_FILES_FOLDERS,
        CREATE_BRILALIX_REGISTRY,
        CREATE_BRILALIX_SERVICES,
        RESTORE_BRILALIX_BACKUP,
        CREATE_SHORTCUTS,
        ROLLBACK_DELETE_FILES_FOLDERS
    }

    // Deploy, backup and recover codes are 0 or negative, so this one can't be mistaken for them.
    public enum InstallerCodes
    {
        PRE_INSTALL_CHECKS_FAILED = 100
    }

    public enum InstallStatus
    {
        STARTED,
        COMPLETED,
        FAILED
    }

    public enum InstallType
    {
        FRESH_INSTALL,
        UPGRADE_INSTALL,
        RECOVER_INSTALL,
        TI_INSTALL
    }
}
