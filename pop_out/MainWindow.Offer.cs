/*
 * Builds a single update offer from per-item strings and flags, and holds the startup and layout
 * code for the same window. fromXML reads update.xml and copies the text of each child element of
 * every model that matches this machine into the private string field of the same name.
 * offer_update then checks the item flags in a fixed priority order. For the first flag that is
 * set, it hands w1 that item's link, a save path, a message and an item name, and calls show_pop
 * to make the window visible and start the formClose timer. write_runonce registers programs in
 * the machine RunOnce key, Main runs a WPF Application around one MainWindow, and
 * InitializeComponent builds the two-label layout in code.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.IO;
using System.Security.Cryptography;
using System.Management;
using System.Reflection;
using System.Xml.XPath;
using Microsoft.Win32;


namespace pop_out
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Only the first set flag, in the order written here, is offered on a call, so reordering
        /// the branches changes which item wins when several are set. If no flag is set, nothing is
        /// assigned and show_pop is not called.
        /// </summary>
        private void offer_update()
        {

            if (chipsetTF)
            {
                w1.src_link1 = chipset_l;
                index = w1.src_link1.LastIndexOf("/");

                // goal is joined with no separator added, so it must already end with one for the
                // file to land inside that folder.
                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                // The message and item name are assigned only after show_pop returns, so anything
                // show_pop triggers synchronously still sees their previous values.
                show_pop();
                w1.update_msg1 = chipset_m;
                // Each branch writes a fixed item name that matches its flag's prefix, except the
                // bios branch, which both biosTF and ecTF reach.
                w1.u_item1 = "chipset";
            }
            else if (vgaTF)
            {
                w1.src_link1 = vga_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = vga_m;
                w1.u_item1 = "vga";
            }
            else if (nvgaTF)
            {
                w1.src_link1 = nvga_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = nvga_m;
                w1.u_item1 = "nvga";
            }
            else if (audioTF)
            {
                w1.src_link1 = audio_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = audio_m;
                w1.u_item1 = "audio";
            }
            else if (lanTF)
            {
                w1.src_link1 = lan_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = lan_m;
                w1.u_item1 = "lan";
            }
            else if (wifiTF)
            {
                w1.src_link1 = wifi_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = wifi_m;
                w1.u_item1 = "wifi";
            }
            else if (usb30TF)
            {
                w1.src_link1 = usb30_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = usb30_m;
                w1.u_item1 = "usb30";
            }
            else if (usb31TF)
            {
                w1.src_link1 = usb31_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = usb31_m;
                w1.u_item1 = "usb31";
            }
            else if (cardreaderTF)
            {
                w1.src_link1 = cardreader_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = cardreader_m;
                w1.u_item1 = "cardreader";
            }
            else if (osdTF)
            {
                w1.src_link1 = osd_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = osd_m;
                w1.u_item1 = "osd";
            }
            else if (hotkeyTF)
            {
                w1.src_link1 = hotkey_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = hotkey_m;
                w1.u_item1 = "hotkey";
            }
            else if (intelrsTF)
            {
                w1.src_link1 = intelrs_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = intelrs_m;
                w1.u_item1 = "intelrs";
            }
            else if (intelmbiTF)
            {
                w1.src_link1 = intelmbi_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = intelmbi_m;
                w1.u_item1 = "intelmbi";
            }
            else if (inteltxeiTF)
            {
                w1.src_link1 = inteltxei_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = inteltxei_m;
                w1.u_item1 = "inteltxei";
            }
            else if (intelSioTF)
            {
                w1.src_link1 = intelSio_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = intelSio_m;
                w1.u_item1 = "intelSio";
            }
            else if (btTF)
            {
                w1.src_link1 = bt_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = bt_m;
                w1.u_item1 = "bt";
            }
            else if (touchpadTF)
            {
                w1.src_link1 = touchpad_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = touchpad_m;
                w1.u_item1 = "touchpad";
            }
            else if (dlanTF)
            {
                w1.src_link1 = dlan_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = dlan_m;
                w1.u_item1 = "dlan";
            }
            else if (intelmeTF)
            {
                w1.src_link1 = intelme_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = intelme_m;
                w1.u_item1 = "intelme";
            }
            else if (sdaTF)
            {
                w1.src_link1 = sda_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = sda_m;
                w1.u_item1 = "sda";
            }
            else if (smar_switchTF)
            {
                w1.src_link1 = smar_switch_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = smar_switch_m;
                w1.u_item1 = "smar_switch";
            }
            else if (usb_backupTF)
            {
                w1.src_link1 = usb_backup_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = usb_backup_m;
                w1.u_item1 = "usb_backup";
            }
            else if (macroTF)
            {
                w1.src_link1 = macro_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = macro_m;
                w1.u_item1 = "macro";
            }
            else if (biosTF | ecTF)
            {
                // Either biosTF or ecTF leads here, and both get the bios link, the bios message
                // and the item name "bios". The non-short-circuit | reads both plain flags, so the
                // result is the same as with ||.
                w1.src_link1 = bios_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = bios_m;
                w1.u_item1 = "bios";
            }
            else if (apTF)
            {
                w1.src_link1 = ap_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = ap_m;
                w1.u_item1 = "ap";
            }
            else if (xsplitTF)
            {
                // xsplit is checked last, so it is offered only when no other flag is set.
                w1.src_link1 = xsplit_l;
                index = w1.src_link1.LastIndexOf("/");

                w1.savapath1 = goal + w1.src_link1.Substring(index + 1);
                show_pop();
                w1.update_msg1 = xsplit_m;
                w1.u_item1 = "xsplit";
            }

        }


        /// <summary>
        /// Makes the pop-up visible and starts the formClose timer; every matched branch in
        /// offer_update calls this, so the form only appears when an item was found.
        /// </summary>
        private void show_pop()
        {
            // f1 is assigned this window in InitializeComponent, so this makes the main window
            // itself visible; before InitializeComponent runs, f1 is null.
            f1.Visibility = Visibility.Visible;
            // The timer is started on each call, so anything that calls offer_update more than once
            // restarts the same timer rather than creating a second one.
            formClose.Start();

        }

        /// <summary>
        /// Adds values to the HKLM RunOnce key so that Windows starts each listed program once at a
        /// later logon and then removes the entry.
        /// </summary>
        private void write_runonce()
        {
            // The key is opened writable, which needs administrator rights. 32-bit Windows has no
            // Wow6432Node, so there its own RunOnce key is the one written.
            RegistryKey reg1 = Registry.LocalMachine.OpenSubKey(@"SoftWare\Wow6432Node\Microsoft\Windows\CurrentVersion\RunOnce", true);
            // OpenSubKey returns null when the path does not exist, which is how a missing
            // Wow6432Node is detected before falling back.
            if (reg1 == null)
            {
                reg1 = Registry.LocalMachine.OpenSubKey(@"SoftWare\Microsoft\Windows\CurrentVersion\RunOnce", true);
            }
            // If neither key could be opened, reg1 is still null and this call throws. An existing
            // SmartUpdate value is overwritten.
            reg1.SetValue("SmartUpdate", @"C:\Program Files\NORRANO\Smart Update\urgent.exe");
            // The check is for startup.exe, while the value written points to run.bat in the same
            // folder, so the run.bat entry appears only when that exe is present.
            if (File.Exists(@"C:\Program Files\NORRANO\Smart Switch\startup.exe"))
            {
                reg1.SetValue("SwPwrBtn", @"C:\Program Files\NORRANO\Smart Switch\run.bat");
            }
            reg1.Close();
        }

        /// <summary>
        /// WPF needs its UI thread to be a single-threaded apartment, so the entry point carries
        /// STAThread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // The window is not shown here: offer_update shows it when it finds an item.
            Application app = new Application();
            new MainWindow();
            // Run with no window argument starts the dispatcher loop and blocks until the
            // application shuts down.
            app.Run();
        }

        /// <summary>
        /// Reads update.xml beside the program. Each model element whose name, os and refresh
        /// (the last only where info() set a refreshtag) fit this machine fills, from each child
        /// element, the string field of that name; fields it does not name stay null.
        /// </summary>
        private void fromXML()
        {
            // update.xml is looked up beside the running executable rather than in the current
            // directory, so the result does not depend on where the program is started from. A
            // missing file makes XPathDocument throw.
            XPathNavigator list = new XPathDocument(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\update.xml").CreateNavigator();
            foreach (XPathNavigator model in list.Select("/update/model"))
            {
                // GetAttribute returns an empty string for an absent attribute, so a model without
                // name or os only matches when modelname or OSbit is empty. When refreshtag is
                // null, the refresh attribute is ignored entirely. Several matching models are all
                // applied in document order, and later values overwrite earlier ones.
                if (model.GetAttribute("name", "") == modelname && model.GetAttribute("os", "") == OSbit
                    && (refreshtag == null || model.GetAttribute("refresh", "") == refreshtag))
                {
                    foreach (XPathNavigator item in model.SelectChildren(XPathNodeType.Element))
                    {
                        // For example, a child element vga_l sets the private field vga_l to its
                        // text. A child with no matching private instance field makes GetField
                        // return null, and SetValue then throws. A field that is not a string
                        // makes SetValue throw ArgumentException.
                        GetType().GetField(item.Name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, item.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Refers to this same window once InitializeComponent has run; show_pop uses it.
        /// </summary>
        MainWindow f1;
        /// <summary>
        /// Set on the first InitializeComponent call so that later calls return before building the
        /// layout again.
        /// </summary>
        bool _contentLoaded;
        /// <summary>
        /// Both labels are created in InitializeComponent and stacked in the window's panel, line1
        /// above line2.
        /// </summary>
        Label line1,
              line2;

        /// <summary>
        /// Sizes the window to 300 by 100, attaches the Loaded and left-button handlers, and sets a
        /// vertical StackPanel holding the two labels as its content. The _contentLoaded guard
        /// ensures the handlers are attached only once.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;

            f1 = this;
            f1.Width = 300;
            f1.Height = 100;
            f1.Loaded += f1_Loaded;
            f1.MouseLeftButtonDown += f1_MouseLeftButtonDown;

            line1 = new Label();
            line2 = new Label();

            StackPanel panel = new StackPanel();
            panel.Children.Add(line1);
            panel.Children.Add(line2);
            Content = panel;
        }


    }
}
