// Stands in for AutoUpdater.NET (namespace AutoUpdaterDotNET), an update-check library. A small
// working replacement holding only what CalroNex's MainWindow calls: AutoUpdater.Start(url)
// reads, in the background, the update XML at the url (<item><version>1.2.3.4</version>
// <url>download url</url></item>), and when that version is newer than the running program's,
// asks the user and opens the download url. An unreachable url or an unreadable reply ends
// quietly.
using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        public static void Start(string appCastUrl)
        {
            Assembly program = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
            Thread worker = new Thread(() => Check(appCastUrl, program.GetName()));
            worker.IsBackground = true;
            worker.Start();
        }

        static void Check(string appCastUrl, AssemblyName program)
        {
            try
            {
                XmlDocument appCast = new XmlDocument();
                using (WebClient client = new WebClient())
                {
                    appCast.LoadXml(client.DownloadString(appCastUrl));
                }
                Version version = new Version(appCast.SelectSingleNode("//item/version").InnerText.Trim());
                string downloadUrl = appCast.SelectSingleNode("//item/url").InnerText.Trim();
                if (version <= program.Version)
                    return;
                if (MessageBox.Show("A new version of " + program.Name + " is available.\n\nYou have version " + program.Version + "; version " + version + " can be downloaded. Download it now?", "Update available", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                    Process.Start(downloadUrl);
            }
            catch (Exception)
            {
                // No update information could be had; the program goes on as it is.
            }
        }
    }
}
