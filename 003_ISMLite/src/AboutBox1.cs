using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ISMLite
{
    /// <summary>
    /// About box: the program's title, version and copyright, read from its assembly.
    /// </summary>
    public class AboutBox1 : Form
    {
        public AboutBox1()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            AssemblyTitleAttribute title = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute));
            AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute));
            // Falls back to the assembly's simple name when no title attribute is present.
            string strTitle = title != null ? title.Title : assembly.GetName().Name;

            Text = "About " + strTitle;
            // Fixed border and no maximise or minimise keep the 320x140 layout unchanged.
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 140);

            Label lblInfo = new Label();
            lblInfo.Dock = DockStyle.Fill;
            lblInfo.Padding = new Padding(12);
            lblInfo.Text = strTitle + Environment.NewLine +
                "Version " + assembly.GetName().Version + Environment.NewLine +
                (copyright != null ? copyright.Copyright : "");

            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.Dock = DockStyle.Bottom;
            // The box is shown modeless, so the button closes it itself.
            btnOK.Click += (o, e) => Close();
            // Enter also triggers the button, so the box closes from the keyboard.
            AcceptButton = btnOK;

            // Docking runs from the last-added control, so the Bottom button takes its strip
            // before the Fill label takes the rest.
            Controls.Add(lblInfo);
            Controls.Add(btnOK);
        }
    }
}
