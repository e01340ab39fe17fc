using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace pop_out
{
    /// <summary>
    /// The details window: the model, the manufacturer and the update message that MainWindow
    /// copies into it, with Update and Cancel. Built in code, as MainWindow's InitializeComponent is.
    /// </summary>
    public partial class Window1 : Window
    {
        public string manufacturer1,
                      model1,
                      src_link1,
                      savapath1,
                      update_msg1,
                      u_item1;

        public Window1()
        {
            InitializeComponent();
        }

        public void InitializeComponent()
        {
            Label model = new Label();
            Label manufacturer = new Label();
            Label update_msg = new Label();
            // MainWindow sets the strings after this window is made, so they are shown when it loads.
            Loaded += (sender, e) =>
            {
                model.Content = model1;
                manufacturer.Content = manufacturer1;
                update_msg.Content = update_msg1;
            };

            Button update = new Button();
            update.Content = "Update";
            update.Click += update_Click;
            // A cancel button closes the dialog with DialogResult false.
            Button cancel = new Button();
            cancel.Content = "Cancel";
            cancel.IsCancel = true;

            StackPanel panel = new StackPanel();
            panel.Children.Add(model);
            panel.Children.Add(manufacturer);
            panel.Children.Add(update_msg);
            panel.Children.Add(update);
            panel.Children.Add(cancel);
            Content = panel;
            SizeToContent = SizeToContent.WidthAndHeight;
        }

        private void update_Click(object sender, RoutedEventArgs e)
        {
            new WebClient().DownloadFile(src_link1, savapath1);
            // driver.xml in the same temp folder is what RALLALIA's inst_exe and bios_process read.
            new XElement("driver", new XElement("savePath", savapath1)).Save(Path.GetDirectoryName(savapath1) + "\\driver.xml");
            DialogResult = true;
        }
    }
}
