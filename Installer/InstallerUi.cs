/*
 * Drives a Windows Forms installer wizard and the background install it starts, or runs that
 * install with no window when the Oem settings turn the UI off. With UI, InitializeComponents
 * builds six full-size panels at the same spot, and button handlers move between them by toggling
 * Visible and re-parenting the shared logo: terms, data folder, store options, progress, then
 * completed or failed. The Install button starts a BackgroundWorker whose DoWork runs pre-install
 * checks, an optional backup or recover cleanup, deployment and rollback, and reports stage names
 * that the progress handler looks up in the localization table. Its completion handler turns the
 * returned code into a screen or a process exit code. Static fields hold the scale factor, the
 * localized strings, the checkbox flags and the form instance, so the static exit helpers can
 * reach them.
 */
using BrilaLix.hyperDroid.Common;
using BrilaLix.hyperDroid.InstallerUtils;

using CodeTitans.JSon;

using Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;

namespace BrilaLix.hyperDroid.Installer
{
    /// <summary>
    /// The form is built and shown only when the UI is enabled; otherwise the instance exists just
    /// to own the background worker and its completion handling.
    /// </summary>
    public class InstallerUi : Form
    {
        /// <summary>
        /// Indexes passed to GDI GetDeviceCaps: horizontal and vertical logical DPI, the vertical
        /// resolution this process sees, and the desktop's physical vertical resolution.
        /// InitializeComponents uses three of them to derive the scale.
        /// </summary>
        public enum DeviceCap
        {
            LOGPIXELSX = 88,
            LOGPIXELSY = 90,
            VERTRES = 10,
            DESKTOPVERTRES = 117
        }

        #region Import functions

        /// <summary>
        /// Returns a native cursor handle for a .cur file path; ActuallyLoadCursor wraps it in a
        /// managed Cursor.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr LoadCursorFromFile(string fileName);

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int which);

        [DllImport("gdi32.dll", CharSet=CharSet.Auto, ExactSpelling=true, SetLastError=true)]
        public static extern int GetDeviceCaps(IntPtr hDC, int nIndex);

        [DllImport("user32.dll", EntryPoint="AnimateWindow")]
        public static extern bool AnimateWindow(IntPtr hwnd, int dwTime, int dwFlags);

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Bound to the SetClassLong export, which takes a 32-bit value; the SetClassLong wrapper
        /// below narrows its IntPtr to fit.
        /// </summary>
        [DllImport("user32.dll", EntryPoint="SetClassLong")]
        public static extern uint SetClassLongPtr32(HandleRef hWnd, int nIndex, uint dwNewLong);

        /// <summary>
        /// GetParentProcess calls this with information class 0, which fills the basic process
        /// information record; a return of zero is a success status.
        /// </summary>
        [DllImport("ntdll.dll")]
        private static extern int NtQueryInformationProcess(IntPtr processHandle, int processInformationClass, ref ParentProcessUtilities processInformation, int processInformationLength, out int returnLength);

        #endregion Import functions

        #region structs

        /// <summary>
        /// Laid out as six pointer-sized fields to match the native basic process information
        /// record, so Marshal.SizeOf gives the length the native call expects; of these fields, the
        /// code reads only the parent process id.
        /// </summary>
        public struct ParentProcessUtilities
        {
            internal IntPtr Reserved1;
            internal IntPtr PebBaseAddress;
            internal IntPtr Reserved2_0;
            internal IntPtr Reserved2_1;
            internal IntPtr UniqueProcessId;
            /// <summary>
            /// Id of the process that created this one; GetParentProcess converts it with ToInt32.
            /// </summary>
            internal IntPtr InheritedFromUniqueProcessId;
        }

        #endregion structs

        #region Fields

        #region Window class Styles

        /// <summary>
        /// Window class style bit that removes the title-bar close button; DisableCloseButton ORs
        /// it in for the duration of the install.
        /// </summary>
        private const int CP_NOCLOSE_BUTTON = 0x0200;
        /// <summary>
        /// Index that makes SetClassLong replace the window class style.
        /// </summary>
        private const int GCL_STYLE = -26;

        #endregion Window class Styles

        #region Animation Constants, used to play animation on enabling and disabling window

        /// <summary>
        /// Bit OR'd into the magnitude of a failed deploy code when the rollback also fails,
        /// keeping the sign; the failure screen tests it to choose the rollback-failed text.
        /// Example: -5 becomes -(5 | 0x10000) = -65541.
        /// </summary>
        private const int MARK_ROLLBACK_FAILURE = 0x10000;
        private const int SM_CXSCREEN = 0;
        private const int SM_CYSCREEN = 1;
        private const int AW_HOR_POSITIVE = 0x00000001;
        private const int AW_HOR_NEGATIVE = 0x00000002;
        private const int AW_VER_POSITIVE = 0x00000004;
        private const int AW_CENTER = 0x0000010;
        private const int AW_HIDE = 0x00010000;
        private const int AW_ACTIVATE = 0x00020000;
        private const int AW_SLIDE = 0x00040000;
        private const int AW_BLEND = 0x00080000;

        #endregion Animation Constants, used to play animation on enabling and disabling window

        private const int campaignNameLength = 32;

        public static object sSingleAction = new object();

        /// <summary>
        /// When set, SleepAndExit and HideInstallaterForm close it and set it back to null; both
        /// skip it while it is null.
        /// </summary>
        public static Mutex sInstallerLock;

        public delegate void MessageAction();

        public static string sSetupFilePath;

        private static string sLocale = CultureInfo.CurrentCulture.Name;
        /// <summary>
        /// Stays null until InitializeComponents loads the locale table, so only code that runs
        /// with the UI shown may index it.
        /// </summary>
        private static Dictionary<string, string> sLocalizedString = null;

        /// <summary>
        /// Captured from the thread that builds the form, in InitializeComponents.
        /// </summary>
        private SynchronizationContext mFormContext;

        // Labels
        private Panel mEulaPanel;
        private Label mLblWelcome;
        private Label mTermsLbl;
        private LinkLabel mLinkLbl;
        private Button mBtnTermsNext;

        private Panel mInstallDirPanel;
        private Label mLblSelectLocation;
        private TextBox mTextBoxSelectedLocation;
        private Button mBtnBrowse;
        private Button mBtnBrowseNext;
        /// <summary>
        /// Shown when the chosen data folder fails the write check in ShowMarketChecksScreen;
        /// hidden again when a folder is picked or the folder screen is re-entered.
        /// </summary>
        private Label mLblPermissionDenied;

        private Panel mMarketPanel;
        private Label mLblMarketDesc;
        private Label mLblAppStoreAccess;
        private Label mLblAppComm;
        private Button mBtnInstall;
        private PictureBox mPbChkAppStoreAccess;
        private PictureBox mPbChkAppComm;
        /// <summary>
        /// Static checkbox state, starting true to match the checked.png images the boxes are
        /// created with; the click handlers flip these, and the store and notification handlers
        /// also write the choice into installerProperties.
        /// </summary>
        private static bool sChkAppStoreStatus = true;
        private static bool sChkAppCommStatus = true;
        /// <summary>
        /// Read by ExitInstaller to decide whether to start the product; the failure screen forces
        /// it to false so Finish only exits.
        /// </summary>
        private static bool sChkLaunchBrilalix = true;
        private Button mBtnGoBack;

        private Panel mInstallPanel;
        private Label mLblInstalling;
        private PictureBox mPbMainImage;
        private Label mLblInstallProgress;
        private ProgressBar mProgressBar;

        private Panel mInstallCompletedPanel;
        private Label mLblInstalled;
        private PictureBox mPbMainImageInstalled;
        private PictureBox mPbChkLaunchBrilalix;
        private Label mLblLaunchBrilalix;
        private Button mBtnExit;

        private Panel mInstallFailedPanel;
        private Label mInstallFailedTitle;
        private Label mInstallFailedMessage;
        private PictureBox mInstallFailedPicture;

        /// <summary>
        /// One logo control shared by all screens: the screen handlers move it to whichever panel
        /// becomes visible, and several layouts are computed from its Bottom.
        /// </summary>
        private PictureBox mPbLogo;

        /// <summary>
        /// With these defaults the multiplier is 1, so RearrangePixel returns its input unchanged
        /// until InitializeComponents measures the screen.
        /// </summary>
        public static int sDpi = 96;
        public static float sScaleMultiplier = 1.0f;
        public static string sProgramData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        public static string sSetupDir = Path.Combine(sProgramData, "BrilaLixSetup");
        public static string sImageDir = Path.Combine(sSetupDir, "Images");
        /// <summary>
        /// Set only in InitializeComponents, so it stays null when the installer runs without UI;
        /// the static exit helpers check for that.
        /// </summary>
        public static InstallerUi sThisForm = null;
        /// <summary>
        /// Null when the bundled font failed to load; SetFont then falls back to each control's
        /// current font.
        /// </summary>
        private static FontFamily sFontName;
        /// <summary>
        /// Outcome code from the worker, kept so ExitInstaller can exit with it; 0 means success.
        /// </summary>
        private int result = 0;
        private InstallerProperties installerProperties;

        /// <summary>
        /// Root folder for data, defaulting to the common application data folder. SetDataDirectory
        /// changes it, ShowDirectorySelectionScreen replaces it with the existing data folder on a
        /// reinstall, and ShowMarketChecksScreen tests it for write access.
        /// </summary>
        private string commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        private BackgroundWorker bwInstallProduct;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// The worker is wired first because both branches need it. With UI, the form is built and
        /// shown, and installation waits for the Install button. Without UI, no controls are
        /// created and the install starts at once, so the completion handler must not touch
        /// controls in that mode.
        /// </summary>
        public InstallerUi(InstallerProperties installerProperties)
        {
            Logger.Info("oem name : " + Oem.Instance.OEM);
            InitializeBackgroundWorker();
            this.installerProperties = installerProperties;
            if (Oem.Instance.IsShowUIDuringInstallationUninstallation)
            {
                Logger.Info("Showing UI");
                InitializeComponents();
                Show();
            }
            else
            {
                Logger.Info("Not showing UI, starting installation");
                // Without UI, every branch of the completion handler ends the process with
                // Environment.Exit.
                bwInstallProduct.RunWorkerAsync();
            }
        }

        #endregion Constructor

        /// <summary>
        /// Returns the process that started this one, or null when the query fails or that process
        /// is gone.
        /// </summary>
        public static Process GetParentProcess()
        {
            return GetParentProcess(Process.GetCurrentProcess().Handle);
        }

        public static Process GetParentProcess(IntPtr handle)
        {
            ParentProcessUtilities processInfo = new ParentProcessUtilities();
            int returnLength;
            // The length passed must equal the struct's marshalled size; any non-zero status
            // yields null.
            int status = NtQueryInformationProcess(handle, 0, ref processInfo, Marshal.SizeOf(processInfo), out returnLength);
            if (status != 0)
            {
                return null;
            }
            try
            {
                // GetProcessById throws ArgumentException when no process has that id, for example
                // when the parent has already exited; that case is mapped to null.
                return Process.GetProcessById(processInfo.InheritedFromUniqueProcessId.ToInt32());
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Scales a design value at 96 DPI by the current multiplier and truncates toward zero: at
        /// 1.25, 137 becomes 171 (from 171.25) and 38 becomes 47 (from 47.5).
        /// </summary>
        public static int RearrangePixel(int pixels)
        {
            return (int)(sScaleMultiplier * pixels);
        }

        #region Dynamic form resource loading

        /// <summary>
        /// Measures the screen to set the scale, loads the locale strings and the bundled font,
        /// then builds every panel and control up front, with only the terms panel visible. It must
        /// run before any screen handler, since those handlers assume all controls exist. Images,
        /// the font and the cursor are loaded from relative file names, so they resolve against the
        /// working directory.
        /// </summary>
        private void InitializeComponents()
        {
            // A Graphics object for the null window handle gives a device context for the screen;
            // the context is released before the Graphics object is disposed.
            Graphics lGraphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
            IntPtr hDC = lGraphics.GetHdc();
            InstallerUi.sDpi = InstallerUi.GetDeviceCaps(hDC, (int)InstallerUi.DeviceCap.LOGPIXELSX);
            int logicalScreenHeight = GetDeviceCaps(hDC, (int)InstallerUi.DeviceCap.VERTRES);
            int physicalScreenHeight = GetDeviceCaps(hDC, (int)InstallerUi.DeviceCap.DESKTOPVERTRES);
            lGraphics.ReleaseHdc(hDC);
            lGraphics.Dispose();
            // Ratio of the vertical resolution this process sees to the physical desktop
            // resolution, used to correct the DPI. Example: LOGPIXELSX 120 with both heights at
            // 1080 gives a factor of 1, sDpi 120 and a multiplier of 1.25; heights of 900 and 1200
            // give 0.75, sDpi 90 and a multiplier of 0.9375.
            float ScreenScalingFactor = (float)logicalScreenHeight /
                                         physicalScreenHeight; // 1.25 = 125%
            sDpi = (int)(sDpi * ScreenScalingFactor);
            sScaleMultiplier = sDpi / 96.0f;
            Logger.Info("sDpi: {0}", sDpi);
            // Locale files are read from ProgramData\Locales under the executable's base
            // directory, not from the machine-wide ProgramData folder.
            string installerLocalizationResourcePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                @"ProgramData\Locales");
            sLocalizedString = Locale.Strings.InitLocalization(installerLocalizationResourcePath);

            // A font failure is logged and ignored; sFontName then stays null, and SetFont falls
            // back for each control.
            try
            {
                PrivateFontCollection fonts = new PrivateFontCollection();
                fonts.AddFontFile("Lato.ttf");
                sFontName = fonts.Families[0];
            }
            catch (Exception ex)
            {
                Logger.Info("got exception in loading custom font ex:{0}", ex.ToString());
            }
            sThisForm = this;
            // store the synchronization context of thread
            mFormContext = SynchronizationContext.Current;
            ShowIcon = false;
            // Any close request for the window ends the whole process with -2 through
            // SleepAndExit.
            FormClosing += ClosingForm;
            // A failure to get the application icon is ignored.
            try
            {
                Icon = Utils.GetApplicationIcon();
            }
            catch (Exception)
            {
            }

            string title = "Installing BrilaLix...";
            // When the table has a Progress entry, that text is removed from the fixed title
            // wherever it occurs; otherwise the title is used unchanged.
            if (InstallerUi.sLocalizedString.ContainsKey("Progress"))
            {
                Name = title.Replace(InstallerUi.sLocalizedString["Progress"],"");
                Text = title.Replace(InstallerUi.sLocalizedString["Progress"], "");
            }
            else
            {
                Name = title;
                Text = title;
            }

            int formWidth = 800;
            int formHeight = 600;

            //Set scale multiplier based on screen height: 800x600 set as default. If it can not be supported, then multiplier value is set.
            int height = Utils.GetSystemHeight();
            // If the scaled 600-pixel form plus a 150-pixel margin would not fit the screen
            // height, the multiplier is recomputed from the height alone. This overrides the DPI
            // result, while sDpi keeps its value. Example: a multiplier of 1.5 needs 900 + 150 =
            // 1050 pixels; at a height of 900 the multiplier becomes 750 / 600 = 1.25, and the
            // form becomes 1000 by 750.
            if (height < (RearrangePixel(formHeight) + 150))
            {
                int heightPixel = height - 150;
                sScaleMultiplier = heightPixel / (formHeight * 1.0f);
            }

            formWidth = RearrangePixel(formWidth);
            formHeight = RearrangePixel(formHeight);

            Logger.Info("formWidth: {0}, formHeight: {1}", formWidth, formHeight);
            MaximizeBox = false;
            MinimizeBox = true;
            ClientSize = new Size(formWidth, formHeight);
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Color.White;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            // EULA Panel
            mEulaPanel = new Panel();
            mEulaPanel.Location = new Point(0, 0);
            mEulaPanel.Size = new Size(formWidth, formHeight);
            mEulaPanel.BackColor = Color.White;

            // Init Brilalix logo
            mPbLogo = new PictureBox();
            mPbLogo.BackgroundImage = Image.FromFile(@"logo.png");
            mPbLogo.BackgroundImageLayout = ImageLayout.Stretch;
            mPbLogo.Size = new Size(RearrangePixel(61), RearrangePixel(54));
            // Centered horizontally, with its vertical center at the scaled design y of 164.
            mPbLogo.Location = new Point(formWidth / 2 - mPbLogo.Width / 2,
                RearrangePixel(164) - mPbLogo.Height / 2);

            // Init Welcome label
            mLblWelcome = new Label();
            string welcomeStr = "Welcome to BrilaLix";
            if (sLocalizedString.ContainsKey("WelcomeToBrilaLix"))
            {
                welcomeStr = sLocalizedString["WelcomeToBrilaLix"];
            }
            mLblWelcome.Text = welcomeStr;
            mLblWelcome.ForeColor = Color.FromArgb(80, 80, 94);
            mLblWelcome.AutoSize = false;
            mLblWelcome.Left = 0;
            mLblWelcome.Width = formWidth;
            mLblWelcome.Height = RearrangePixel(60);
            mLblWelcome.Top = mPbLogo.Bottom + RearrangePixel(30);
            mLblWelcome.TextAlign = ContentAlignment.MiddleCenter;
            mLblWelcome.Dock = DockStyle.None;
            SetFont(mLblWelcome, 44);
            // Init terms label
            mTermsLbl = new Label();
            if (sLocalizedString.ContainsKey("ContinueStatement"))
            {
                mTermsLbl.Text = sLocalizedString["ContinueStatement"];
            }
            else
            {
                mTermsLbl.Text = "ContinueStatement";
            }
            SetFont(mTermsLbl, 18);
            mTermsLbl.AutoSize = false;
            mTermsLbl.TextAlign = ContentAlignment.MiddleCenter;
            mTermsLbl.Dock = DockStyle.None;
            mTermsLbl.Left = 0;
            mTermsLbl.Width = formWidth;
            mTermsLbl.Height = RearrangePixel(30);
            mTermsLbl.Top = mLblWelcome.Bottom + RearrangePixel(15);

            //Init Next button
            mBtnTermsNext = new Button();
            mBtnTermsNext.Size = new Size(RearrangePixel(137), RearrangePixel(38));
            // The buttons on the folder and store screens reuse this y from mTermsLbl even though
            // they sit on other panels, so the main button stays in one place across screens.
            mBtnTermsNext.Location = new Point(formWidth / 2 - mBtnTermsNext.Width / 2,
                mTermsLbl.Bottom + RearrangePixel(70));
            if (sLocalizedString.ContainsKey("Next"))
            {
                // The & prefix makes the first letter an Alt access key; the localized text gets
                // the same prefix.
                mBtnTermsNext.Text = "&"+sLocalizedString["Next"];
            }
            else
            {
                mBtnTermsNext.Text = "&Next";
            }
            mBtnTermsNext.UseVisualStyleBackColor = true;
            SetFont(mBtnTermsNext, 18);
            mBtnTermsNext.ForeColor = Color.White;
            // Leads to the folder screen, or straight to the store options screen when the product
            // is already installed.
            mBtnTermsNext.Click += ShowDirectorySelectionScreen;
            mBtnTermsNext.AutoSize = false;
            // Each button loads its own Image from the file, so the hover handlers can dispose and
            // replace one button's image without affecting the others.
            mBtnTermsNext.BackgroundImage = Image.FromFile(@"button.png");
            mBtnTermsNext.BackgroundImageLayout = ImageLayout.Stretch;
            mBtnTermsNext.FlatStyle = FlatStyle.Flat;
            mBtnTermsNext.FlatAppearance.BorderSize = 0;
            mBtnTermsNext.MouseEnter += TermsNextBtnMouseEnter;
            mBtnTermsNext.MouseLeave += TermsNextBtnMouseLeave;
            // Each button gets its own Cursor, built from the native handle that
            // ActuallyLoadCursor obtains.
            mBtnTermsNext.Cursor = ActuallyLoadCursor("Cursor.cur");

            //Init terms link
            mLinkLbl = new LinkLabel();
            mLinkLbl.Text = string.Format(@"Terms of Use/Privacy Policy");
            mLinkLbl.DisabledLinkColor = Color.Red;
            mLinkLbl.VisitedLinkColor = Color.Blue;
            mLinkLbl.LinkBehavior = LinkBehavior.HoverUnderline;
            mLinkLbl.LinkColor = Color.FromArgb(156, 157, 169);
            mLinkLbl.ForeColor = Color.Blue;
            mLinkLbl.LinkClicked += HandleLinkClick;
            // The link spans the whole text and carries the target address as LinkData, which
            // HandleLinkClick opens.
            mLinkLbl.Links.Add(0, mLinkLbl.Text.Length, "http://terms.legal.vendor.example");
            SetFont(mLinkLbl, 18);
            mLinkLbl.AutoSize = false;
            mLinkLbl.TextAlign = ContentAlignment.MiddleLeft;
            mLinkLbl.Dock = DockStyle.None;
            mLinkLbl.Width = formWidth;
            mLinkLbl.Size = new Size(formWidth - RearrangePixel(20), RearrangePixel(30));
            // Pinned near the bottom edge, 35 scaled pixels above the form's bottom.
            mLinkLbl.Location = new Point(RearrangePixel(10), formHeight - RearrangePixel(35));
            // Add controls to EULA panel
            mEulaPanel.Controls.Add(mPbLogo);
            mEulaPanel.Controls.Add(mLblWelcome);
            mEulaPanel.Controls.Add(mTermsLbl);
            mEulaPanel.Controls.Add(mBtnTermsNext);
            mEulaPanel.Controls.Add(mLinkLbl);

            // Installation Folder Selection Panel
            mInstallDirPanel = new Panel();
            mInstallDirPanel.Location = new Point(0, 0);
            mInstallDirPanel.Size = new Size(formWidth, formHeight);
            mInstallDirPanel.BackColor = Color.White;
            mInstallDirPanel.Visible = false;

            // Select Installation Directory Label
            mLblSelectLocation = new Label();
            if (sLocalizedString.ContainsKey("DataFolderLocation"))
            {
                mLblSelectLocation.Text = sLocalizedString["DataFolderLocation"];
            }
            else
            {
                mLblSelectLocation.Text = "DataFolderLocation";
            }
            mLblSelectLocation.ForeColor = Color.FromArgb(80, 80, 94);
            mLblSelectLocation.AutoSize = false;
            mLblSelectLocation.Left = RearrangePixel(70);
            mLblSelectLocation.Width = formWidth - RearrangePixel(70);
            mLblSelectLocation.Height = RearrangePixel(40);
            // Laid out under the logo even though the logo sits on the terms panel for now; the
            // logo is moved here when this screen is shown.
            mLblSelectLocation.Top = mPbLogo.Bottom + RearrangePixel(50);
            mLblSelectLocation.Dock = DockStyle.None;
            SetFont(mLblSelectLocation, 22);

            mTextBoxSelectedLocation = new TextBox();
            mTextBoxSelectedLocation.Location = new Point(mLblSelectLocation.Left,
                mLblSelectLocation.Bottom + RearrangePixel(5));
            mTextBoxSelectedLocation.Text = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            SetFont(mTextBoxSelectedLocation, 18);
            mTextBoxSelectedLocation.ForeColor = Color.FromArgb(138, 160, 174);
            mTextBoxSelectedLocation.Size = new Size(Width - RearrangePixel(145), RearrangePixel(80));
            mTextBoxSelectedLocation.AutoSize = true;
            // ReadOnly blocks typed edits, so the path changes only through the Browse dialog.
            mTextBoxSelectedLocation.ReadOnly = true;

            mLblPermissionDenied = new Label();
            if (sLocalizedString.ContainsKey("PermissionDenied"))
            {
                mLblPermissionDenied.Text = sLocalizedString["PermissionDenied"];
            }
            else
            {
                mLblPermissionDenied.Text = "Data location is not accessible. Please select some other location";
            }
            mLblPermissionDenied.ForeColor = Color.Red;
            mLblPermissionDenied.AutoSize = false;
            mLblPermissionDenied.Width = formWidth;
            mLblPermissionDenied.Height = RearrangePixel(40);
            mLblPermissionDenied.Dock = DockStyle.None;
            SetFont(mLblPermissionDenied, 18);
            mLblPermissionDenied.TextAlign = ContentAlignment.MiddleCenter;
            mLblPermissionDenied.Visible = false;

            mBtnBrowse = new Button();
            mBtnBrowse.Size = new Size(RearrangePixel(100), RearrangePixel(40));
            // Right-aligned with the text box and just below it.
            mBtnBrowse.Location = new Point(mTextBoxSelectedLocation.Right - mBtnBrowse.Width,
                mTextBoxSelectedLocation.Bottom + RearrangePixel(2));
            if (sLocalizedString.ContainsKey("Browse"))
            {
                mBtnBrowse.Text = "&"+sLocalizedString["Browse"];
            }
            else
            {
                mBtnBrowse.Text = "&Browse";
            }
            mBtnBrowse.UseVisualStyleBackColor = true;
            SetFont(mBtnBrowse, 18);
            mBtnBrowse.ForeColor = Color.FromArgb(132, 210, 228);
            // Opens the folder dialog and updates commonAppData and the derived data paths.
            mBtnBrowse.Click += SetDataDirectory;
            mBtnBrowse.AutoSize = false;
            mBtnBrowse.BackColor = Color.White;
            mBtnBrowse.FlatStyle = FlatStyle.Flat;
            mBtnBrowse.TextAlign = ContentAlignment.MiddleRight;
            mBtnBrowse.FlatAppearance.BorderSize = 0;
            mBtnBrowse.FlatAppearance.MouseOverBackColor = Color.Transparent;
            mBtnBrowse.MouseEnter += BrowseBtnMouseEnter;
            mBtnBrowse.MouseLeave += BrowseBtnMouseLeave;
            mBtnBrowse.Cursor = ActuallyLoadCursor("Cursor.cur");

            mBtnBrowseNext = new Button();
            mBtnBrowseNext.Size = new Size(RearrangePixel(137), RearrangePixel(38));
            mBtnBrowseNext.Location = new Point(formWidth / 2 - mBtnBrowseNext.Width / 2,
                mTermsLbl.Bottom + RearrangePixel(70));
            if (sLocalizedString.ContainsKey("Next"))
            {
                mBtnBrowseNext.Text = "&"+sLocalizedString["Next"];
            }
            else
            {
                mBtnBrowseNext.Text = "&Next";
            }
            mBtnBrowseNext.UseVisualStyleBackColor = true;
            SetFont(mBtnBrowseNext, 18);
            mBtnBrowseNext.ForeColor = Color.White;
            // Checks the chosen folder for write access before leaving this screen.
            mBtnBrowseNext.Click += ShowMarketChecksScreen;
            mBtnBrowseNext.AutoSize = false;
            mBtnBrowseNext.BackgroundImage = Image.FromFile(@"button.png");
            mBtnBrowseNext.BackgroundImageLayout = ImageLayout.Stretch;
            mBtnBrowseNext.FlatStyle = FlatStyle.Flat;
            mBtnBrowseNext.FlatAppearance.BorderSize = 0;
            mBtnBrowseNext.MouseEnter += BrowseNextBtnMouseEnter;
            mBtnBrowseNext.MouseLeave += BrowseNextBtnMouseLeave;
            mBtnBrowseNext.Cursor = ActuallyLoadCursor("Cursor.cur");

            // Set here, apart from the label's other settings, because it depends on the Next
            // button's Bottom, which exists only now.
            mLblPermissionDenied.Location = new Point(0, mBtnBrowseNext.Bottom + RearrangePixel(2));
            
            // Add controls to installation folder selection panel
            mInstallDirPanel.Controls.Add(mLblSelectLocation);
            mInstallDirPanel.Controls.Add(mTextBoxSelectedLocation);
            mInstallDirPanel.Controls.Add(mBtnBrowse);
            mInstallDirPanel.Controls.Add(mBtnBrowseNext);
            mInstallDirPanel.Controls.Add(mLblPermissionDenied);

            // Install Market Checks Panel
            mMarketPanel = new Panel();
            mMarketPanel.Location = new Point(0, 0);
            mMarketPanel.Size = new Size(formWidth, formHeight);
            mMarketPanel.BackColor = Color.White;
            mMarketPanel.Visible = false;

            // Hidden at first; ShowMarketChecksScreen shows it only on a fresh install, because on
            // a reinstall the folder screen is skipped.
            mBtnGoBack = new Button();
            mBtnGoBack.Size = new Size(RearrangePixel(35), RearrangePixel(20));
            mBtnGoBack.Location = new Point(RearrangePixel(10), RearrangePixel(10));
            mBtnGoBack.UseVisualStyleBackColor = true;
            // Goes back through ShowDirectorySelectionScreen, the same handler the terms Next
            // button uses.
            mBtnGoBack.Click += ShowDirectorySelectionScreen;
            mBtnGoBack.AutoSize = false;
            mBtnGoBack.BackgroundImage = Image.FromFile(@"goback.png");
            mBtnGoBack.BackgroundImageLayout = ImageLayout.Stretch;
            mBtnGoBack.FlatStyle = FlatStyle.Flat;
            mBtnGoBack.FlatAppearance.BorderSize = 0;
            mBtnGoBack.MouseEnter += GoBackBtnMouseEnter;
            mBtnGoBack.MouseLeave += GoBackBtnMouseLeave;
            mBtnGoBack.Cursor = ActuallyLoadCursor("Cursor.cur");
            mBtnGoBack.Visible = false;

            // Init market description label
            mLblMarketDesc = new Label();
            if (sLocalizedString.ContainsKey("RunsBest"))
            {
                mLblMarketDesc.Text = sLocalizedString["RunsBest"];
            }
            else
            {
                mLblMarketDesc.Text = "RunsBest";
            }
            mLblMarketDesc.AutoSize = false;
            SetFont(mLblMarketDesc, 22);
            mLblMarketDesc.ForeColor = Color.FromArgb(80, 80, 94);
            mLblMarketDesc.AutoSize = false;
            mLblMarketDesc.Left = 0;
            mLblMarketDesc.Width = formWidth;
            mLblMarketDesc.Height = RearrangePixel(100);
            mLblMarketDesc.Top = mPbLogo.Bottom + RearrangePixel(12);
            mLblMarketDesc.TextAlign = ContentAlignment.MiddleCenter;
            mLblMarketDesc.Dock = DockStyle.None;

            // checkmark for store access
            mPbChkAppStoreAccess = new PictureBox();
            mPbChkAppStoreAccess.BackgroundImage = Image.FromFile(@"checked.png");
            mPbChkAppStoreAccess.BackgroundImageLayout = ImageLayout.Stretch;
            mPbChkAppStoreAccess.Size = new Size(RearrangePixel(26), RearrangePixel(20));
            // Both checkmarks sit 150 scaled pixels left of center, the notification box 10 pixels
            // below the store box, and each label sits just to the right of its box.
            mPbChkAppStoreAccess.Location = new Point(formWidth / 2 - RearrangePixel(150),
                mLblMarketDesc.Bottom + RearrangePixel(1));
            // The picture box acts as a checkbox: each click flips the flag and swaps between the
            // checked.png and unchecked.png images.
            mPbChkAppStoreAccess.Click += AppStoreAccessChkClicked;

            // Init app store access label
            mLblAppStoreAccess = new Label();
            if (sLocalizedString.ContainsKey("AppStore"))
            {
                mLblAppStoreAccess.Text = sLocalizedString["AppStore"];
            }
            else
            {
                mLblAppStoreAccess.Text = "AppStore";
            }
            mLblAppStoreAccess.AutoSize = false;
            SetFont(mLblAppStoreAccess, 22);
            mLblAppStoreAccess.ForeColor = Color.FromArgb(80, 80, 94);
            mLblAppStoreAccess.AutoSize = true;
            mLblAppStoreAccess.Left = mPbChkAppStoreAccess.Right + RearrangePixel(5);
            mLblAppStoreAccess.Top = mPbChkAppStoreAccess.Top - RearrangePixel(2);
            mLblAppStoreAccess.Width = formWidth - mLblAppStoreAccess.Left;
            mLblAppStoreAccess.Height = RearrangePixel(30);
            mLblAppStoreAccess.TextAlign = ContentAlignment.MiddleCenter;

            //checkmark for app communications
            mPbChkAppComm = new PictureBox();
            mPbChkAppComm.BackgroundImage = Image.FromFile(@"checked.png");
            mPbChkAppComm.BackgroundImageLayout = ImageLayout.Stretch;
            mPbChkAppComm.Size = new Size(RearrangePixel(26), RearrangePixel(20));
            mPbChkAppComm.Location = new Point(mPbChkAppStoreAccess.Left,
                mPbChkAppStoreAccess.Bottom + RearrangePixel(10));
            mPbChkAppComm.Click += AppCommChkClicked;

            // Init app comm label
            mLblAppComm = new Label();
            if (sLocalizedString.ContainsKey("AppNotify"))
            {
                mLblAppComm.Text = sLocalizedString["AppNotify"];
            }
            else
            {
                mLblAppComm.Text = "AppNotify";
            }
            mLblAppComm.AutoSize = false;
            SetFont(mLblAppComm, 22);
            mLblAppComm.ForeColor = Color.FromArgb(80, 80, 94);
            mLblAppComm.AutoSize = true;
            mLblAppComm.Left = mPbChkAppComm.Right + RearrangePixel(5);
            mLblAppComm.Top = mPbChkAppComm.Top - RearrangePixel(2);
            mLblAppComm.Width = formWidth - mLblAppComm.Left;
            mLblAppComm.Height = RearrangePixel(30);
            mLblAppComm.TextAlign = ContentAlignment.MiddleCenter;

            //Init Install button
            mBtnInstall = new Button();
            mBtnInstall.Size = new Size(RearrangePixel(137), RearrangePixel(38));
            mBtnInstall.Location = new Point(formWidth / 2 - mBtnInstall.Width / 2,
                mTermsLbl.Bottom + RearrangePixel(70));
            if (sLocalizedString.ContainsKey("Install"))
            {
                mBtnInstall.Text = "&"+sLocalizedString["Install"];
            }
            else
            {
                mBtnInstall.Text = "&Install";
            }
            mBtnInstall.UseVisualStyleBackColor = true;
            SetFont(mBtnInstall, 18);
            mBtnInstall.ForeColor = Color.White;
            // Checkbox clicks have already written their choices into installerProperties; boxes
            // left untouched leave those properties as they were.
            mBtnInstall.Click += StartInstallation;
            mBtnInstall.AutoSize = false;
            mBtnInstall.BackgroundImage = Image.FromFile(@"button.png");
            mBtnInstall.BackgroundImageLayout = ImageLayout.Stretch;
            mBtnInstall.FlatStyle = FlatStyle.Flat;
            mBtnInstall.FlatAppearance.BorderSize = 0;
            mBtnInstall.MouseEnter += InstallBtnMouseEnter;
            mBtnInstall.MouseLeave += InstallBtnMouseLeave;
            mBtnInstall.Cursor = ActuallyLoadCursor("Cursor.cur");

            // Add controls to market panel
            mMarketPanel.Controls.Add(mLblMarketDesc);
            mMarketPanel.Controls.Add(mLblAppStoreAccess);
            mMarketPanel.Controls.Add(mPbChkAppStoreAccess);
            mMarketPanel.Controls.Add(mPbChkAppComm);
            mMarketPanel.Controls.Add(mLblAppComm);
            mMarketPanel.Controls.Add(mBtnInstall);
            mMarketPanel.Controls.Add(mBtnGoBack);

            // Init installation panel
            mInstallPanel = new Panel();
            mInstallPanel.Location = new Point(0, 0);
            mInstallPanel.Size = new Size(formWidth, formHeight);
            mInstallPanel.BackColor = Color.White;
            mInstallPanel.Visible = false;

            // Init installing label
            mLblInstalling = new Label();
            string installingStr = "Installing BrilaLix";
            if (sLocalizedString.ContainsKey("InstallingBrilaLix"))
            {
                installingStr = sLocalizedString["InstallingBrilaLix"];
            }
            mLblInstalling.Text = installingStr;
            mLblInstalling.ForeColor = Color.FromArgb(80, 80, 94);
            mLblInstalling.AutoSize = false;
            mLblInstalling.Left = 0;
            mLblInstalling.Width = formWidth;
            mLblInstalling.Height = RearrangePixel(70);
            mLblInstalling.Top = mPbLogo.Bottom + RearrangePixel(10);
            mLblInstalling.TextAlign = ContentAlignment.MiddleCenter;
            mLblInstalling.Dock = DockStyle.None;
            SetFont(mLblInstalling, 40);

            mPbMainImage = new PictureBox();
            mPbMainImage.BackgroundImage = Image.FromFile(@"mainImage.png");
            mPbMainImage.BackgroundImageLayout = ImageLayout.Stretch;
            mPbMainImage.Size = new Size(RearrangePixel(324), RearrangePixel(182));
            mPbMainImage.Location = new Point(formWidth / 2 - mPbMainImage.Width / 2,
                mLblInstalling.Bottom + RearrangePixel(20));

            // The range is 0 to 100. The worker's ReportProgress percentages are assigned to Value
            // directly, so they must stay in that range or the assignment throws.
            mProgressBar = new ProgressBar();
            mProgressBar.Value = 0;
            mProgressBar.Minimum = 0;
            mProgressBar.Maximum = 100;
            mProgressBar.Width = formWidth - RearrangePixel(60);
            mProgressBar.Height = RearrangePixel(20);
            mProgressBar.Visible = true;
            mProgressBar.Enabled = false;
            mProgressBar.Location = new Point((formWidth - mProgressBar.Width) / 2, formHeight - RearrangePixel(60));

            // The progress handler replaces this text with the localized string for each stage
            // name the worker reports.
            mLblInstallProgress = new Label();
            mLblInstallProgress.Location = new Point(mProgressBar.Left, mProgressBar.Top - RearrangePixel(30));
            if (sLocalizedString.ContainsKey("BrilaLixDownMan"))
            {
                mLblInstallProgress.Text = sLocalizedString["BrilaLixDownMan"];
            }
            else
            {
                mLblInstallProgress.Text = "BrilaLixDownMan";
            }
            mLblInstallProgress.AutoSize = true;
            mLblInstallProgress.Visible = true;
            SetFont(mLblInstallProgress, 14);

            // Add controls to installation panel
            mInstallPanel.Controls.Add(mLblInstalling);
            mInstallPanel.Controls.Add(mPbMainImage);
            mInstallPanel.Controls.Add(mLblInstallProgress);
            mInstallPanel.Controls.Add(mProgressBar);
            // Installation Completed Panel
            mInstallCompletedPanel = new Panel();
            mInstallCompletedPanel.Location = new Point(0, 0);
            mInstallCompletedPanel.Size = new Size(formWidth, formHeight);
            mInstallCompletedPanel.BackColor = Color.White;
            mInstallCompletedPanel.Visible = false;

            // Starts empty; ShowInstallationFailedScreen adds the title, message, picture and the
            // Finish button only when a failure occurs.
            mInstallFailedPanel = new Panel();
            mInstallFailedPanel.Location = new Point(0, 0);
            mInstallFailedPanel.Size = new Size(formWidth, formHeight);
            mInstallFailedPanel.BackColor = Color.White;
            mInstallFailedPanel.Visible = false;

            mInstallFailedPicture = new PictureBox();
            // Uses the system error icon rather than a file, so it needs no image on disk.
            mInstallFailedPicture.BackgroundImage = SystemIcons.Error.ToBitmap();
            mInstallFailedPicture.BackgroundImageLayout = ImageLayout.Stretch;
            mInstallFailedPicture.Size = new Size(RearrangePixel(61), RearrangePixel(54));
            // Centered horizontally, 130 scaled pixels above the panel's vertical middle.
            mInstallFailedPicture.Location = new Point(mInstallFailedPanel.Width / 2 - mInstallFailedPicture.Width / 2,
                mInstallFailedPanel.Height / 2 - RearrangePixel(130));

            mInstallFailedTitle = new Label();
            if (sLocalizedString.ContainsKey("InstallFailed"))
            {
                mInstallFailedTitle.Text = sLocalizedString["InstallFailed"];
            }
            else
            {
                mInstallFailedTitle.Text = "Installation Failed";
            }
            mInstallFailedTitle.ForeColor = Color.FromArgb(80, 80, 94);
            mInstallFailedTitle.AutoSize = false;
            mInstallFailedTitle.Left = 0;
            mInstallFailedTitle.Width = formWidth;
            mInstallFailedTitle.Height = RearrangePixel(55);
            mInstallFailedTitle.Top = mInstallFailedPicture.Bottom + RearrangePixel(10);
            mInstallFailedTitle.TextAlign = ContentAlignment.MiddleCenter;
            mInstallFailedTitle.Dock = DockStyle.None;
            SetFont(mInstallFailedTitle, 40);

            mInstallFailedMessage = new Label();
            if (sLocalizedString.ContainsKey("INSTALL_FAILED_MESSAGE"))
            {
                // Locale strings hold a literal backslash-n pair, which becomes a real line break
                // before the log file path is appended.
                mInstallFailedMessage.Text = sLocalizedString["INSTALL_FAILED_MESSAGE"].Replace(@"\n", "\n") + " " + installerProperties.LogFilePath;
            }
            else
            {
                mInstallFailedMessage.Text = "Please Restart your Machine and Try again, \nPlease email the log file to support@vendor.example present at location\n" + installerProperties.LogFilePath;
            }
                               
            SetFont(mInstallFailedMessage, 14);
            mInstallFailedMessage.ForeColor = Color.FromArgb(80, 80, 94);
            mInstallFailedMessage.AutoSize = false;
            mInstallFailedMessage.Left = 0;
            mInstallFailedMessage.Top = mInstallFailedTitle.Bottom;
            mInstallFailedMessage.Width = formWidth;
            mInstallFailedMessage.Height = RearrangePixel(120);
            mInstallFailedMessage.Dock = DockStyle.None;
            mInstallFailedMessage.TextAlign = ContentAlignment.MiddleCenter;

            // Init installed label
            mLblInstalled = new Label();
            if (sLocalizedString.ContainsKey("InstallCompleted"))
            {
                mLblInstalled.Text = sLocalizedString["InstallCompleted"];
            }
            else
            {
                mLblInstalled.Text = "Installation Compmleted";
            }
            mLblInstalled.ForeColor = Color.FromArgb(80, 80, 94);
            mLblInstalled.AutoSize = false;
            mLblInstalled.Left = 0;
            mLblInstalled.Width = formWidth;
            mLblInstalled.Height = RearrangePixel(70);
            mLblInstalled.Top = mPbLogo.Bottom + RearrangePixel(10);
            mLblInstalled.TextAlign = ContentAlignment.MiddleCenter;
            mLblInstalled.Dock = DockStyle.None;
            SetFont(mLblInstalled, 40);

            mPbMainImageInstalled = new PictureBox();
            mPbMainImageInstalled.BackgroundImage = Image.FromFile(@"mainImage.png");
            mPbMainImageInstalled.BackgroundImageLayout = ImageLayout.Stretch;
            mPbMainImageInstalled.Size = new Size(RearrangePixel(324), RearrangePixel(182));
            mPbMainImageInstalled.Location = new Point(formWidth / 2 - mPbMainImage.Width / 2,
                mLblInstalled.Bottom + RearrangePixel(20));

            // Starts checked, matching the launch flag's initial value of true.
            mPbChkLaunchBrilalix = new PictureBox();
            mPbChkLaunchBrilalix.BackgroundImage = Image.FromFile(@"checked.png");
            mPbChkLaunchBrilalix.BackgroundImageLayout = ImageLayout.Stretch;
            mPbChkLaunchBrilalix.Size = new Size(RearrangePixel(26), RearrangePixel(20));
            mPbChkLaunchBrilalix.Location = new Point(RearrangePixel(50),
                formHeight - RearrangePixel(70));
            mPbChkLaunchBrilalix.Click += LaunchBrilalixChkClicked;

            //Init launch label
            mLblLaunchBrilalix = new Label();
            mLblLaunchBrilalix.Location = new Point(mPbChkLaunchBrilalix.Right + RearrangePixel(5),
                formHeight - RearrangePixel(70));
            // Unlike the other labels there is no fallback here, so the locale table must contain
            // StartBrilaLix or setup throws.
            mLblLaunchBrilalix.Text = sLocalizedString["StartBrilaLix"];
            mLblLaunchBrilalix.AutoSize = true;
            mLblLaunchBrilalix.Visible = true;
            SetFont(mLblLaunchBrilalix, 15);

            // Init Exit button
            mBtnExit = new Button();
            mBtnExit.Size = new Size(RearrangePixel(137), RearrangePixel(38));
            // Right-aligned with a 50-pixel scaled margin, near the bottom.
            mBtnExit.Location = new Point(formWidth - mBtnExit.Width - RearrangePixel(50),
                formHeight - RearrangePixel(80));
            if (sLocalizedString.ContainsKey("Finish"))
            {
                mBtnExit.Text = "&"+sLocalizedString["Finish"];
            }
            else
            {
                mBtnExit.Text = "&Finish";
            }
            mBtnExit.UseVisualStyleBackColor = true;
            SetFont(mBtnExit, 16);
            mBtnExit.ForeColor = Color.White;
            // Finish either launches the product or exits with the stored result; on errors the
            // same button is moved to the failure panel.
            mBtnExit.Click += ExitInstaller;
            mBtnExit.AutoSize = false;
            mBtnExit.BackgroundImage = Image.FromFile(@"button.png");
            mBtnExit.BackgroundImageLayout = ImageLayout.Stretch;
            mBtnExit.FlatStyle = FlatStyle.Flat;
            mBtnExit.FlatAppearance.BorderSize = 0;
            mBtnExit.MouseEnter += ExitBtnMouseEnter;
            mBtnExit.MouseLeave += ExitBtnMouseLeave;
            mBtnExit.Cursor = ActuallyLoadCursor("Cursor.cur");

            mInstallCompletedPanel.Controls.Add(mLblInstalled);
            mInstallCompletedPanel.Controls.Add(mPbMainImageInstalled);
            mInstallCompletedPanel.Controls.Add(mPbChkLaunchBrilalix);
            mInstallCompletedPanel.Controls.Add(mLblLaunchBrilalix);
            mInstallCompletedPanel.Controls.Add(mBtnExit);

            // All six panels overlap at the origin, so visibility alone decides which screen is
            // seen.
            Controls.Add(mEulaPanel);
            Controls.Add(mInstallDirPanel);
            Controls.Add(mMarketPanel);
            Controls.Add(mInstallPanel);
            Controls.Add(mInstallCompletedPanel);
            Controls.Add(mInstallFailedPanel);
        }

        /// <summary>
        /// The current background image is disposed before the hover image is loaded, so each swap
        /// releases the previous bitmap and the file it was read from instead of leaving that to
        /// the finalizer.
        /// </summary>
        private void TermsNextBtnMouseEnter(object sender, EventArgs e)
        {
            mBtnTermsNext.BackgroundImage.Dispose();
            mBtnTermsNext.BackgroundImage = Image.FromFile(@"buttonHover.png");
            mBtnTermsNext.ForeColor = Color.FromArgb(132, 210, 228);
        }

        /// <summary>
        /// Reverses the enter handler, again disposing the image being replaced before loading the
        /// normal one.
        /// </summary>
        void TermsNextBtnMouseLeave(object sender, EventArgs e)
        {
            mBtnTermsNext.BackgroundImage.Dispose();
            mBtnTermsNext.BackgroundImage = System.Drawing.Image.FromFile(@"button.png");
            Cursor = Cursors.Default;
            mBtnTermsNext.ForeColor = Color.White;
        }

        /// <summary>
        /// Same hover swap as the terms button, for the Next button on the folder screen.
        /// </summary>
        private void BrowseNextBtnMouseEnter(object sender, EventArgs e)
        {
            mBtnBrowseNext.BackgroundImage.Dispose();
            mBtnBrowseNext.BackgroundImage = Image.FromFile(@"buttonHover.png");
            mBtnBrowseNext.ForeColor = Color.FromArgb(132, 210, 228);
        }

        /// <summary>
        /// Restores the normal image and white text on the folder screen's Next button.
        /// </summary>
        void BrowseNextBtnMouseLeave(object sender, EventArgs e)
        {
            mBtnBrowseNext.BackgroundImage.Dispose();
            mBtnBrowseNext.BackgroundImage = System.Drawing.Image.FromFile(@"button.png");
            Cursor = Cursors.Default;
            mBtnBrowseNext.ForeColor = Color.White;
        }

        /// <summary>
        /// Hover swap for the Finish button, which can sit on either the completed panel or the
        /// failed panel.
        /// </summary>
        private void ExitBtnMouseEnter(object sender, EventArgs e)
        {
            mBtnExit.BackgroundImage.Dispose();
            mBtnExit.BackgroundImage = Image.FromFile(@"buttonHover.png");
            mBtnExit.ForeColor = Color.FromArgb(132, 210, 228);
        }

        void ExitBtnMouseLeave(object sender, EventArgs e)
        {
            mBtnExit.BackgroundImage.Dispose();
            mBtnExit.BackgroundImage = Image.FromFile(@"button.png");
            Cursor = Cursors.Default;
            mBtnExit.ForeColor = Color.White;
        }

        /// <summary>
        /// Hover swap for the Install button on the store options screen.
        /// </summary>
        private void InstallBtnMouseEnter(object sender, EventArgs e)
        {
            mBtnInstall.BackgroundImage.Dispose();
            mBtnInstall.BackgroundImage = Image.FromFile(@"buttonHover.png");
            mBtnInstall.ForeColor = Color.FromArgb(132, 210, 228);
        }

        void InstallBtnMouseLeave(object sender, EventArgs e)
        {
            mBtnInstall.BackgroundImage.Dispose();
            mBtnInstall.BackgroundImage = Image.FromFile(@"button.png");
            Cursor = Cursors.Default;
            mBtnInstall.ForeColor = Color.White;
        }

        /// <summary>
        /// Flips the static flag and installerProperties.AppStoreAccess, which the install reads,
        /// and swaps the checkbox image. The flag starts as true when the page is first shown.
        /// </summary>
        private void AppStoreAccessChkClicked(object sender, EventArgs e)
        {
            if (sChkAppStoreStatus)
            {
                sChkAppStoreStatus = false;
                installerProperties.AppStoreAccess = false;
                mPbChkAppStoreAccess.BackgroundImage = Image.FromFile(@"unchecked.png");
            }
            else
            {
                sChkAppStoreStatus = true;
                installerProperties.AppStoreAccess = true;
                mPbChkAppStoreAccess.BackgroundImage = Image.FromFile(@"checked.png");
            }
        }

        /// <summary>
        /// Flips only the in-memory flag and the image; nothing reads the flag until Finish runs
        /// ExitInstaller.
        /// </summary>
        private void LaunchBrilalixChkClicked(object sender, EventArgs e)
        {
            if (sChkLaunchBrilalix)
            {
                sChkLaunchBrilalix = false;
                mPbChkLaunchBrilalix.BackgroundImage = Image.FromFile(@"unchecked.png");
            }
            else
            {
                sChkLaunchBrilalix = true;
                mPbChkLaunchBrilalix.BackgroundImage = Image.FromFile(@"checked.png");
            }
        }

        /// <summary>
        /// Creates a pixel-sized font scaled by RearrangePixel. The first constructor uses the
        /// bundled family; if it throws, as it does when the family is null, the control keeps its
        /// current family name at the new size. Example: 18 at a multiplier of 1.25 gives 22
        /// pixels.
        /// </summary>
        void SetFont(Control control, int pixelSize)
        {
            try
            {
                control.Font = new System.Drawing.Font(sFontName,
                    RearrangePixel(pixelSize),
                    FontStyle.Regular,
                    GraphicsUnit.Pixel, ((byte)(0)));
            }
            catch
            {
                control.Font = new System.Drawing.Font(control.Font.Name,
                    RearrangePixel(pixelSize),
                    FontStyle.Regular,
                    GraphicsUnit.Pixel, ((byte)(0)));
            }
        }

        /// <summary>
        /// Mirrors the store-access toggle for the notification option, writing
        /// installerProperties.AppComm.
        /// </summary>
        private void AppCommChkClicked(object sender, EventArgs e)
        {
            if (sChkAppCommStatus)
            {
                sChkAppCommStatus = false;
                installerProperties.AppComm = false;
                mPbChkAppComm.BackgroundImage = Image.FromFile(@"unchecked.png");
            }
            else
            {
                sChkAppCommStatus = true;
                installerProperties.AppComm = true;
                mPbChkAppComm.BackgroundImage = Image.FromFile(@"checked.png");
            }
        }

        /// <summary>
        /// Changes only the text color on hover; unlike the Next buttons, no image is swapped.
        /// </summary>
        private void BrowseBtnMouseEnter(object sender, EventArgs e)
        {
            mBtnBrowse.ForeColor = System.Drawing.Color.FromArgb(102, 183, 216);
        }

        void BrowseBtnMouseLeave(object sender, EventArgs e)
        {
            Cursor = Cursors.Default;
            mBtnBrowse.ForeColor = System.Drawing.Color.FromArgb(132, 210, 228);
        }

        #endregion Dynamic form resource loading

        #region Event handlers

        /// <summary>
        /// Ends the whole process with -2 through SleepAndExit, which also releases the installer
        /// lock, so the window never closes without the process exiting.
        /// </summary>
        private void ClosingForm(object o, FormClosingEventArgs e)
        {
            SleepAndExit(-2);
        }

        /// <summary>
        /// Opens the address stored as the clicked link's LinkData with the shell's default
        /// handler.
        /// </summary>
        private void HandleLinkClick(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Logger.Info("HandleLinkClick");
            string strUrl = e.Link.LinkData as string;
            Process.Start(strUrl);
        }

        /// <summary>
        /// Lets the user pick a data root, and derives the data and game manager folders as
        /// subfolders of it. Cancelling resets to the common application data folder instead of
        /// keeping an earlier pick. In both cases the text box shows the root, and the permission
        /// warning stays hidden until Next checks again.
        /// </summary>
        private void SetDataDirectory(object sender, EventArgs e)
        {
            Logger.Info("SetDataDirectory");
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.ShowNewFolderButton = true;
            folderBrowserDialog.Description = "Select the Directory where you want to store data. (Minimum 1 GB)";
            folderBrowserDialog.RootFolder = Environment.SpecialFolder.MyComputer;
            DialogResult dialogResult = folderBrowserDialog.ShowDialog();
            if (dialogResult.Equals(DialogResult.OK))
            {
                commonAppData = folderBrowserDialog.SelectedPath;
                installerProperties.DataDir = System.IO.Path.Combine(commonAppData, "Brilalix");
                installerProperties.GameManagerDir = System.IO.Path.Combine(commonAppData, "BrilalixGameManager");
            }
            else
            {
                commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                installerProperties.DataDir = System.IO.Path.Combine(commonAppData, "Brilalix");
                installerProperties.GameManagerDir = System.IO.Path.Combine(commonAppData, "BrilalixGameManager");
            }
            mTextBoxSelectedLocation.Text = commonAppData;
            mLblPermissionDenied.Visible = false;
        }

        /// <summary>
        /// Starts the launcher executable from the install folder without waiting for it, then ends
        /// this process with 0.
        /// </summary>
        private void LaunchBrilaLix()
        {
            Logger.Info("Launching BrilaLix");
            string startLauncherPath = Path.Combine(installerProperties.InstallDir, "HD-StartLauncher.exe");
            Logger.Info("start launcher path is {0}", startLauncherPath);
            Process.Start(startLauncherPath);
            Environment.Exit(0);
        }

        /// <summary>
        /// With launch checked, an OEM with game manager data exits with code 2 and launches
        /// nothing itself; other OEMs start the launcher here and exit with 0. Without launch, the
        /// process exits with result, which is 0 after success and the failure code after a
        /// failure, because the failure screen clears the launch flag.
        /// </summary>
        private void ExitInstaller(object sender, EventArgs e)
        {
            if (sChkLaunchBrilalix)
            {
                if (Oem.Instance.IsOemWithGameManagerData)
                {
                    result = 2;
                    Logger.Info("Exiting with exit code {0}, so that brilalix is launched as non admin", result);
                    SleepAndExit(result);
                }
                else
                {
                    LaunchBrilaLix();
                }
            }
            else
            {
                Logger.Info("Not starting brilalix");
                SleepAndExit(result);
            }
        }

        /// <summary>
        /// Wraps the native handle from LoadCursorFromFile in a managed Cursor; a relative path
        /// resolves against the working directory.
        /// </summary>
        public static Cursor ActuallyLoadCursor(string path)
        {
            return new Cursor(LoadCursorFromFile(path));
        }

        /// <summary>
        /// Leaves the terms screen; it is also the Go Back target. On a reinstall, the existing
        /// user data folder becomes commonAppData and the folder screen is skipped, so the store
        /// options open with no back button; otherwise the folder screen opens. The logo moves to
        /// the new panel, since a control has only one parent.
        /// </summary>
        private void ShowDirectorySelectionScreen(object sender, EventArgs e)
        {
            Logger.Info("ShowDirectorySelectionScreen");

            mEulaPanel.Visible = false;
            mEulaPanel.Controls.Remove(mPbLogo);

            mLblPermissionDenied.Visible = false;

            if (Utils.IsBrilaLixInstalled())
            {
                commonAppData = Utils.GetUserDataDir();
                mMarketPanel.Controls.Add(mPbLogo);
                mMarketPanel.Visible = true;
                mBtnGoBack.Visible = false;
            }
            else
            {
                mInstallDirPanel.Controls.Add(mPbLogo);
                mInstallDirPanel.Visible = true;
            }
        }

        /// <summary>
        /// Stays on the folder screen and shows the warning when commonAppData is not writable.
        /// Otherwise it moves the logo and shows the store options, with the back button only on
        /// fresh installs.
        /// </summary>
        private void ShowMarketChecksScreen(object sender, EventArgs e)
        {
            Logger.Info("ShowMarketChecksScreen");
            if (!Utils.CheckWritePermissionForFolder(commonAppData))
            {
                mLblPermissionDenied.Visible = true;
                return;
            }

            mInstallDirPanel.Visible = false;
            mInstallDirPanel.Controls.Remove(mPbLogo);
            mMarketPanel.Controls.Add(mPbLogo);
            mMarketPanel.Visible = true;

            if (!Utils.IsBrilaLixInstalled())
            {
                mBtnGoBack.Visible = true;
            }
        }

        /// <summary>
        /// Moves the logo from the store options panel to the progress panel and shows that panel;
        /// StartInstallation calls it before the worker starts.
        /// </summary>
        private void ShowInstallationScreen()
        {
            mMarketPanel.Visible = false;
            mMarketPanel.Controls.Remove(mPbLogo);

            mInstallPanel.Controls.Add(mPbLogo);
            mInstallPanel.Visible = true;
        }

        /// <summary>
        /// Moves both the installing image and the logo onto the completed panel and shows it; the
        /// completion handler calls it only when the UI is on.
        /// </summary>
        private void ShowInstallationCompletedScreen()
        {
            mInstallPanel.Visible = false;
            mInstallPanel.Controls.Remove(mPbMainImage);
            mInstallPanel.Controls.Remove(mPbLogo);

            mInstallCompletedPanel.Controls.Add(mPbMainImage);
            mInstallCompletedPanel.Controls.Add(mPbLogo);
            mInstallCompletedPanel.Visible = true;
        }

        /// <summary>
        /// Switches to the progress screen, disables the earlier panels so their buttons can't fire
        /// again, removes the close button and starts the worker. RunWorkerAsync throws while the
        /// worker is busy, so disabling the panel that holds Install also keeps a second click from
        /// reaching it.
        /// </summary>
        private void StartInstallation(object sender, EventArgs e)
        {
            Logger.Info("Starting installation...");
            ShowInstallationScreen();
            mInstallDirPanel.Visible = false;
            mInstallDirPanel.Enabled = false;
            mMarketPanel.Visible = false;
            mMarketPanel.Enabled = false;

            mProgressBar.Visible = true;
            mProgressBar.Enabled = true;

            mLblInstallProgress.Visible = true;
            mLblInstallProgress.Enabled = true;

            mEulaPanel.Visible = false;
            mEulaPanel.Enabled = false;

            DisableCloseButton();
            bwInstallProduct.RunWorkerAsync();
        }

        /// <summary>
        /// Adds the no-close bit to the style CreateParams reports and writes the result into the
        /// window class with SetClassLong; because it changes the class, it affects every window of
        /// that class.
        /// </summary>
        private void DisableCloseButton()
        {
            Logger.Info("DisableCloseButton Start");
            HandleRef hwnd = new HandleRef(null, Handle);
            CreateParams cp = CreateParams;
            cp.ClassStyle = cp.ClassStyle | CP_NOCLOSE_BUTTON;
            IntPtr newClassStyle = new IntPtr(cp.ClassStyle);
            SetClassLong(hwnd, GCL_STYLE, newClassStyle);
        }

        /// <summary>
        /// Writes back the class style from CreateParams without adding the no-close bit, so the
        /// close button returns.
        /// </summary>
        private void EnableCloseButton()
        {
            Logger.Info("EnableCloseButton Start");
            HandleRef hwnd = new HandleRef(null, Handle);
            CreateParams cp = CreateParams;
            IntPtr newClassStyle = new IntPtr(cp.ClassStyle);
            SetClassLong(hwnd, GCL_STYLE, newClassStyle);
        }

        /// <summary>
        /// Narrows the style to 32 bits for the SetClassLong export and returns the previous class
        /// style that the call reports.
        /// </summary>
        private IntPtr SetClassLong(HandleRef hWnd, int nIndex, IntPtr dwNewLong)
        {
            return new IntPtr(SetClassLongPtr32(hWnd, nIndex, (uint)dwNewLong.ToInt32()));
        }

        #endregion Event handlers

        /// <summary>
        /// WorkerReportsProgress must be true, or ReportProgress inside the worker throws.
        /// </summary>
        private void InitializeBackgroundWorker()
        {
            bwInstallProduct = new System.ComponentModel.BackgroundWorker();
            bwInstallProduct.DoWork += new DoWorkEventHandler(BWInstallProductDoWork);
            bwInstallProduct.RunWorkerCompleted += BWInstallProductRunWorkerCompleted;
            bwInstallProduct.ProgressChanged += BWInstallProductProgressChanged;
            bwInstallProduct.WorkerReportsProgress = true;
        }

        /// <summary>
        /// Runs only with the UI shown, because the locale table is loaded only then. UserState
        /// carries a stage name that must be a key in the table; the percentage goes straight into
        /// the progress bar.
        /// </summary>
        private void BWInstallProductProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (Oem.Instance.IsShowUIDuringInstallationUninstallation)
            {
                Logger.Info("Updating progress with data {0} and {1}", e.ProgressPercentage, e.UserState.ToString());
                mLblInstallProgress.Text = InstallerUi.sLocalizedString[(string)e.UserState];
                mProgressBar.Value = e.ProgressPercentage;
            }
        }

        /// <summary>
        /// Copies the current log to installer.log in the folder named by the LogDir value under
        /// the HKLM key, overwriting an older copy. Any failure, including a missing key or value,
        /// is logged and ignored, so a successful install still completes.
        /// </summary>
        private void CopyLogFileToLogDir()
        {
            Logger.Info("CopyLogFileToLogDir start");
            try
            {
                string logDir;
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Strings.RegBasePath))
                {
                    logDir = (string)key.GetValue("LogDir");
                }
                string newLogFile = Path.Combine(logDir, "installer.log");
                File.Copy(installerProperties.LogFilePath, newLogFile, true);
            }
            catch (Exception ex)
            {
                Logger.Error("Got exception when copying isntaller logs in log dir ex :{0}", ex.ToString());
            }
            Logger.Info("CopyLogFileToLogDir end");
        }

        /// <summary>
        /// Releases the lock and hides the form the same way SleepAndExit does, but leaves the
        /// process running.
        /// </summary>
        public static void HideInstallaterForm()
        {
            Logger.Info("HideInstallationForm start");

            if (InstallerUi.sInstallerLock != null)
            {
                InstallerUi.sInstallerLock.Close();
                InstallerUi.sInstallerLock = null;
            }
            if(sThisForm != null)
            {
                sThisForm.Visible = false;
                sThisForm.Enabled = false;
            }
        }

        /// <summary>
        /// Asks the channels service for installer configuration tagged with this installer's file
        /// name. When the JSON reply has success equal to true, compared case-insensitively, its
        /// url gets the current culture appended, as in url?lang=en-US, and is stored as
        /// welcomePageUrl under HKLM. Network, parse, missing-field and registry errors are logged
        /// and swallowed, so the success path continues.
        /// </summary>
        private void SetWelcomePage()
        {
            try
            {
                // Send request to bst to check if feature needed
                string configUrl = string.Format("{0}/api/installerconfig?tag={1}", Strings.ChannelsUrl, installerProperties.InstallerExeName);
                string response = HTTP.Client.Get(configUrl, null, false);
                Logger.Info("Response string from cloud : " + response);
                JSonReader jsr = new JSonReader();
                IJSonObject json = jsr.ReadAsJSonObject(response);
                string success = json["success"].StringValue.Trim();
                if(0 == string.Compare(success, "true", true))
                {
                    string url = json["url"].StringValue.Trim();
                    string cultureName = Thread.CurrentThread.CurrentCulture.Name;
                    url = string.Format("{0}?lang={1}", url, cultureName);
                    RegistryKey key = Registry.LocalMachine.CreateSubKey(Strings.GMConfigPath);
                    key.SetValue("welcomePageUrl", url);
                    key.Close();
                }
            }
            catch(Exception ex)
            {
                Logger.Error("An error occured. Err " + ex.ToString());
            }
        }

        /// <summary>
        /// For upgrades, replaces the title and picks the message by the rollback bit in the code's
        /// magnitude; for fresh installs, the message built in InitializeComponents stays. In both
        /// cases the raw code is appended on a new line. Example: -65541 has bit 0x10000 set, so
        /// the rollback-failed text is used, followed by Error Code:-65541.
        /// </summary>
        private void UpdateInstallationFailureTextIfNeeded(int result)
        {
            //Update message only when failure happening for Upgrade flow.
            if(installerProperties.IsUpgradeScenario)
            {
                Logger.Info("Showing Upgrade failed message");
                if (sLocalizedString.ContainsKey("UPGRADE_FAILED"))
                {
                    mInstallFailedTitle.Text = sLocalizedString["UPGRADE_FAILED"];
                }
                else
                {
                    mInstallFailedTitle.Text = "Upgrade Failed";
                }
                //Check if roll back is failed and generate message.
                bool isRollBackSuccess = (Math.Abs(result) & InstallerUi.MARK_ROLLBACK_FAILURE) == 0;
                Logger.Info("isRollBackSuccess value: {0}", isRollBackSuccess);
                if(isRollBackSuccess)
                {
                    if (sLocalizedString.ContainsKey("UPGRADE_FAILED_MESSAGE"))
                    {
                        mInstallFailedMessage.Text = sLocalizedString["UPGRADE_FAILED_MESSAGE"].Replace(@"\n", "\n") + " " + installerProperties.LogFilePath;
                    }
                    else
                    {
                        mInstallFailedMessage.Text = "Please Restart your Machine and Try again, \nAlso email the log file to support@vendor.example present at location\n" + installerProperties.LogFilePath;
                    }
                }
                else
                {
                    if(sLocalizedString.ContainsKey("ROLLBACK_FAILED_MESSAGE"))
                    {
                        mInstallFailedMessage.Text = sLocalizedString["ROLLBACK_FAILED_MESSAGE"].Replace(@"\n", "\n") + " " + installerProperties.LogFilePath;
                    }
                    else
                    {
                        mInstallFailedMessage.Text = "Unable to rollback the upgrade. Please Restart your Machine and Try again, \nAlso email the log file to support@vendor.example present at location\n" + installerProperties.LogFilePath;
                    }
                }
            }

            mInstallFailedMessage.Text += string.Format("\nError Code:{0}", result);
        }

        /// <summary>
        /// Fills the failure screen with controls made up front and moves the Finish button off the
        /// completed panel. Clearing the launch flag makes Finish exit with the failure code
        /// instead of starting the product.
        /// </summary>
        private void ShowInstallationFailedScreen(int result)
        {
            UpdateInstallationFailureTextIfNeeded(result);
            //install failed, dont launch brilalix. disable the box
            mInstallPanel.Visible = false;

            mInstallCompletedPanel.Visible = false;
            mInstallCompletedPanel.Controls.Remove(mBtnExit);
            sChkLaunchBrilalix = false;

            mInstallFailedPanel.Controls.Add(mInstallFailedTitle);
            mInstallFailedPanel.Controls.Add(mInstallFailedMessage);
            mInstallFailedPanel.Controls.Add(mInstallFailedPicture);
            mInstallFailedPanel.Controls.Add(mBtnExit);

            mInstallFailedPanel.Visible = true;
        }

        /// <summary>
        /// Runs on a worker thread and reports progress through ReportProgress with stage names.
        /// The steps run in order: start stats, pre-install checks, system info stats, upgrade
        /// backup, recover cleanup, deployment, rollback on failure and final stats. Pre-install,
        /// backup and recover failures store their code and return early; a deploy failure rolls
        /// back and then falls through to the end.
        /// </summary>
        private void BWInstallProductDoWork(object sender, DoWorkEventArgs e)
        {          
            if(Oem.Instance.IsSendInstallationStats)
            {
                string installType = InstallerUtils.InstallerUtils.GetInstallType(installerProperties);
                InstallationalStats.SentInstallEventAsync(installType, InstallStatus.STARTED.ToString(), installerProperties);
            }
                
            bwInstallProduct.ReportProgress(5, InstallerStages.PRE_INSTALL_CHECKS.ToString());
            PreInstallChecks preInstallChecks = new PreInstallChecks(installerProperties);
            string preInstallCheckMsg = "";
            // Any non-zero result fails the install. The message filled through the ref parameter
            // is logged and, with UI, shown in a message box from this worker thread before the
            // completion handler exits.
            var preInstallCheckResult = preInstallChecks.PerformPreInstallChecks(ref preInstallCheckMsg);
            Logger.Info("the preinstallcheck results are {0}", preInstallCheckResult);
            installerProperties.PreInstallCheckResults = preInstallCheckResult;
            if (preInstallCheckResult != 0)
            {
                Logger.Info("PreInstall Checks Failed, Reason = {0}", preInstallCheckMsg);
                // Failure stats get -1 here rather than the check result.
                InstallationalStats.ReportFailure(-1, installerProperties);
                if (Oem.Instance.IsShowUIDuringInstallationUninstallation)
                {
                    MessageBox.Show(preInstallCheckMsg, "BrilaLix PreInstall Check Failed",
                       MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                e.Result = InstallerCodes.PRE_INSTALL_CHECKS_FAILED;
                return;
            }

            if (Oem.Instance.IsSendInstallationStats)
            {
                InstallerUtils.InstallerUtils.PrepareAndSendSystemInfoStats(installerProperties);
            }
            
            if(installerProperties.IsUpgradeScenario)
            {
                Logger.Info("This is upgrade scenario, We will First try to back up data");
                // Backup paths drop all trailing backslashes and add .old, so C:\Apps\Prod\
                // becomes C:\Apps\Prod.old beside the original folder.
                installerProperties.BackupInstallDir = string.Format("{0}.old", installerProperties.InstallDir.TrimEnd(new char[] { '\\' }));
                installerProperties.BackupDataDir = string.Format("{0}.old", installerProperties.DataDir.TrimEnd(new char[] { '\\' }));
                // The game manager backup path is set only for OEMs with game manager data and a
                // known previous folder; otherwise it is left unchanged.
                if(Oem.Instance.IsOemWithGameManagerData && !string.IsNullOrEmpty(installerProperties.PrevVersionGameManagerDir))
                {
                    installerProperties.BackupGameManagerDir = string.Format("{0}.old", installerProperties.PrevVersionGameManagerDir.TrimEnd(new char[] { '\\' }));
                }
                var backup = new CreateBackup(bwInstallProduct, installerProperties); 
                int backUpResult = backup.CreateProductBackUp();
                // A non-zero backup code is reported and ends the work before recover mode or
                // deployment.
                if(backUpResult != 0)
                {
                    Logger.Info("Create backup and uninstall product failed with error {0}", backUpResult.ToString());
                    InstallationalStats.ReportFailure(backUpResult, installerProperties);
                    e.Result = backUpResult;
                    return;
                }
            }

            if(installerProperties.IsRecoverMode)
            {
                Logger.Info("Start of recoverMode");
                var objRecoverMode = new RecoverMode();
                // The cleanup result goes into e.Result at once, so an early return keeps it; on
                // success the deploy code later overwrites it. The cast below requires it to be a
                // boxed int.
                e.Result = objRecoverMode.CleanUpPreviousInstallation();
                Logger.Info("The result of recovermode uninstallation is {0}", e.Result);
                if((int)e.Result != 0)
                {
                    InstallationalStats.ReportFailure((int)e.Result, installerProperties);
                    Logger.Error("Got error when starting recovermode, returning");
                    return;
                }
            }

            // Reports the same 5 percent and stage again after any backup or recover step.
            bwInstallProduct.ReportProgress(5,
                                            InstallerStages.PRE_INSTALL_CHECKS.ToString());

            //start deploying the product
            var objProductDeployer = new DeployProduct(bwInstallProduct, installerProperties);
            // Zero is success; any other value triggers a rollback that matches the kind of
            // install.
            int deployResult = objProductDeployer.StartDeployment();
            //if deployment was failure, rollback the actions taken till now
            if (deployResult != 0)
            {
                RollBack rollBack = new RollBack(bwInstallProduct, installerProperties);
                if (installerProperties.IsUpgradeScenario)
                {
                    if(rollBack.RollBackUpgrade())
                    {
                        Logger.Info("rollback upgrade is successful");
                    }
                    else
                    {
                        // When the upgrade rollback fails, user data is preserved first, a
                        // fresh-install rollback then cleans up, and the code gets the
                        // rollback-failure bit.
                        Logger.Info("rollback upgrade failed, marking the result in exit code");
                        Logger.Info("take backup of data and do roll back fresh install");
                        //back up data here
                        var bsData = new BSData();
                        // The second preservation call runs only if the first reports success.
                        if(bsData.PreserveAndroidUserData(installerProperties.DataDir))
                        {
                            Logger.Info("data back up is successful");
                            bsData.PreserveGadgerUserData(installerProperties.DataDir);
                        }
                        Logger.Info("running rollback fresh install also, to clean up the system");
                        rollBack.RollBackFreshInstall(); 
                        // Sets the rollback bit in the magnitude and restores the sign: -5 becomes
                        // -65541 and 7 becomes 65543; a code that already carries the bit keeps
                        // it.
                        deployResult = (Math.Abs(deployResult) | InstallerUi.MARK_ROLLBACK_FAILURE) * (deployResult < 0 ? -1 : 1);
                        Logger.Info("the new rollback result is {0}", deployResult);
                    }
                    
                }
                else
                {
                    if (rollBack.RollBackFreshInstall())
                    {
                        Logger.Info("rollback fresh is  successful");
                    }
                    else
                    {
                        Logger.Info("rollback fresh failed, marking the result in exit code");
                        deployResult = (Math.Abs(deployResult) | InstallerUi.MARK_ROLLBACK_FAILURE) * (deployResult < 0 ? -1 : 1);
                        Logger.Info("the new rollback result is {0}", deployResult);
                    }
                }

            }

            // Success sends two completion events, one for the computed install type and one for
            // TI_INSTALL; a failure reports the code, marked or not.
            if (deployResult == 0)
            {
                if (Oem.Instance.IsSendInstallationStats)
                {
                    string installType = InstallerUtils.InstallerUtils.GetInstallType(installerProperties);
                    Logger.Info("Sending install complete stats for installer type {0}", installType);
                    InstallationalStats.SendInstallEvent(installType, InstallStatus.COMPLETED.ToString(), installerProperties);
                    Logger.Info("Sending ti -install complete stats");
                    InstallationalStats.SendInstallEvent(InstallType.TI_INSTALL.ToString(), InstallStatus.COMPLETED.ToString(), installerProperties);
                }
            }                
            else
            {
                Logger.Info("reporting installation Failure");
                InstallationalStats.ReportFailure(deployResult, installerProperties);
            }
                
            // The final code becomes the worker's result. An exception thrown anywhere above
            // leaves e.Result unset and appears as e.Error instead.
            e.Result = deployResult;
            
        }

        private void BWInstallProductRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Every return path in BWInstallProductDoWork assigns e.Result: a deploy, backup or
            // recover code, or PRE_INSTALL_CHECKS_FAILED. An exception that left the worker has no
            // result and fails the install with -1. Zero means success, and any other value picks
            // one of the exit or failure paths below.
            if (e.Error != null)
            {
                Logger.Error("The installation threw {0}", e.Error.ToString());
                result = -1;
            }
            else
            {
                result = (int)e.Result;
            }
            if (Oem.Instance.IsShowUIDuringInstallationUninstallation)
            {
                // Restores the close button removed by StartInstallation; skipped without UI,
                // where it was never removed.
                EnableCloseButton();
            }
            if (result == 0)
            {
                // The log copy and the welcome page setup run only on success, and both swallow
                // their own errors.
                CopyLogFileToLogDir();
                if (Oem.Instance.IsOemWithGameManagerData)
                {
                    SetWelcomePage();
                }
                Logger.Info("Installation successfully completed");
                // With UI, the process stays alive on the completed screen until Finish is
                // clicked; without UI, it optionally starts the product and exits with 0.
                if (Oem.Instance.IsShowUIDuringInstallationUninstallation)
                {
                    ShowInstallationCompletedScreen();
                }
                else if (installerProperties.IsLaunchAppPlayerOnInstallation)
                {
                    InstallerUtils.InstallerUtils.LaunchBrilalix();
                    Logger.Info("Exiting installer with return code {0}", result);
                    Environment.Exit(result);
                }
                else
                {
                    Logger.Info("Exiting installer with return code {0}", result);
                    Environment.Exit(result);
                }
            }
            else if (result == (int)InstallerCodes.PRE_INSTALL_CHECKS_FAILED)
            {
                Logger.Info("pre install checks failed");
                Environment.Exit(result);
            }
            else
            {
                Logger.Error("Installation returned with error {0}", result);
                // With UI, the failure screen waits for Finish, which then exits with this code.
                if (Oem.Instance.IsShowUIDuringInstallationUninstallation)
                {
                    ShowInstallationFailedScreen(result);
                }
                else
                {
                    Environment.Exit(result);
                }
            }
        }

        /// <summary>
        /// Logs the code, closes and clears the installer lock if one is set, hides and disables
        /// the form when one was built, then ends the process with the code without any delay.
        /// </summary>
        public static void SleepAndExit(int errorCode)
        {
            Logger.Info("In SleepAndExit with " + errorCode);
            if (InstallerUi.sInstallerLock != null)
            {
                InstallerUi.sInstallerLock.Close();
                InstallerUi.sInstallerLock = null;
            }
            if (sThisForm != null)
            {
                sThisForm.Visible = false;
                sThisForm.Enabled = false;
            }
            Environment.Exit(errorCode);
        }

        /// <summary>
        /// Changes only the text color; the go-back button shows an image and has no text.
        /// </summary>
        private void GoBackBtnMouseEnter(object sender, EventArgs e)
        {
            mBtnGoBack.ForeColor = Color.FromArgb(132, 210, 228);
        }

        void GoBackBtnMouseLeave(object sender, EventArgs e)
        {
            Cursor = Cursors.Default;
            mBtnGoBack.ForeColor = Color.White;
        }
    }
}
