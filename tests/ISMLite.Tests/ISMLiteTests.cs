/*
 * Tests settings persistence in the registry, the REST server status check and reading the shipped
 * Tools.xml. Each test runs on a fresh instance that xUnit disposes afterwards. The disposal
 * deletes the registry root, so the registry tests always start from an empty tree. The server
 * test picks a free loopback port and serves exactly one HTTP request to answer the status check.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml.Serialization;
using ISMLite;
using Microsoft.Win32;
using RestClient_IsmLite;
using Xunit;

namespace ISMLite.Tests
{
    // Each test removes the program's registry root afterwards, so a run leaves no settings behind.
    public class ISMLiteTests : IDisposable
    {
        public void Dispose()
        {
            // Passing false lets the delete succeed even when a test never created the root key.
            Registry.CurrentUser.DeleteSubKeyTree(RegistryUpdates.RootKey, false);
        }

        [Fact]
        public void SettingsPersistInTheRegistry()
        {
            STRUCT_DLL s = new STRUCT_DLL { cstrPath = @"C:\ISM", cstrLangPath = "lang", bIsmDisable = 1, bHyphenation = 1,
                bRomanInternational = 1, nScriptKey = 2, nKeyboard = 4, cstrKbdDllName = "EP1KBD32.DLL",
                cstrKbdTypName = "EP1KBD32.LIN", cstrScript = "HI", nAppCategory = 5, nRomanCase = 6, nBilingual = 7 };
            // "ALL" writes every field, so reading back must give a struct equal field by field.
            RegistryUpdates.WriteToRegistry(ref s, "ALL");
            STRUCT_DLL read = new STRUCT_DLL();
            RegistryUpdates.ReadRegistrySettings(ref read);
            Assert.Equal(s, read);

            // One named field changes that field only; a null string is stored as "".
            s.nKeyboard = 0;
            // The script is changed but never written, so reading it back still gives "HI".
            s.cstrScript = "MR";
            s.cstrKbdDllName = null;
            RegistryUpdates.WriteToRegistry(ref s, "nKeyboard");
            RegistryUpdates.WriteToRegistry(ref s, "cstrKbdDllName");
            RegistryUpdates.ReadRegistrySettings(ref read);
            Assert.Equal((ushort)0, read.nKeyboard);
            Assert.Equal("", read.cstrKbdDllName);
            Assert.Equal("HI", read.cstrScript);

            RegistryUpdates.WriteToRegistry(@"Languages\Hindi\Fonts", "6DefOTF", "Mangal");
            Assert.Equal("Mangal", RegistryUpdates.ReadRegistry(@"Languages\Hindi\Fonts", "6DefOTF"));
            // A value missing under an existing key reads as "".
            Assert.Equal("", RegistryUpdates.ReadRegistry(@"Languages\Hindi", "EPKBD"));
            // A key path that does not exist also reads as "".
            Assert.Equal("", RegistryUpdates.ReadRegistry(@"Languages\None", "Script"));
        }

        [Fact]
        public void ServerStatusIsTrueOnlyWhenTheServerAnswers()
        {
            int port = FreePort();
            string url = "http://127.0.0.1:" + port + "/register/";
            // Nothing listens on the port yet, so the check must fail.
            Assert.False(new RestClient().CheckForServerStatus(url));

            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                // GetContext blocks until the one request arrives; only that single request is
                // answered with 200.
                Task.Run(() => { HttpListenerContext context = listener.GetContext(); context.Response.StatusCode = 200; context.Response.Close(); });
                Assert.True(new RestClient().CheckForServerStatus(url));
            }
        }

        [Fact]
        public void ShippedToolsXmlDeserialises()
        {
            // Tools.xml is opened relative to the test's working directory.
            using (StreamReader reader = new StreamReader("Tools.xml"))
            {
                ISMLiteToolsList list = (ISMLiteToolsList)new XmlSerializer(typeof(ISMLiteToolsList)).Deserialize(reader);
                Assert.Empty(list.ToolsElement.ToolList);
            }
        }

        static int FreePort()
        {
            // Port 0 makes the system choose a free port; stopping the listener releases it for
            // the HttpListener.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }
}
