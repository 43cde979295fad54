/*
 * Loads an HTML file into an MSHTML document, walks its text nodes twice and saves the document
 * with each text replaced by its counterpart from the converter. The first pass (status "convert")
 * joins every text node into DataString with "$=$" after each piece. That string goes through
 * con.SplitRequest, the result is split the same way, and the pieces are paired by position into
 * Data. The second pass (status "replace") walks the same nodes and swaps each text found in Data.
 * Progress goes to the progress page through its dispatcher, and the worker's cancellation flag is
 * checked before reading and during option 3 trimming.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using mshtml;
using System.Windows;

namespace CalroNex
{
    class HTMLCon
    {
        /// <summary>
        /// Receives the joined text of the first pass through SplitRequest; its output must split
        /// into pieces in the same order as the input for the pairing to hold.
        /// </summary>
        private Converter con = new Converter();
        private string[] to_split = new string[] { "$=$" };
        private string orig_data = "";
        private string[] orig_data_arr = new string[0];
        private string[] con_data = new string[0];
        private string status = "convert";
        private StringBuilder DataString = new StringBuilder("");
        /// <summary>
        /// Count of non-text nodes on the current top-level branch; parseNodes adds one per node,
        /// takes it back for text nodes and stops once it passes totalElementCount.
        /// </summary>
        private int elementCount;
        private int totalElementCount;
        /// <summary>
        /// Nodes visited in the current pass, text nodes included; it drives the progress bar.
        /// </summary>
        private int NodeCnt;
        /// <summary>
        /// Maps each original text to its converted text; entries stay across calls, and a text
        /// already present keeps its first mapping.
        /// </summary>
        Dictionary<string, string> Data = new Dictionary<string, string>();


        public void convertFile(string inputFile, string outputfile)
        {
            string[] to_split = new string[] { "$=$" };

            App.ProgressValue = 0;
            App.ProgressMax = 0;
            // Dispatcher.Invoke blocks until the progress page's UI thread has run the delegate,
            // since WPF controls may only be touched on their own thread.
            App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                    delegate()
                    {
                        App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Preparing to convert...";
                        App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                    }
                ));

            try
            {
                // A cancelled run returns before reading the file, and the finally block still
                // sets the bar to 100.
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                {
                    return;
                }

                // A second file on the same instance starts collecting again from nothing.
                status = "convert";
                DataString.Clear();
                string contents = System.IO.File.ReadAllText(inputFile);
                string output = "";
                // The whole file is written into an empty MSHTML document; close() ends the write
                // so the parsed tree and its all collection can be read.
                mshtml.IHTMLDocument2 htmlDocument = new mshtml.HTMLDocumentClass() as mshtml.IHTMLDocument2;

                object[] oPageText = { contents };
                htmlDocument.write(oPageText);
                htmlDocument.close();
                mshtml.IHTMLElementCollection ihtmlElementCollection = htmlDocument.all;

                // The count of every element in the document is both the progress maximum and the
                // limit parseNodes checks against.
                App.ProgressMax = totalElementCount = ihtmlElementCollection.length;

                foreach (mshtml.IHTMLDOMNode element in htmlDocument.body.children as mshtml.IHTMLElementCollection)
                {
                    try
                    {
                        // Reset for each top-level child of body, so the limit applies per branch
                        // rather than to the whole walk.
                        elementCount = 0;
                        if (element.hasChildNodes())
                        {
                            // A -1 from parseNodes means the limit was passed and ends the walk
                            // over the remaining top-level children; an exception only skips this
                            // child.
                            if (parseNodes(element) == -1) break;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error in operation. Error #21", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

                orig_data = DataString.ToString();
                // Because each text is followed by the separator, the split ends with an empty
                // piece, and a text that itself contains "$=$" splits into extra pieces and shifts
                // the pairing.
                orig_data_arr = orig_data.Split(to_split, StringSplitOptions.None);
                orig_data = con.SplitRequest(orig_data, "", "");
                // The converted string is split on the same separator so that con_data[i] lines up
                // with orig_data_arr[i].
                con_data = orig_data.Split(to_split, StringSplitOptions.None);

                // Option 3 cuts each converted piece before its last '%', else before its last
                // '0', else before its last '1', turns the two characters backslash and r into a
                // carriage return, then cuts before its last '.'. For "12.50" the '0' rule gives
                // "12.5" and the '.' rule gives "12".
                if (App.conversionInfo.conversionOption == 3)
                {
                    for (int i = 0; i < con_data.Length; i++)
                    {
                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                        {
                            break;
                        }
                        if (con_data[i].Contains("%"))
                        {
                            con_data[i] = con_data[i].Substring(0, con_data[i].LastIndexOf('%')).Replace("\\r", "\r");
                        }
                        else if (con_data[i].Contains("0"))
                        {
                            con_data[i] = con_data[i].Substring(0, con_data[i].LastIndexOf('0')).Replace("\\r", "\r");
                        }
                        else if (con_data[i].Contains("1"))
                        {
                            con_data[i] = con_data[i].Substring(0, con_data[i].LastIndexOf('1')).Replace("\\r", "\r");
                        }
                        else
                        {
                            con_data[i] = con_data[i].Replace("\\r", "\r");
                        }
                        if (con_data[i].Contains("."))
                        {
                            con_data[i] = con_data[i].Substring(0, con_data[i].LastIndexOf('.')).Replace("\\r", "\r");
                        }
                    }
                }


                // Pairs pieces by index and expects con_data to have at least as many pieces; with
                // fewer, the indexing throws and the outer catch shows Error #24.
                for (int i = 0; i < orig_data_arr.Length; i++)
                {
                    if (!Data.ContainsKey(orig_data_arr[i]))
                        Data.Add(orig_data_arr[i], con_data[i]);
                }



                App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                    delegate()
                    {
                        App.ObjPageObjects.ObjProgress.progressBar1.Value = 100;
                        App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Reading file:  100% Completed";
                        App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                    }
                ));



                // NodeCnt starts again so the bar runs from zero for the saving pass over the same
                // nodes.
                NodeCnt = 0;
                status = "replace";
                foreach (mshtml.IHTMLDOMNode element in htmlDocument.body.children as mshtml.IHTMLElementCollection)
                {
                    try
                    {
                        elementCount = 0;
                        if (element.hasChildNodes())
                        {
                            if (parseNodes(element) == -1) break;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error in operation. Error #22", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

                // The html element's outerHTML is the whole rewritten document; if none is found,
                // the output file is written empty.
                foreach (IHTMLElement ihtmlElement in htmlDocument.all)
                {
                    if (ihtmlElement.tagName.ToString().ToLower() == "html")
                    {
                        output = ihtmlElement.outerHTML;
                        break;
                    }
                }

                System.IO.File.WriteAllText(outputfile, output, System.Text.Encoding.Unicode);
            }
            catch (System.Net.WebException webEx)
            {
                MessageBox.Show("Please Check Your Internet Connection. Error #23", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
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
                MessageBox.Show("Error in operationError #24", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs on every exit, including cancellation and errors, so the label always ends
                // on "Saving file: 100% Completed".
                App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                    delegate()
                    {
                        App.ObjPageObjects.ObjProgress.progressBar1.Value = 100;
                        App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Saving file:  100% Completed";
                        App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();

                    }
                ));
            }
        }

        /// <summary>
        /// Visits a node and its descendants depth first. Each node raises NodeCnt and
        /// elementCount, and text nodes are collected or rewritten according to status. It returns
        /// -1 only when this node pushed elementCount past totalElementCount; nested calls ignore
        /// that value, so only a top-level call can end the walk.
        /// </summary>
        protected internal int parseNodes(mshtml.IHTMLDOMNode node)
        {
            elementCount++;
            NodeCnt++;
            App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                    delegate()
                    {
                        // The percentage is NodeCnt over ProgressMax. Text nodes also raise
                        // NodeCnt, so it can go past 100, and updates then stop. With ProgressMax
                        // 200 and NodeCnt 50, the bar shows 25.
                        if ((int)((float)NodeCnt / (float)App.ProgressMax * 100) < 100)
                        {
                            App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)((float)NodeCnt / (float)App.ProgressMax * 100);
                            if (status == "replace")
                                App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Saving file: " + ((int)((float)NodeCnt / (float)App.ProgressMax * 100)).ToString() + " % Completed";
                            else
                                App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Reading file: " + ((int)((float)NodeCnt / (float)App.ProgressMax * 100)).ToString() + " % Completed";
                        }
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
                        if (status == "convert")
                        {
                            parseTextNode(node);
                        }
                        else if (status == "replace")
                        {
                            setTextNode(node);
                        }
                        // Text nodes are taken back out of elementCount, so only element nodes
                        // count toward the limit.
                        elementCount--;
                        break;
                    default:
                        break;
                }

                if (node.hasChildNodes())
                {
                    foreach (mshtml.IHTMLDOMNode element in (mshtml.IHTMLDOMChildrenCollection)node.childNodes)
                    {
                        parseNodes(element);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error in operation. Error #25", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return 0;
        }

        /// <summary>
        /// Nodes with a null value add nothing, so they take no position in the pairing.
        /// </summary>
        protected internal void parseTextNode(mshtml.IHTMLDOMNode element)
        {
            if (element.nodeValue != null)
            {
                string data = (element.nodeValue).ToString();
                if (data != null)
                {
                    DataString.Append(data + "$=$");
                }
            }
        }
        /// <summary>
        /// Rewrites the node's text only when its original text is a key in Data; other texts are
        /// left as they are.
        /// </summary>
        protected internal void setTextNode(mshtml.IHTMLDOMNode element)
        {
            string key = (element.nodeValue).ToString();
            if (key != null)
            {
                if (Data.ContainsKey(key))
                {
                    string value = "";
                    Data.TryGetValue(key, out value);
                    element.nodeValue = value;
                }
            }
        }
    }
}
