/*
 * Runs as a hidden single-instance window that waits for a registered window message and acts on
 * the numeric code carried in its wParam. On load it clears the extraction folder and any zip
 * archives left in the temp folder beside the executable. Depending on the code, it launches a pin
 * or unpin helper, starts an installer whose path is read from temp\driver.xml, unpacks a
 * password-protected archive from that same path and then polls with timer1 until its executables
 * appear, or shows a message box. After handling any such message the window hides itself again,
 * and every message still reaches the base handler.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Xml;
using System.IO;
using Ionic.Zip;
using System.Diagnostics;

namespace RALLALIA
{
    public partial class Form1 : Form
    {
       #region Function Handle

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, UIntPtr wParam, IntPtr lParam); //暫時不用

        /// <summary>
        /// Windows returns the same message id to every process that registers the same string. A
        /// sender that registers this string can therefore post a message this window recognises.
        /// Registered ids fall in the range 0xC000 to 0xFFFF, and the call returns zero when
        /// registration fails.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "RegisterWindowMessage", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint RegisterWindowMessage(string lpString);

        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Detects another running copy of this program by comparing process names only, not
        /// executable paths. An unrelated program with the same process name also counts as a copy.
        /// </summary>
        public bool PrevInstance()
        {
            // The list always contains the current process, so a count of 1 means this is the only
            // copy and anything above 1 means at least one other copy.
            if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 1)
            {
                return true;
            }
            else
            {
                return false;
            }

        }


        IntPtr smartUpdateWindow = FindWindow(null, "Smart Update");
        IntPtr HWND_BROADCAST = new IntPtr(0xffff);
        /// <summary>
        /// Field initializers run before the constructor body, so this id is ready before any
        /// message can arrive. It is compared against every incoming message in WndProc.
        /// </summary>
        uint MSG_SHOW = RegisterWindowMessage("pintobar");


        #endregion

        public Form1()
        {
            // The form's handle is already usable by the time the duplicate check runs, but the
            // check happens before Application.Run starts the message loop.
            InitializeComponent();
            // A second copy must not start, so that only one window answers the registered
            // message.
            if (PrevInstance())
            {
                // Environment.Exit ends the whole process right away, so Application.Run in Main
                // never runs for the duplicate. It passes the current ExitCode, which is 0 unless
                // something set it.
                Environment.Exit(Environment.ExitCode);

            }
        }
        /// <summary>
        /// Path of the XML file shared by inst_exe and bios_process, under the temp folder beside
        /// the executable. Both methods read the savePath element from it.
        /// </summary>
        public string driver_xml = Application.StartupPath + "\\temp\\driver.xml";

        private void Form1_Load(object sender, EventArgs e)
        {
            // The designer already sets Opacity to 0 and ShowInTaskbar to false. Hiding here keeps
            // the window off screen while it still has a handle that can receive messages.
            this.Hide();  //畫面隱藏

            // Removes the extraction folder from an earlier run, recursively. Without this, timer1
            // could find and start executables left by a previous archive.
            if (Directory.Exists(Application.StartupPath + "\\temp\\bios"))   //檢查並刪除暫存目錄
            {
                Directory.Delete(Application.StartupPath + "\\temp\\bios", true);
            }
            // Deletes the zip archives in temp only after the extraction folder is gone, so both
            // leftovers are cleared before any message is handled.
            delZip(); //刪除壓縮檔
        }
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            #region AutoCloseWindows

            // Only messages carrying the registered id are handled here; all others fall straight
            // through to base.WndProc.
            if (m.Msg == MSG_SHOW)
            {

                // WParam.ToString() yields the pointer value in decimal, so a sender posting
                // wParam 2012 produces the string "2012" and reaches inst_exe. Values not listed
                // below match no branch and only cause the Hide call at the end.
                if (m.WParam.ToString() == "9527")
                {
                    // Code 9527 runs the unpin helper, and code 1223 below runs the pin helper.
                    undopin();

                }
                else if (m.WParam.ToString() == "1223")
                {
                    dopin();

                }
                else if (m.WParam.ToString() == "2012")
                {
                    // Code 2012 starts the downloaded installer, and code 2013 below unpacks the
                    // archive and starts timer1.
                    inst_exe();
                }
                else if (m.WParam.ToString() == "2013")
                {
                    bios_process();
                }
                else if (m.WParam.ToString() == "1001")
                {
                    // MessageBox.Show blocks this handler until the user closes the box, so Hide
                    // and base.WndProc run only afterwards.
                    MessageBox.Show("Smart Update doesn't support this operation system.", "Smart Update");

                }
                else if (m.WParam.ToString() == "1002")
                {
                    MessageBox.Show("Smart Update does not support this model", "Smart Update");
                }
                else if (m.WParam.ToString() == "1003")
                {
                    MessageBox.Show("Only support Northwind product.", "Smart Update");
                }
                else if (m.WParam.ToString() == "1004")
                {

                    // From 1004 to 1093 each code shows a hex label one higher than the last. For
                    // example, 1004 gives "0x01" and 1093 gives "0x5A", since 1093 − 1003 = 90 =
                    // 0x5A.
                    MessageBox.Show("0x01", "Smart Update");
                }
                else if (m.WParam.ToString() == "1005")
                {
                    MessageBox.Show("0x02", "Smart Update");
                }
                else if (m.WParam.ToString() == "1006")
                {
                    MessageBox.Show("0x03", "Smart Update");
                }
                else if (m.WParam.ToString() == "1007")
                {
                    MessageBox.Show("0x04", "Smart Update");

                }
                else if (m.WParam.ToString() == "1008")
                {
                    MessageBox.Show("0x05", "Smart Update");
                }
                else if (m.WParam.ToString() == "1009")
                {
                    MessageBox.Show("0x06", "Smart Update");
                }
                else if (m.WParam.ToString() == "1010")
                {
                    MessageBox.Show("0x07", "Smart Update");
                }
                else if (m.WParam.ToString() == "1011")
                {
                    MessageBox.Show("0x08", "Smart Update");
                }
                else if (m.WParam.ToString() == "1012")
                {
                    MessageBox.Show("0x09", "Smart Update");
                }
                else if (m.WParam.ToString() == "1013")
                {

                    MessageBox.Show("0x0A", "Smart Update");
                }
                else if (m.WParam.ToString() == "1014")
                {
                    MessageBox.Show("0x0B", "Smart Update");
                }
                else if (m.WParam.ToString() == "1015")
                {
                    MessageBox.Show("0x0C", "Smart Update");
                }
                else if (m.WParam.ToString() == "1016")
                {
                    MessageBox.Show("0x0D", "Smart Update");
                }
                else if (m.WParam.ToString() == "1017")
                {
                    MessageBox.Show("0x0E", "Smart Update");

                }
                else if (m.WParam.ToString() == "1018")
                {
                    MessageBox.Show("0x0F", "Smart Update");
                }
                else if (m.WParam.ToString() == "1019")
                {
                    MessageBox.Show("0x10", "Smart Update");
                }
                else if (m.WParam.ToString() == "1020")
                {
                    MessageBox.Show("0x11", "Smart Update");
                }
                else if (m.WParam.ToString() == "1021")
                {
                    MessageBox.Show("0x12", "Smart Update");
                }
                else if (m.WParam.ToString() == "1022")
                {
                    MessageBox.Show("0x13", "Smart Update");
                }
                else if (m.WParam.ToString() == "1023")
                {

                    MessageBox.Show("0x14", "Smart Update");
                }
                else if (m.WParam.ToString() == "1024")
                {
                    MessageBox.Show("0x15", "Smart Update");
                }
                else if (m.WParam.ToString() == "1025")
                {
                    MessageBox.Show("0x16", "Smart Update");
                }
                else if (m.WParam.ToString() == "1026")
                {
                    MessageBox.Show("0x17", "Smart Update");
                }
                else if (m.WParam.ToString() == "1027")
                {
                    MessageBox.Show("0x18", "Smart Update");

                }
                else if (m.WParam.ToString() == "1028")
                {
                    MessageBox.Show("0x19", "Smart Update");
                }
                else if (m.WParam.ToString() == "1029")
                {
                    MessageBox.Show("0x1A", "Smart Update");
                }
                else if (m.WParam.ToString() == "1030")
                {
                    MessageBox.Show("0x1B", "Smart Update");
                }
                else if (m.WParam.ToString() == "1031")
                {
                    MessageBox.Show("0x1C", "Smart Update");
                }
                else if (m.WParam.ToString() == "1032")
                {
                    MessageBox.Show("0x1D", "Smart Update");
                }
                else if (m.WParam.ToString() == "1033")
                {

                    MessageBox.Show("0x1E", "Smart Update");
                }
                else if (m.WParam.ToString() == "1034")
                {
                    MessageBox.Show("0x1F", "Smart Update");
                }
                else if (m.WParam.ToString() == "1035")
                {
                    MessageBox.Show("0x20", "Smart Update");
                }
                else if (m.WParam.ToString() == "1036")
                {
                    MessageBox.Show("0x21", "Smart Update");
                }
                else if (m.WParam.ToString() == "1037")
                {
                    MessageBox.Show("0x22", "Smart Update");
                }
                else if (m.WParam.ToString() == "1038")
                {
                    MessageBox.Show("0x23", "Smart Update");
                }
                else if (m.WParam.ToString() == "1039")
                {

                    MessageBox.Show("0x24", "Smart Update");
                }
                else if (m.WParam.ToString() == "1040")
                {
                    MessageBox.Show("0x25", "Smart Update");
                }
                else if (m.WParam.ToString() == "1041")
                {
                    MessageBox.Show("0x26", "Smart Update");
                }
                else if (m.WParam.ToString() == "1042")
                {
                    MessageBox.Show("0x27", "Smart Update");
                }
                else if (m.WParam.ToString() == "1043")
                {
                    MessageBox.Show("0x28", "Smart Update");

                }
                else if (m.WParam.ToString() == "1044")
                {
                    MessageBox.Show("0x29", "Smart Update");
                }
                else if (m.WParam.ToString() == "1045")
                {
                    MessageBox.Show("0x2A", "Smart Update");
                }
                else if (m.WParam.ToString() == "1046")
                {
                    MessageBox.Show("0x2B", "Smart Update");
                }
                else if (m.WParam.ToString() == "1047")
                {
                    MessageBox.Show("0x2C", "Smart Update");
                }
                else if (m.WParam.ToString() == "1048")
                {
                    MessageBox.Show("0x2D", "Smart Update");
                }
                else if (m.WParam.ToString() == "1049")
                {

                    MessageBox.Show("0x2E", "Smart Update");
                }
                else if (m.WParam.ToString() == "1050")
                {
                    MessageBox.Show("0x2F", "Smart Update");
                }
                else if (m.WParam.ToString() == "1051")
                {
                    MessageBox.Show("0x30", "Smart Update");
                }
                else if (m.WParam.ToString() == "1052")
                {
                    MessageBox.Show("0x31", "Smart Update");
                }
                else if (m.WParam.ToString() == "1053")
                {
                    MessageBox.Show("0x32", "Smart Update");
                }
                else if (m.WParam.ToString() == "1054")
                {
                    MessageBox.Show("0x33", "Smart Update");
                }
                else if (m.WParam.ToString() == "1055")
                {

                    MessageBox.Show("0x34", "Smart Update");
                }
                else if (m.WParam.ToString() == "1056")
                {
                    MessageBox.Show("0x35", "Smart Update");
                }
                else if (m.WParam.ToString() == "1057")
                {
                    MessageBox.Show("0x36", "Smart Update");
                }
                else if (m.WParam.ToString() == "1058")
                {
                    MessageBox.Show("0x37", "Smart Update");
                }
                else if (m.WParam.ToString() == "1059")
                {
                    MessageBox.Show("0x38", "Smart Update");

                }
                else if (m.WParam.ToString() == "1060")
                {
                    MessageBox.Show("0x39", "Smart Update");
                }
                else if (m.WParam.ToString() == "1061")
                {
                    MessageBox.Show("0x3A", "Smart Update");
                }
                else if (m.WParam.ToString() == "1062")
                {
                    MessageBox.Show("0x3B", "Smart Update");
                }
                else if (m.WParam.ToString() == "1063")
                {
                    MessageBox.Show("0x3C", "Smart Update");
                }
                else if (m.WParam.ToString() == "1064")
                {
                    MessageBox.Show("0x3D", "Smart Update");
                }
                else if (m.WParam.ToString() == "1065")
                {

                    MessageBox.Show("0x3E", "Smart Update");
                }
                else if (m.WParam.ToString() == "1066")
                {
                    MessageBox.Show("0x3F", "Smart Update");
                }
                else if (m.WParam.ToString() == "1067")
                {
                    MessageBox.Show("0x40", "Smart Update");
                }
                else if (m.WParam.ToString() == "1068")
                {
                    MessageBox.Show("0x41", "Smart Update");
                }
                else if (m.WParam.ToString() == "1069")
                {
                    MessageBox.Show("0x42", "Smart Update");
                }
                else if (m.WParam.ToString() == "1070")
                {
                    MessageBox.Show("0x43", "Smart Update");
                }
                else if (m.WParam.ToString() == "1071")
                {

                    MessageBox.Show("0x44", "Smart Update");
                }
                else if (m.WParam.ToString() == "1072")
                {
                    MessageBox.Show("0x45", "Smart Update");
                }
                else if (m.WParam.ToString() == "1073")
                {
                    MessageBox.Show("0x46", "Smart Update");
                }
                else if (m.WParam.ToString() == "1074")
                {
                    MessageBox.Show("0x47", "Smart Update");
                }
                else if (m.WParam.ToString() == "1075")
                {
                    MessageBox.Show("0x48", "Smart Update");

                }
                else if (m.WParam.ToString() == "1076")
                {
                    MessageBox.Show("0x49", "Smart Update");
                }
                else if (m.WParam.ToString() == "1077")
                {
                    MessageBox.Show("0x4A", "Smart Update");
                }
                else if (m.WParam.ToString() == "1078")
                {
                    MessageBox.Show("0x4B", "Smart Update");
                }
                else if (m.WParam.ToString() == "1079")
                {
                    MessageBox.Show("0x4C", "Smart Update");
                }
                else if (m.WParam.ToString() == "1080")
                {
                    MessageBox.Show("0x4D", "Smart Update");
                }
                else if (m.WParam.ToString() == "1081")
                {

                    MessageBox.Show("0x4E", "Smart Update");
                }
                else if (m.WParam.ToString() == "1082")
                {
                    MessageBox.Show("0x4F", "Smart Update");
                }
                else if (m.WParam.ToString() == "1083")
                {
                    MessageBox.Show("0x50", "Smart Update");
                }
                else if (m.WParam.ToString() == "1084")
                {
                    MessageBox.Show("0x51", "Smart Update");
                }
                else if (m.WParam.ToString() == "1085")
                {
                    MessageBox.Show("0x52", "Smart Update");
                }
                else if (m.WParam.ToString() == "1086")
                {
                    MessageBox.Show("0x53", "Smart Update");
                }
                else if (m.WParam.ToString() == "1087")
                {

                    MessageBox.Show("0x54", "Smart Update");
                }
                else if (m.WParam.ToString() == "1088")
                {
                    MessageBox.Show("0x55", "Smart Update");
                }
                else if (m.WParam.ToString() == "1089")
                {
                    MessageBox.Show("0x56", "Smart Update");
                }
                else if (m.WParam.ToString() == "1090")
                {
                    MessageBox.Show("0x57", "Smart Update");
                }
                else if (m.WParam.ToString() == "1091")
                {
                    MessageBox.Show("0x58", "Smart Update");

                }
                else if (m.WParam.ToString() == "1092")
                {
                    MessageBox.Show("0x59", "Smart Update");
                }
                else if (m.WParam.ToString() == "1093")
                {
                    MessageBox.Show("0x5A", "Smart Update");
                }
                else if (m.WParam.ToString() == "1094")
                {
                    // Code 1094 breaks the sequence with a plain-text message instead of a hex
                    // label.
                    MessageBox.Show("Please check you net connection", "Smart Update");
                }
                else if (m.WParam.ToString() == "1095")
                {
                    // The hex labels resume here one step later than the earlier rule. Code 1095
                    // gives "0x5B" and code 1115 gives "0x6F", so each code from 1095 on is 1004
                    // higher than its label.
                    MessageBox.Show("0x5B", "Smart Update");
                }
                else if (m.WParam.ToString() == "1096")
                {
                    MessageBox.Show("0x5C", "Smart Update");
                }
                else if (m.WParam.ToString() == "1097")
                {
                    MessageBox.Show("0x5D", "Smart Update");
                }
                else if (m.WParam.ToString() == "1098")
                {
                    MessageBox.Show("0x5E", "Smart Update");
                }
                else if (m.WParam.ToString() == "1099")
                {

                    MessageBox.Show("0x5F", "Smart Update");
                }
                else if (m.WParam.ToString() == "1100")
                {
                    MessageBox.Show("0x60", "Smart Update");
                }
                else if (m.WParam.ToString() == "1101")
                {
                    MessageBox.Show("0x61", "Smart Update");
                }
                else if (m.WParam.ToString() == "1102")
                {
                    MessageBox.Show("0x62", "Smart Update");
                }
                else if (m.WParam.ToString() == "1103")
                {
                    MessageBox.Show("0x63", "Smart Update");
                }
                else if (m.WParam.ToString() == "1104")
                {
                    MessageBox.Show("0x64", "Smart Update");
                }
                else if (m.WParam.ToString() == "1105")
                {

                    MessageBox.Show("0x65", "Smart Update");
                }
                else if (m.WParam.ToString() == "1106")
                {
                    MessageBox.Show("0x66", "Smart Update");
                }
                else if (m.WParam.ToString() == "1107")
                {
                    MessageBox.Show("0x67", "Smart Update");
                }
                else if (m.WParam.ToString() == "1108")
                {
                    MessageBox.Show("0x68", "Smart Update");
                }
                else if (m.WParam.ToString() == "1109")
                {
                    MessageBox.Show("0x69", "Smart Update");
                }
                else if (m.WParam.ToString() == "1110")
                {
                    MessageBox.Show("0x6A", "Smart Update");
                }
                else if (m.WParam.ToString() == "1111")
                {

                    MessageBox.Show("0x6B", "Smart Update");
                }
                else if (m.WParam.ToString() == "1112")
                {
                    MessageBox.Show("0x6C", "Smart Update");
                }
                else if (m.WParam.ToString() == "1113")
                {
                    MessageBox.Show("0x6D", "Smart Update");
                }
                else if (m.WParam.ToString() == "1114")
                {
                    MessageBox.Show("0x6E", "Smart Update");
                }
                else if (m.WParam.ToString() == "1115")
                {
                    MessageBox.Show("0x6F", "Smart Update");
                }

                // Runs after every registered message, including unmatched codes, so the window is
                // hidden again even if a message box or a started process brought it forward.
                this.Hide();



            }




            #endregion
            // Every message, handled or not, is still passed to the Form's own processing so
            // normal window behaviour continues.
            base.WndProc(ref m);

        }

        private void dopin() 
        {
            // Starts the pin helper only if it is installed. When it is missing, the request is
            // dropped without telling the sender.
            if (File.Exists(@"C:\Program Files\Northwind\Smart Switch\PinToToolbar.exe"))
            {
                Process.Start(@"C:\Program Files\Northwind\Smart Switch\PinToToolbar.exe");
            }
            else
            {
                return;
            }
        }

        private void undopin()
        {
            // Tries the unpin helper in the first install folder first. Only if that file is
            // missing does it fall back to the second folder, and if neither exists nothing
            // happens.
            if (File.Exists(@"C:\Program Files\Northwind\Smart Switch\UNPinToToolbar.exe"))
            {
                Process.Start(@"C:\Program Files\Northwind\Smart Switch\UNPinToToolbar.exe");
            }
            else
            {
                if (File.Exists(@"C:\Program Files\Northwind\Software Power Button\UNPinToToolbar.exe"))
                {
                    Process.Start(@"C:\Program Files\Northwind\Software Power Button\UNPinToToolbar.exe");
                }

            }
        }

        private void inst_exe()   //啟動安裝程式    
        {
            // Stays null unless driver.xml contains a savePath element directly under its root, so
            // that element must be present before this code is sent.
            string savepath=null;
            XmlDocument driver = new XmlDocument();
            // Reads the file again on every call, so changes written to driver.xml between
            // messages are picked up.
            driver.Load(driver_xml);
            XmlNode root = driver.SelectSingleNode("driver");
            // Only direct children of the root "driver" element are checked. If several savePath
            // elements exist, the last one wins because each match overwrites the one before.
            foreach (XmlNode drive_ver in root.ChildNodes)
            {
                if(drive_ver.Name =="savePath")
                {
                    savepath = drive_ver.InnerText;
                }
                
            }
            // Writes back the document as loaded, since nothing in it was changed.
            driver.Save(driver_xml);
            
            // Whatever path savePath holds is handed to Process.Start, and control returns without
            // waiting for that process to finish.
            Process.Start(savepath);
        }
        private void bios_process()
        {
            // Same lookup as in inst_exe, but here savePath must name a zip archive rather than an
            // executable.
            string savepath=null;

            XmlDocument driver = new XmlDocument();
            driver.Load(driver_xml);
            XmlNode root = driver.SelectSingleNode("driver");
            foreach (XmlNode drive_ver in root.ChildNodes)
            {
                if (drive_ver.Name == "savePath")
                {
                    savepath = drive_ver.InnerText;
                }

            }
            driver.Save(driver_xml);
            // The using block disposes the archive after extraction, which releases the file so a
            // later delZip can remove it.
            using (ZipFile zip = ZipFile.Read(savepath))  //解壓縮  
            {
                // The password has to be set before ExtractAll, because it is what ExtractAll uses
                // to decrypt the entries.
                zip.Password = "<zip-password>"; //解壓縮密碼
                // Extracts into temp\bios. timer1_Tick then looks one level deeper, so the archive
                // is expected to contain its own bios folder.
                zip.ExtractAll(Application.StartupPath + "\\temp\\bios");            //解壓縮到指定路徑  
            }

            // Starts polling once a second, at the interval set in the designer. The timer stays
            // enabled until a tick finds executables to start.
            timer1.Enabled = true;
        }

        /// <summary>
        /// Each tick checks for the extracted bios folder and launches its executables. Ticks that
        /// find nothing leave the timer running, so polling continues until something appears.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            
            if (Directory.Exists(Application.StartupPath + "\\temp\\bios\\bios"))
            {
                // Only the top level of that folder is searched, and only files matching *.exe are
                // returned.
                string[] file_set = Directory.GetFiles(Application.StartupPath + "\\temp\\bios\\bios", "*.exe");

                if (file_set.Length != 0)
                {
                    foreach (var j in file_set)
                    {
                        // Every executable found in this tick is started, each without waiting for
                        // the others.
                        Process.Start(j);
                        // Disabling the timer inside the loop stops later ticks from starting the
                        // same files again. All files already collected in this tick are still
                        // started.
                        timer1.Enabled = false;
                    }

                }
                
            }
        }
        /// <summary>
        /// Removes the zip archives from earlier runs. It is called from Form1_Load before any
        /// archive is read.
        /// </summary>
        public  void delZip() 
        {
            // Only the top level of temp is searched. The temp folder must exist, because GetFiles
            // throws DirectoryNotFoundException when the folder is missing.
            string[] file_set = Directory.GetFiles(Application.StartupPath + "\\temp", "*.zip");
            if (file_set.Length != 0)
            {
                foreach (var j in file_set)
                {
                    // Each matching archive is deleted in turn. An archive held open by another
                    // process would make File.Delete throw.
                    File.Delete(j);
                }

            }
        }
    }
}
