/*
 * Works out which machine model and Windows edition it is running on, checks the storage
 * controllers, and shows a small notice in the bottom-right corner of the work area in Chinese or
 * English. The constructor runs the steps in a fixed order: info() fills modelname, refreshtag,
 * OSbit and OSname through WMI and the registry; raid_detect() and nvme_detect() then read those
 * fields, and fromXML, detect, compare and offer_update follow. An exception from fromXML or
 * detect ends the process. Clicking the notice opens w1 as a dialog; on a true result a registered
 * message is posted to the window titled "RALLALIA", and the process exits either way. A
 * one-second timer ends the process after fifteen ticks if no click stops it first.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Xml.XPath;
using System.Diagnostics;
using System.Management;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Globalization;

namespace pop_out
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// RegisterWindowMessage returns the same id for the same string in every process of the
        /// session, so this process and the receiving window agree on MSG_SHOW without sharing a
        /// constant.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern uint RegisterWindowMessage(string lpString);

        /// <summary>
        /// A null class name makes the match on window title alone; the result is IntPtr.Zero when
        /// no top-level window has that title.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// PostMessage queues the message and returns without waiting for the receiver, so the
        /// Environment.Exit that follows it in the click handler does not wait on the other
        /// window's work.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int PostMessage(IntPtr hWnd, uint Msg, UIntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Counts its ticks in formClose_count; the interval is set to one second in the
        /// constructor.
        /// </summary>
        DispatcherTimer formClose = new DispatcherTimer();

        /// <summary>
        /// Temp folder beside the running executable, kept with a trailing backslash so file names
        /// can be appended by plain concatenation, as in goal + "driver.xml". Of the strings
        /// declared with it, only modelname, refreshtag, OSbit, OSname and manufacturer are
        /// assigned in this class, all by info().
        /// </summary>
        string goal = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\temp\\",
               modelname,
               refreshtag,
               OSbit,
               OSname,
               manufacturer,
               chipset,
               vga,
               audio,
               lan,
               wifi,
               bt,
               cardreaderA,
               cardreaderB,
               usb30,
               osd,
               hotkey,
               intelrsA,
               intelrsB,
               inteltxei,
               intelme,
               intelmbi,
               intelSio,
               touchpadA,
               touchpadB,
               touchpad_p27,
               nvga,
               dlan,
               sda,
               smar_switch,
               usb_backup,
               macro,
               ap,
               xsplit,
               biosA,
               biosB,
               biostemp,
               ec,
               usb31,
               chipset_v,
               vga_v,
               audio_v,
               lan_v,
               wifi_v,
               bt_v,
               cardreader_v,
               usb30_v,
               osd_v,
               hotkey_v,
               intelrs_v,
               inteltxei_v,
               intelme_v,
               intelmbi_v,
               intelSio_v,
               touchpad_v,
               nvga_v,
               dlan_v,
               sda_v,
               smar_switch_v,
               usb_backup_v,
               macro_v,
               ap_v,
               xsplit_v,
               bios_v,
               usb31_v,
               chipset_l,
               vga_l,
               audio_l,
               lan_l,
               wifi_l,
               bt_l,
               cardreader_l,
               usb30_l,
               osd_l,
               hotkey_l,
               intelrs_l,
               inteltxei_l,
               intelme_l,
               intelmbi_l,
               intelSio_l,
               touchpad_l,
               nvga_l,
               dlan_l,
               sda_l,
               smar_switch_l,
               usb_backup_l,
               macro_l,
               ap_l,
               xsplit_l,
               bios_l,
               usb31_l,
               chipsetLn,
               intelmbiLn,
               intelSioLn,
               intelrsLn,
               inteltxeiLn,
               vgaLn,
               nvgaLn,
               lanLn,
               wifiLn,
               dlanLn,
               audioLn,
               cardreaderLn,
               usb30Ln,
               touchpadLn,
               btLn,
               osdLn,
               hotkeyLn,
               sdaLn,
               smar_switchLn,
               usb_backupLn,
               macroLn,
               xsplitLn,
               biosLn,
               ecLn,
               apLn,
               usb31Ln,
               chipsetLv,
               intelmeLv,
               intelmbiLv,
               intelSioLv,
               intelrsLv,
               inteltxeiLv,
               vgaLv,
               nvgaLv,
               lanLv,
               wifiLv,
               dlanLv,
               audioLv,
               cardreaderLv,
               usb30Lv,
               touchpadLv,
               btLv,
               osdLv,
               hotkeyLv,
               sdaLv,
               smar_switchLv,
               usb_backupLv,
               macroLv,
               xsplitLv,
               biosLv,
               apLv,
               usb31Lv,
               chipset_m,
               vga_m,
               audio_m,
               lan_m,
               wifi_m,
               bt_m,
               cardreader_m,
               usb30_m,
               osd_m,
               hotkey_m,
               intelrs_m,
               inteltxei_m,
               intelme_m,
               intelmbi_m,
               intelSio_m,
               touchpad_m,
               nvga_m,
               dlan_m,
               sda_m,
               smar_switch_m,
               usb_backup_m,
               macro_m,
               ap_m,
               xsplit_m,
               bios_m,
               usb31_m,
               chipset_Q1700,
               wifi_x11,
               clean_temp;
        /// <summary>
        /// Built with the field initialisers, before the constructor body runs, so info() can copy
        /// manufacturer and model into it before the notice is clicked.
        /// </summary>
        Window1 w1 = new Window1();
        /// <summary>
        /// Looked up once while the object is built: a matching window opened later is not seen,
        /// and when none exists the handle stays IntPtr.Zero.
        /// </summary>
        IntPtr rallaliaWindow = FindWindow(null, "RALLALIA");
        uint MSG_SHOW = RegisterWindowMessage("pintobar");
        /// <summary>
        /// Starts at 0 and rises by one per tick; formClose_Tick holds the limit.
        /// </summary>
        int formClose_count;
        /// <summary>
        /// raid_exist is set by raid_detect and chinese_visible by language(); both keep the
        /// default false until those run.
        /// </summary>
        bool chipsetTF,
             vgaTF,
             audioTF,
             lanTF,
             wifiTF,
             usb30TF,
             cardreaderTF,
             osdTF,
             hotkeyTF,
             intelrsTF,
             btTF,
             intelmeTF,
             intelmbiTF,
             inteltxeiTF,
             intelSioTF,
             touchpadTF,
             nvgaTF,
             dlanTF,
             sdaTF,
             smar_switchTF,
             usb_backupTF,
             macroTF,
             xsplitTF,
             biosTF,
             ecTF,
             apTF,
             usb31TF,
             raid_exist,
             chinese_visible;
        /// <summary>
        /// nvme_count stays 0 unless raid_detect found no RAID controller and nvme_detect matched
        /// the model.
        /// </summary>
        int index,
            nvme_count;

        public MainWindow()
        {
            write_runonce();
            // Must come before language() and get_pop(), which write to line1, line2 and read f1;
            // named XAML elements are null until this call loads the markup.
            InitializeComponent();
            language();
            // Has to run before raid_detect, because nvme_detect decides from modelname and
            // refreshtag whether to count controllers at all.
            info();

            //計時器設置
            formClose.Interval = new TimeSpan(0, 0, 1);
            formClose.Tick += new EventHandler(formClose_Tick);

            get_pop();

            //popout螢幕邊界的計算
            f1.Left = SystemParameters.WorkArea.Width - f1.Width;
            // Right and bottom edges line up with the work area, which leaves out the taskbar; for
            // example a 1920×1040 work area and a 300×100 notice give Left 1620 and Top 940.
            f1.Top = SystemParameters.WorkArea.Height - f1.Height;

            raid_detect();

            //讀取XML
            try
            {
                // An exception here ends the process at once, with no message and the current exit
                // code.
                fromXML();
            }
            catch 
            {
                Environment.Exit(Environment.ExitCode); 
            }

            //檢查驅動版本
            try
            {
                detect();
            }
            catch 
            {
                Environment.Exit(Environment.ExitCode);
            }

            compare();
            offer_update();
        }

        /// <summary>
        /// Runs after the constructor has finished. The folder is created first because
        /// Directory.GetFiles in delete_process throws when goal does not exist.
        /// </summary>
        private void f1_Loaded(object sender, RoutedEventArgs e)
        {
            //建立temp資料夾
            if (!Directory.Exists(goal))
            {
                Directory.CreateDirectory(goal);
            }

            //清除殘留程序
            try
            {
                delete_process();
            }
            catch
            {
                // A failure during cleanup, such as a file still in use, ends the process instead
                // of showing the notice.
                Environment.Exit(Environment.ExitCode);
            }
        }

        /// <summary>
        /// Clears what earlier runs left in goal. The .exe files are removed only when driver.xml
        /// is also there; without it, any .exe stays. Zip files and the bios folder are removed in
        /// every case.
        /// </summary>
        public void delete_process()
        {
            //有driver.xml才有可能存在exe檔
            if (File.Exists(goal + "driver.xml"))
            {
                string[] exe_exist = Directory.GetFiles(goal, "*.exe");
                if (exe_exist.Length != 0)
                {
                    foreach (string exename in exe_exist)
                    {
                        File.Delete(exename);
                    }
                }
                // Deleted after the .exe files, so a failure on an .exe leaves driver.xml in place
                // and the next run tries again.
                File.Delete(goal + "driver.xml");
            }

            //刪除存在的zip檔
            string[] zip_exist = Directory.GetFiles(goal, "*.zip");
            if (zip_exist.Length != 0)
            {
                foreach (string zipname in zip_exist)
                {
                    File.Delete(zipname);
                }
            }

            //刪除存在的bios路徑
            if (Directory.Exists(goal + "bios"))
            {
                // The true argument removes the folder and everything in it; without it, Delete
                // would throw on a non-empty folder.
                Directory.Delete(goal + "bios", true);
            }
        }

        private void formClose_Tick(object sender, EventArgs e)
        {
            // formClose_count goes 0→14 over fourteen ticks, and the fifteenth tick exits, about
            // fifteen seconds after the timer starts.
            if (formClose_count < 14)
            {
                formClose_count++;
            }
            else
            {
                formClose.Stop();
                Environment.Exit(Environment.ExitCode);
            }
        }

        private void f1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Stopped before the dialog opens, so the timeout cannot end the process while the
            // user is reading it.
            formClose.Stop();
            f1.Visibility = Visibility.Hidden;
            // ShowDialog blocks until w1 closes; only a true result posts the message.
            if (w1.ShowDialog() == true)
            {
                // RALLALIA unpacks the BIOS package (2013) or starts the installer (2012) that
                // driver.xml names.
                PostMessage(rallaliaWindow, MSG_SHOW, (UIntPtr)(w1.u_item1 == "bios" ? 2013u : 2012u), IntPtr.Zero);
            }
            // Reached on every path, so the process ends after the dialog whatever its result.
            Environment.Exit(Environment.ExitCode);
        }

        public void language()
        {
            // Only these five locale ids give Chinese text; any other id, including Chinese
            // locales not listed here, gives English.
            switch (CultureInfo.CurrentCulture.LCID)
            {
                case 1028:    //Taiwan
                    chinese_visible = true;
                    break;
                case 2052:    //China
                    chinese_visible =  true;
                    break;
                case 3076:    //HK
                    chinese_visible = true;
                    break;
                case 4100:   //Singapore
                    chinese_visible = true;
                    break;
                case 5124:   //Macau 
                    chinese_visible = true;
                    break;
                default:
                    chinese_visible = false;
                    break;
            }
            line1.Content = chinese_visible ? "有新的驅動程式更新" : "A driver update is available";
            line2.Content = chinese_visible ? "按一下查看詳細資訊" : "Click for details";
        }

        private void get_pop()
        {
            // Start and end values for the notice: fromTop is the work area height, just below its
            // bottom edge, and toTop is the resting position that the constructor also sets on f1.
            popdata get = new popdata();
            //視窗左方位置
            get.fromLeft = SystemParameters.WorkArea.Width - f1.Width;
            get.toLeft = SystemParameters.WorkArea.Width - f1.Width;
            get.fromTop = SystemParameters.WorkArea.Height;
            get.toTop = SystemParameters.WorkArea.Height - f1.Height;
            get.aa = "AA" ;

            // Set as DataContext so bindings in the markup can read these values.
            this.DataContext = get;
        }

        #region 機型判定
        /// <summary>
        /// Reads manufacturer, system type and model from Win32_ComputerSystem, folds the reported
        /// model into a base modelname plus a refreshtag, then turns the registry ProductName into
        /// OSname and adds a per-edition suffix to OSbit.
        /// </summary>
        private void info()
        {
            //抓機型與系統架構
            ManagementObjectSearcher objCSSearcher = new ManagementObjectSearcher("SELECT * FROM win32_computersystem");

            // Every returned instance overwrites the same fields, so with several instances the
            // last one wins.
            foreach (ManagementObject objManagementObject in objCSSearcher.Get())
            {
                //製造商，廠牌
                manufacturer = objManagementObject["Manufacturer"].ToString();     // name屬性中有此項
                w1.manufacturer1 = manufacturer;

                //判斷系統是否為32或64位元
                OSbit = objManagementObject["SystemType"].ToString();

                //抓出機型
                modelname = objManagementObject["Model"].ToString();
                w1.model1 = modelname;
            }

            // Each branch maps the reported model to a base name and a revision tag, for example
            // "P25V2" gives modelname "P25" and refreshtag "P25V2". Branches that set only
            // modelname, an unlisted model, and the empty "P27K" branch all leave refreshtag null,
            // and an unlisted model keeps its reported string.
            if (modelname == "P2556" || modelname == "P2552" || modelname == "P25")
            {
                modelname = "P25";
                refreshtag = "P25";
            }
            else if (modelname == "P25V2" || modelname == "P25RV2")
            {
                modelname = "P25";
                refreshtag = "P25V2";
            }
            else if (modelname == "R3556" || modelname == "P35")
            {
                modelname = "P35";
                refreshtag = "P35";
            }
            else if (modelname == "P35V2" || modelname == "P35RV2")
            {
                modelname = "P35";
                refreshtag = "P35V2";
            }
            else if (modelname == "P35V3")
            {
                modelname = "P35";
                refreshtag = "P35V3";
            }
            else if (modelname == "P35V4")
            {
                modelname = "P35";
                refreshtag = "P35V4";
            }
            else if (modelname == "P35V5")
            {
                modelname = "P35";
                refreshtag = "P35V5";
            }
            else if (modelname == "U2152" || modelname == "U21")
            {
                modelname = "U21";
                refreshtag = "U21";
            }
            else if (modelname == "U21MD")
            {
                modelname = "U21";
                refreshtag = "U21MD";
            }
            else if (modelname == "R3456" || modelname == "P34")
            {
                modelname = "P34";
                refreshtag = "P34";
            }
            else if(modelname == "P34GV2" || modelname == "P34V2" || modelname == "P34RV2")
            {
                modelname = "P34";
                refreshtag = "P34GV2";
            }
            else if (modelname == "P34FV2")
            {
                modelname = "P34";
                refreshtag = "FV2";
            }
            else if(modelname == "P34V3")
            {
                modelname = "P34";
                refreshtag = "P34V3";
            }
            else if(modelname == "P34V4")
            {
                modelname = "P34";
                refreshtag = "P34V4";
            }
            else if (modelname == "P34V5")
            {
                modelname = "P34";
                refreshtag = "P34V5";
            }
            else if(modelname == "P37")
            {
                modelname = "P37";
                refreshtag = "P37";
            }
            else if(modelname == "P37V4")
            {
                modelname = "P37";
                refreshtag = "P37V4";
            }
            else if(modelname == "P37V5")
            {
                modelname = "P37";
                refreshtag = "P37V5";
            }
            else if (modelname == "P57V5")
            {
                modelname = "P57";
                refreshtag = "P57V5";
            }
            else if (modelname == "Q2546N")
            {
                modelname = "Q2546";
            }
            else if (modelname == "R2452" || modelname == "U24")
            {
                modelname = "U24";
            }
            else if (modelname == "Q2556N")
            {
                modelname = "Q2556";
                refreshtag = "Q2556";
            }
            else if (modelname == "Q2556N v2")
            {
                modelname = "Q2556";
                refreshtag = "Q2556V2";
            }
            else if(modelname == "Q2556N v3")
            {
                modelname = "Q2556";
                refreshtag = "Q2556V3";
            }
            else if (modelname == "S11M")
            {
                modelname = "S11";
            }
            else if (modelname == "MMLP7AP-00")
            {
                modelname = "B10M";
            }
            else if (modelname == "Q2756F")
            {
                modelname = "Q2756";
                refreshtag = "Q2756";
            }
            else if (modelname == "Q2756N v2")
            {
                modelname = "Q2756";
                refreshtag = "Q2756V2";
            }
            else if (modelname == "Q1700C")
            {
                modelname = "Q1700";
            }
            else if(modelname == "P27K")
            {
            }
            else if (modelname == "Q2552M")
            {
                modelname = "Q2552";
            }
            else if (modelname == "P15FV2")
            {
                modelname = "P15";
                refreshtag = "v2";
            }
            else if (modelname == "P15F v3")
            {
                modelname = "P15";
                refreshtag = "v3";
            }
            else if (modelname == "P15FV5")
            {
                modelname = "P15";
                refreshtag = "v5";
            }
            else if(modelname == "P27GV2")
            {
                modelname = "P27G";
            }
            else if (modelname == "BRATEVEL C504" || modelname == "BRATEVEL C404" || modelname == "C504" || modelname == "C404" || modelname == "BRATEVEL C505" || modelname == "BRATEVEL C405" ||
                    modelname == "C505" || modelname == "C405" || modelname == "C505 v4" || modelname == "C405 v4")
            {
                // Both the prefixed and the bare forms of a name map to the same base name.
                if(modelname == "BRATEVEL C504" || modelname == "C504")
                {
                    modelname = "C504";
                }
                else if (modelname == "BRATEVEL C404" || modelname == "C404")
                {
                    modelname = "C404";
                }
                else if (modelname == "BRATEVEL C505" || modelname == "C505" || modelname == "C505 v4")
                {
                    // The revision tag is taken before modelname is overwritten below, because
                    // these tests read the reported string; "C505 v4" gives refreshtag "v4" and
                    // then modelname "C505".
                    if(modelname == "BRATEVEL C505" || modelname == "C505")
                    {
                        refreshtag = "v1";
                    }
                    else if(modelname == "C505 v4")
                    {
                        refreshtag = "v4";
                    }
                    modelname = "C505";
                }
                else if ((modelname == "BRATEVEL C405" || modelname == "C405" || modelname == "C405 v4"))
                {
                    if (modelname == "BRATEVEL C405" || modelname == "C405")
                    {
                        refreshtag = "v1";
                    }
                    else if (modelname == "C405 v4")
                    {
                        refreshtag = "v4";
                    }
                    modelname = "C405";
                }
            }
            else if (modelname == "Q2550M")
            {
                modelname = "Q2550";
            }
            else if (modelname == "P17F")
            {
                modelname = "P17";
                refreshtag = "nr";
            }
            else if (modelname == "P17FV3")
            {
                modelname = "P17";
                refreshtag = "v3";
            }
            else if (modelname == "P17FV5")
            {
                modelname = "P17";
                refreshtag = "v5";
            }
            else if (modelname == "P55")
            {
                modelname = "P55";
                refreshtag = "nr";
            }
            else if (modelname == "P55V4")
            {
                modelname = "P55";
                refreshtag = "P55V4";
            }
            else if (modelname == "P55V5")
            {
                modelname = "P55";
                refreshtag = "P55V5";
            }

            // A 32-bit system ends the process here, so only 64-bit systems go on to the edition
            // checks. Any other SystemType text keeps its raw value.
            if (OSbit == "X86-based PC")
            {
                OSbit = "x86";
                Environment.Exit(Environment.ExitCode);
            }
            else if (OSbit == "x64-based PC")
            {
                OSbit = "x64";
            }
            //判斷作業系統
            RegistryKey myreg;

            // Opened for reading only: ProductName is all that is needed.
            myreg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion");
            OSname = myreg.GetValue("ProductName").ToString();

            // Editions are matched by substring on ProductName. An edition that matches none of
            // the tests keeps its full ProductName, and OSbit keeps no suffix.
            if (OSname.Contains("Windows 7"))
            {
                OSname = "Windows 7";
                if (OSbit == "x64")
                {
                    OSbit = "x64w7";
                }
                else if (OSbit == "x86")
                {
                    OSbit = "x86w7";
                }
            }
            else if (OSname.Contains("Windows 8.1"))
            {
                // Tested before the "Windows 8" branch on purpose: "Windows 8.1" also contains
                // "Windows 8", so the reverse order would file 8.1 under Windows 8.
                OSname = "Windows 8.1";
                if (OSbit == "x64")
                {
                    OSbit = "x64wb";
                }
                else if (OSbit == "x86")
                {
                    OSbit = "x86wb";
                }
            }
            else if (OSname.Contains("Windows 8"))
            {
                // Windows 8 is the one edition whose OSbit gets no suffix.
                OSname = "Windows 8";
                if (OSbit == "x64")
                {
                    OSbit = "x64";
                }
                else if (OSbit == "x86")
                {
                    OSbit = "x86";
                }
            }
            else if (OSname.Contains("Windows 10"))
            {
                OSname = "Windows 10";
                if (OSbit == "x64")
                {
                    OSbit = "x64wt";
                }
                else if (OSbit == "x86")
                {
                    OSbit = "x86wt";
                }
            }
        }
        #endregion

        /// <summary>
        /// Scans every signed PnP driver for a description holding both substrings tested below.
        /// The scan stops at the first match, so raid_exist ends true if any entry matches. Entries
        /// with a null Description are skipped.
        /// </summary>
        private void raid_detect()
        {
            ManagementObjectSearcher driver = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_PnPSignedDriver");

            foreach (ManagementObject driverEntry in driver.Get())
            {
                if (driverEntry["Description"] != null)
                {
                    if (driverEntry["Description"].ToString().Trim().Contains("Intel") && driverEntry["Description"].ToString().Trim().Contains("Chipset SATA RAID Controller"))
                    {
                        raid_exist = true;
                        break;
                    }
                    else
                    {
                        // Set on each non-matching entry before a match is found; after the break,
                        // no later entry can reset it.
                        raid_exist = false;
                    }
                }
            }

            if (raid_exist == false)
            {
                // NVMe controllers are counted only when no RAID controller was found.
                nvme_detect();
            }
        }

        public void nvme_detect()
        {
            // Counts only for these model and revision pairs; for any other pair nvme_count stays
            // 0.
            if((modelname == "P34" && refreshtag == "P34V5") || (modelname == "P35" && refreshtag == "P35V5") || (modelname == "P37" && refreshtag == "P37V5") || 
            (modelname == "P17" && refreshtag == "v5") || (modelname == "P15" && refreshtag == "v5") || (modelname == "P55" && refreshtag == "P55V5") || (modelname == "C406"))
            {
                ManagementObjectSearcher driver = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_PnPSignedDriver");

                foreach (ManagementObject driverEntry in driver.Get())
                {
                    if (driverEntry["Description"] != null)
                    {
                        // Exact match after trimming; each such controller adds one, so two drives
                        // using this driver give 2.
                        if (driverEntry["Description"].ToString().Trim() == "Standard NVM Express Controller")
                        {
                            nvme_count++;
                        }
                    }
                }
            }
        }
    }
}
