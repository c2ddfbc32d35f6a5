/*
 * Places the product's desktop and start menu shortcuts during installation. Oem.Instance flags
 * pick the layout: a game manager layout under the data directory, or the standard launcher under
 * the install directory. CreateResources first removes every shortcut name the OEM lists for
 * deletion, then creates the new shortcuts, and last creates the library when the OEM asks for it.
 * A start menu shortcut is made only after the matching desktop shortcut has been created.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.ServiceProcess;
using BrilaLix.hyperDroid.InstallerUtils;
using BrilaLix.hyperDroid.Common;

namespace BrilaLix.hyperDroid.Installer
{
    internal class CreateBrilalixResources
    {
        /// <summary>
        /// Windows shell CSIDL values for the all-users desktop and the all-users start menu, so
        /// the desktop shortcut lands on the common desktop rather than the current user's.
        /// </summary>
        private const Int32 CSIDL_COMMON_DESKTOPDIRECTORY = 0x19;
        private const Int32 CSIDL_COMMON_STARTMENU = 0x16;

	/// <summary>
	/// Builds the shortcut from BrilaLix.exe and BrilaLix.ico inside gameManagerDir. Any exception
	/// here is logged and swallowed, so a failure never stops CreateResources from going on to the
	/// library step.
	/// </summary>
	internal void CreateGameManagerShortcutsAndIcons(String gameManagerDir)
        {
			try
			{
               	string icoLocation = Path.Combine(gameManagerDir, "BrilaLix.ico");
               	string gameManagerExePath = Path.Combine(gameManagerDir, "BrilaLix.exe");
               	String shortcutName = Oem.Instance.DesktopShortcutFileName;

               String commonDesktopFolder =
                       InstallerUtils.InstallerUtils.GetFolderPath(
                                                    CSIDL_COMMON_DESKTOPDIRECTORY);
               string desktopShortcutPath = Path.Combine(commonDesktopFolder, shortcutName);
               if (InstallerUtils.InstallerUtils.CreateShorcut(gameManagerExePath, desktopShortcutPath, icoLocation))
               {
                   // The start menu shortcut is created only after the desktop shortcut succeeds,
                   // from its name, as in the non game-manager branch.
                   InstallerUtils.InstallerUtils.CreateStartMenuShortcut(shortcutName);
               }
               // The taskbar pin runs whether or not the desktop shortcut was created.
               InstallerUtils.InstallerUtils.ExecutePinUnpinTaskBarExe(Strings.PinToTaskBar);
			}
			catch (Exception e)
			{
            	Logger.Error("got exception in creating gamemanager shortcuts, ignoring the errors err:{0}", e.ToString());
			}
        }
        /// <summary>
        /// The standard branch expects installDir to hold HD-StartLauncher.exe and ProductLogo.ico,
        /// and the game manager branch expects the BrilalixGameManager folder under dataDir.
        /// Exceptions outside the game manager helper are not caught here and reach the caller.
        /// </summary>
        internal void CreateResources(String installDir,
                                        String dataDir)
        {
            Logger.Info("CreateResources start");
            // delete the shortcuts
            BindingList<string> deleteShortcutFilename = Oem.Instance.DeleteDesktopShortcutFileNames;
            // Each listed name is removed both as a launcher shortcut and as a start menu shortcut
            // before any shortcut is created. If the current DesktopShortcutFileName is also in
            // the list, it is deleted and then created again below.
            if (deleteShortcutFilename.Count > 0)
            {
                foreach (string deleteIconFilename in deleteShortcutFilename)
                {
                    InstallerUtils.InstallerUtils.DeleteStartLauncherShortcut(deleteIconFilename);
                    InstallerUtils.InstallerUtils.DeleteStartMenuShortcut(deleteIconFilename);
                }
            }
           
            // create gamemanager icon and shortcuts            
            if (Oem.Instance.IsOemWithGameManagerData)
            {
                Logger.Info("Create shortcuts for gamemanager");
                CreateGameManagerShortcutsAndIcons(Path.Combine(dataDir, "BrilalixGameManager"));
            }
            else
            {
                Logger.Info("Creating shortcuts for non GM installation");
			
                // create icons
                {
                    string shortcutName = Oem.Instance.DesktopShortcutFileName;
                    // With no name, this branch creates neither the desktop nor the start menu
                    // shortcut.
                    if (!String.IsNullOrEmpty(shortcutName))
                    {
                        String commonDesktopFolder =
                                InstallerUtils.InstallerUtils.GetFolderPath(
                                                             CSIDL_COMMON_DESKTOPDIRECTORY);
                        string desktopShortcutPath = Path.Combine(commonDesktopFolder, shortcutName);
                        string icoLocation = installDir + @"\ProductLogo.ico";
                        string startLauncherExePath = Path.Combine(installDir,
                                                        @"HD-StartLauncher.exe");
                        // create shortcut
                        if (InstallerUtils.InstallerUtils.CreateShorcut(startLauncherExePath, desktopShortcutPath, icoLocation))
                        {
                            Logger.Info("the desktop shortcut created successfully, Now trying to create the start menu shortcut");
                            InstallerUtils.InstallerUtils.CreateStartMenuShortcut(shortcutName);
                        }
                    }
                }
            }
            // createlibrary
            if (Oem.Instance.IsLibraryShortcutToBeCreated)
            {
                // Runs after either branch, independent of whether any shortcut was created.
                InstallerUtils.InstallerUtils.CreateLibrary(installDir, dataDir);
            }
        }
    }
}
