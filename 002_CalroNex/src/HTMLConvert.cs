/*
 * Loads an HTML file through MSHTML, collects the text of every text node into one "$=$"-separated
 * string, and sends it to con.ConvertReq. The document is then written back with each text
 * replaced by the converted piece at the same position. parseHTML runs two parseElements passes
 * over the document element's children: with status "convert" they fill orig_data, and with status
 * "replace" they call setTextNode on each text node. convertFile wraps this, writes the result as
 * UTF-16 and reports failures in message boxes. WriteHTML loads a file and runs a single pass with
 * whatever status is current.
 */
using System;
using System.Windows;
using System.Text;
using mshtml;
using System.IO;

namespace CalroNex
{
    class HTMLConvert
    {
        private Converter con = new Converter();
        /// <summary>
        /// Separator between text pieces in orig_data and in the converter's answer; the pieces are
        /// paired by position after splitting on it.
        /// </summary>
        private string[] to_split = new string[] { "$=$" };
        private string orig_data = "";
        private string[] orig_data_arr = new string[0];
        private string[] con_data = new string[0];
        private string status = "convert";

        /// <summary>
        /// Count of non-text nodes in the current pass; parseElements resets it and parseNodes
        /// compares it with totalElementCount.
        /// </summary>
        private int elementCount;
        private int totalElementCount;
        public void convertFile(string inputFile, string outputfile)
        {
            string html = "";
            string[] to_split = new string[] { "$=$" };

            App.ProgressValue = 0;
            App.ProgressMax = 0;
            App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                    delegate()
                    {
                        App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)((float)App.ProgressValue / (float)App.ProgressMax * 100);
                        App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Preparing to convert...";
                        App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();

                    }
                ));

            try
            {
                // A cancelled run returns before anything is read or written.
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                {
                    return;
                }

                App.reader = new StreamReader(inputFile, System.Text.Encoding.Default, true);

                // A second file on the same instance starts collecting again from nothing.
                orig_data = "";
                status = "convert";
                // On a parse error parseHTML rethrows, so nothing is written.
                html = parseHTML(ref inputFile, "UTF8");


                // Written as UTF-16 (Encoding.Unicode), replacing any existing output file.
                System.IO.File.WriteAllText(outputfile, html, System.Text.Encoding.Unicode);

            }
            catch (System.Net.WebException webEx)
            {
                MessageBox.Show(webEx.Message + ". Please Check Your Internet Connection. ", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Error);
                // After a network error, the main window is closed and the application shut down
                // on the UI thread.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate ()
                {
                    App.mn.Close();
                    System.Windows.Application.Current.Shutdown();
                }));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error #2", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs both passes over one loaded document and returns its documentElement outerHTML. The
        /// file is loaded through IPersistFile.Load with defaultCharset "x-user-defined". The count
        /// of all elements then sets both the progress maximum and the walk limit. Errors are shown
        /// with their stack trace and rethrown to convertFile.
        /// </summary>
        protected internal string parseHTML(ref string inputFile, string Encoding)
        {
            string html = "";
            try
            {

                mshtml.HTMLDocumentClass htmlDocumentClass = new HTMLDocumentClass();
                htmlDocumentClass.defaultCharset = "x-user-defined";
                ((System.Runtime.InteropServices.ComTypes.IPersistFile)htmlDocumentClass).Load(inputFile, 0);

                IHTMLElementCollection ihtmlElementCollection = htmlDocumentClass.documentElement.all as IHTMLElementCollection;
                App.ProgressMax = totalElementCount = ihtmlElementCollection.length;
                IHTMLElementCollection ihtmlElementCollection2 = htmlDocumentClass.documentElement.children as IHTMLElementCollection;
                parseElements(ihtmlElementCollection2);

                orig_data_arr = orig_data.Split(to_split, StringSplitOptions.None);
                // The converter's answer is split on the same separator, so con_data[i] pairs with
                // orig_data_arr[i].
                con_data = con.ConvertReq(orig_data, "", "").Split(to_split, StringSplitOptions.None);

                // The second pass walks the same children collection, now rewriting text instead
                // of collecting it.
                status = "replace";
                parseElements(ihtmlElementCollection2);


                html = htmlDocumentClass.documentElement.outerHTML;
                App.ProgressMax = totalElementCount;

                htmlDocumentClass.close();
                return html;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace, "Error #3", MessageBoxButton.OK, MessageBoxImage.Error);
                throw;
            }

        }

        /// <summary>
        /// Loads a file and sets defaultCharset to "x-user-defined" only when exactly that name is
        /// passed. It then runs one parseElements pass with the current status, so with "replace"
        /// it applies the pairs left by the last parseHTML call. Unlike parseHTML, it does not
        /// rethrow after showing an error; it returns html as assigned so far.
        /// </summary>
        protected internal string WriteHTML(ref string inputFile, string Encoding)
        {
            string html = "";
            try
            {

                mshtml.HTMLDocumentClass htmlDocumentClass = new HTMLDocumentClass();
                if (Encoding == "x-user-defined")
                {
                    htmlDocumentClass.defaultCharset = "x-user-defined";
                }
                ((System.Runtime.InteropServices.ComTypes.IPersistFile)htmlDocumentClass).Load(inputFile, 0);

                IHTMLElementCollection ihtmlElementCollection = htmlDocumentClass.documentElement.all as IHTMLElementCollection;
                App.ProgressMax = totalElementCount = ihtmlElementCollection.length;
                IHTMLElementCollection ihtmlElementCollection2 = htmlDocumentClass.documentElement.children as IHTMLElementCollection;

                parseElements(ihtmlElementCollection2);

                html = htmlDocumentClass.documentElement.outerHTML;
                App.ProgressMax = totalElementCount;

                htmlDocumentClass.close();
                return html;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace, "Error #3", MessageBoxButton.OK, MessageBoxImage.Error);
                return html;
            }

        }
        protected internal void parseElements(IHTMLElementCollection coll)
        {
            try
            {
                // One counter for the whole pass, shared by all top-level elements, so the limit
                // applies to the entire walk.
                elementCount = 0;

                // A -1 from parseNodes stops the pass; an exception also ends it, is shown as
                // Error #4 and is not passed on.
                foreach (mshtml.IHTMLDOMNode element in coll)
                {
                    if (element.hasChildNodes())
                    {
                        if (parseNodes(element) == -1) break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error #4", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Visits a node and its descendants depth first, updates the bar from elementCount and
        /// handles text nodes by status. It returns -1 only when this node pushed elementCount past
        /// totalElementCount; nested calls ignore that value.
        /// </summary>
        protected internal int parseNodes(mshtml.IHTMLDOMNode node)
        {
            elementCount++;
            App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                    delegate()
                    {
                        // elementCount drops back after each text node, so the bar tracks element
                        // nodes: 30 of a ProgressMax of 120 shows 25 % Completed.
                        App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)((float)elementCount / (float)App.ProgressMax * 100);
                        App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = ((int)((float)elementCount / (float)App.ProgressMax * 100)).ToString() + " % Completed";
                        App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                    }
                ));

            if (elementCount > totalElementCount)
                return -1;

            try
            {
                string nodename = node.nodeName.ToUpper();
                switch (nodename)
                {
                    case "#TEXT":
                        {
                            if (status == "convert")
                            {
                                parseTextNode(node);
                            }
                            else if (status == "replace")
                            {
                                setTextNode(node);
                            }
                            // Text nodes are taken back out of the count, so only elements
                            // approach the limit.
                            elementCount--;
                            break;
                        }
                }

                if (node.hasChildNodes())
                {
                    foreach (IHTMLDOMNode child in (mshtml.IHTMLDOMChildrenCollection)node.childNodes)
                    {
                        parseNodes(child);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error #1", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return 0;
        }

        /// <summary>
        /// A node with a null value contributes no piece, so it also takes no position in the
        /// pairing.
        /// </summary>
        protected internal void parseTextNode(mshtml.IHTMLDOMNode element)
        {
            if (element.nodeValue != null)
            {
                string data = (element.nodeValue).ToString();
                if (data != null)
                {
                    // convertFile resets orig_data, so only this file's text is in the request.
                    orig_data += data + "$=$";
                }
            }
        }
        protected internal void setTextNode(mshtml.IHTMLDOMNode element)
        {
            string data = (element.nodeValue).ToString();
            if (data != null)
            {
                // Scans every pair and skips empty pieces. Each pair is compared with the node's
                // original text, so a converted text is never matched and replaced again.
                for (int i = 0; i < orig_data_arr.Length && i < con_data.Length; i++)
                {
                    // If the same text appears at several indices, each match overwrites the node
                    // and the last pair's value is the one kept.
                    if (!string.IsNullOrEmpty(orig_data_arr[i]) && !string.IsNullOrEmpty(con_data[i]))
                    {
                        if (orig_data_arr[i] == data)
                        {
                            element.nodeValue = con_data[i];
                        }
                    }
                }

            }
        }
    }
}
