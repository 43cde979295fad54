/*
 * Converts the text of a PowerPoint file into another script or font through the Converter service
 * and writes the result to outputfile. ConvertFile first makes outputfile an Open XML copy, either
 * resaving a legacy file through PowerPoint or copying the file. Then getOriginalData reads every
 * run and SmartArt point text, sends them in one request and fills Data, and ConvertFile replaces
 * each text found in Data, slide by slide. setFont finally reopens the copy in PowerPoint to set a
 * Unicode font on text shapes and table cells. Progress reaches the progress page through its
 * Dispatcher, and the loops honour the file-conversion worker's cancel flag and its _busy pause
 * gate.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;

namespace CalroNex
{
    public partial class PptxFileConverter
    {
        /// <summary>
        /// Maps each original text piece to its converted text. getOriginalData fills it once and
        /// ConvertFile reads it; a piece already present keeps its first value.
        /// </summary>
        Dictionary<string, string> Data = new Dictionary<string, string>();
        /// <summary>
        /// Client for the conversion service; getOriginalData makes a single SplitRequest call with
        /// it per file.
        /// </summary>
        Converter con = new Converter();
        /// <summary>
        /// The request split on "$=$": one entry per piece, plus a last empty entry after the
        /// trailing marker. Its length is the divisor of the saving-progress bar.
        /// </summary>
        string[] orig_words;
        /// <summary>
        /// The reply split the same way; words[i] is the conversion of orig_words[i].
        /// </summary>
        string[] words;
        /// <summary>
        /// Counter of pieces read or replaced, shared by both phases and by showReadingProgress.
        /// ConvertFile sets it to 0 before each phase.
        /// </summary>
        int current_count;

        public PptxFileConverter()
        {
        }

        public void ConvertFile(string inputFile, string outputfile)
        {
            // Declared outside the try so the finally block can close it whether or not an error
            // occurred.
            PresentationDocument presentationDocument = null;
            try
            {
                // A cancel requested before the start leaves outputfile untouched.
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                    return;
                current_count = 0;
                string translation_value = "";
                App.ProgressValue = 0;
                App.ProgressMax = 0;
                // Only a name ending in "ppt", in any case, takes this path; ".pptx" ends in "x"
                // and is copied as is. Legacy files must be resaved as Open XML because
                // PresentationDocument cannot open them.
                if (inputFile.EndsWith("ppt", StringComparison.OrdinalIgnoreCase))
                {
                    // PowerPoint is started through COM only for this resave and quit right after
                    // it.
                    Microsoft.Office.Interop.PowerPoint.Application PowerPoint_App = new Microsoft.Office.Interop.PowerPoint.Application();
                    // The three flags open the file not read-only, not untitled and without a
                    // window, so no PowerPoint window appears.
                    Microsoft.Office.Interop.PowerPoint._Presentation myPres = PowerPoint_App.Presentations.Open(inputFile, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse);

                    try
                    {
                        // Writes outputfile in Open XML presentation format, so the rest of the
                        // method can treat both input kinds alike. A failure here only shows a
                        // message, and the method goes on.
                        myPres.SaveAs(outputfile, Microsoft.Office.Interop.PowerPoint.PpSaveAsFileType.ppSaveAsOpenXMLPresentation, Microsoft.Office.Core.MsoTriState.msoTriStateMixed);
                    }
                    catch (Exception) { System.Windows.Forms.MessageBox.Show("Please check for the following:" + "\n\n 1.You might have the output file from previous conversions already opened. Please close it and try again.\n\n 2. Please check if the output folder exists. [Error #87]", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand); }
                    // Close, Quit and release in this order end PowerPoint's hold on the file
                    // before the Open XML SDK opens outputfile below.
                    myPres.Close();
                    PowerPoint_App.Quit();
                    releaseComObject(PowerPoint_App);
                    releaseComObject(myPres);
                }
                else
                {
                    // Overwrites any existing outputfile; the input file itself is never edited.
                    System.IO.File.Copy(inputFile, outputfile, true);
                }
                // Both arguments are the copy, because text is read from the Open XML file. Data
                // must be complete before any replacement starts.
                getOriginalData(outputfile, outputfile);
                // Reset because getOriginalData counted the pieces it read; the saving phase
                // counts replacements from zero.
                current_count = 0;
                App.ProgressValue = 0;
                // The worker thread cannot touch WPF controls, so the reset runs on the progress
                // page's UI thread, and Invoke waits until it is done.
                App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(
                                       System.Windows.Threading.DispatcherPriority.Normal,
                                       new Action(
                                           delegate ()
                                           {
                                               App.ObjPageObjects.ObjProgress.progressBar1.Value = 0;
                                               App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "";
                                               App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                                           }
                                       ));

                // Opened for writing. Edits reach the file through the per-slide Save calls and
                // the Close in finally.
                presentationDocument = PresentationDocument.Open(outputfile, true);
                PresentationPart presentationPart = presentationDocument.PresentationPart;
                // Get a reference to the slide ID collection.
                
                DocumentFormat.OpenXml.OpenXmlElementList slideIds = presentationPart.Presentation.SlideIdList.ChildElements;

                // Slides are taken by index from SlideIdList, which gives presentation order, and
                // each relationship id resolves to its SlidePart.
                long slideCount = presentationPart.SlideParts.Count();
                for (int i = 0; i < slideCount; i++)
                {
                    if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                        break;
                    string rId = (slideIds[i] as DocumentFormat.OpenXml.Presentation.SlideId).RelationshipId;
                    rId = (slideIds[i] as DocumentFormat.OpenXml.Presentation.SlideId).RelationshipId;
                    SlidePart slide = (SlidePart)presentationPart.GetPartById(rId);
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    // Each a:t element holds one run's text. A sentence split over several runs is
                    // looked up run by run, matching the pieces getOriginalData sent.
                    IEnumerable<DocumentFormat.OpenXml.Drawing.Text> texts = slide.Slide.Descendants<DocumentFormat.OpenXml.Drawing.Text>();
                    if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                        break;
                    foreach (DocumentFormat.OpenXml.Drawing.Text text in texts)
                    {
                        try
                        {
                            // Blocks while the worker is paused, that is while the Cancel button's
                            // confirmation box holds the gate reset, and continues as soon as the
                            // gate is set again.
                            App.ObjPageObjects.ObjFileConversion._busy.WaitOne();
                            if (!App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                            {
                                // Texts with no entry, such as pieces past the end of a short
                                // reply, stay as they are.
                                if (Data.ContainsKey(text.Text))
                                {
                                    Data.TryGetValue(text.Text, out translation_value);
                                    text.Text = translation_value;
                                    sb.Append(translation_value);
                                    current_count++;
                                    if (current_count != 0)
                                    {
                                        App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(
                                        System.Windows.Threading.DispatcherPriority.Normal,
                                        new Action(
                                            delegate ()
                                            {
                                                // The percentage counts replacements against
                                                // orig_words.Length. For 3 pieces orig_words has 4
                                                // entries, so after the second replacement the bar
                                                // reads (int)(2/4*100) = 50.
                                                App.ObjPageObjects.ObjProgress.progressBar1.Value = ((int)((float)current_count / (float)orig_words.Length * 100));
                                                App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Saving file: " + (((int)((float)current_count / (float)orig_words.Length * 100)).ToString() + " % Completed");
                                                App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                                            }
                                        ));
                                    }
                                }
                            }
                            else
                                break;
                        }
                        catch (Exception) { }
                    }

                    // SmartArt
                    var diagrams = slide.DiagramDataParts.ToList();
                    // SmartArt text lives in separate diagram data parts, not in the slide XML, so
                    // it needs its own pass.
                    foreach (var dataDiagram in diagrams)
                    {
                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                            break;
                        var pointLists = dataDiagram.DataModelRoot.Descendants<DocumentFormat.OpenXml.Drawing.Diagrams.PointList>().ToList();
                        foreach (var ptList in pointLists)
                        {
                            var pts = ptList.Descendants<DocumentFormat.OpenXml.Drawing.Diagrams.Point>().ToList();
                            foreach (var pt in pts)
                            {
                                try
                                {
                                    // The same pause gate as for slide runs.
                                    App.ObjPageObjects.ObjFileConversion._busy.WaitOne();
                                    if (!App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                                    {
                                        // The whole point text is the key, and the translation is
                                        // written into its first text; the other texts of the point
                                        // are emptied, as the translation stands for them too. A
                                        // point with no text body throws and is skipped by the
                                        // empty catch.
                                        if (Data.ContainsKey(pt.InnerText))
                                        {
                                            Data.TryGetValue(pt.InnerText, out translation_value);
                                            List<DocumentFormat.OpenXml.Drawing.Text> ptTexts = pt.TextBody.Descendants<DocumentFormat.OpenXml.Drawing.Text>().ToList();
                                            ptTexts[0].Text = translation_value;
                                            for (int k = 1; k < ptTexts.Count; k++)
                                                ptTexts[k].Text = "";
                                            current_count++;
                                            if (current_count != 0)
                                            {
                                                App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(
                                                System.Windows.Threading.DispatcherPriority.Normal,
                                                new Action(
                                                    delegate ()
                                                    {
                                                        App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)(((float)current_count / (float)orig_words.Length) * 100);
                                                        // The label divides by App.ProgressMax, the piece
                                                        // count set in getOriginalData, while the bar
                                                        // divides by orig_words.Length.
                                                        App.ObjPageObjects.ObjProgress.lblProgressPerc.Content =  "Saving file: " + ((int)(((float)current_count / (float)App.ProgressMax) * 100)).ToString() + " % Completed";
                                                        App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                                                    }
                                                ));
                                            }
                                        }
                                    }
                                    else
                                        break;
                                }
                                catch
                                {

                                }
                            }
                        }
                    }
                    // Each slide is saved before the next one starts. A cancel that breaks out of
                    // the run loop passes the SmartArt check and still saves what was replaced so
                    // far.
                    slide.Slide.Save();
                    presentationPart.Presentation.Save();
                }

            }
            catch (Exception)
            {
                // Any error from opening, reading or the request ends the conversion with this
                // message. setFont still runs afterwards.
                System.Windows.Forms.MessageBox.Show("Error in operation. Error #20", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
            finally
            {
                if (presentationDocument != null)
                    presentationDocument.Close();
                releaseComObject(presentationDocument);
                presentationDocument = null;
            }
            // Runs after the finally block, even after an error or a cancel; setFont returns at
            // once if a cancel is pending after it opens the file.
            setFont(outputfile);
            
        }

        /// <summary>
        /// Reads every run text and SmartArt point text of the copy, converts them in one
        /// SplitRequest call and fills Data with each piece and its conversion. The text is read
        /// from outputfile, the Open XML copy; inputFile may be a legacy .ppt that
        /// PresentationDocument cannot open.
        /// </summary>
        public void getOriginalData(string inputFile, string outputfile)
        {
            // Pieces in the order they are found: slide by slide, each slide's runs before its
            // SmartArt points.
            List<string> pieces = new List<string>();
            System.Text.StringBuilder DataString = new System.Text.StringBuilder();
            // Separator that joins the pieces into one request and splits the reply.
            String[] to_split = { "$=$" };

            // Opened read-only and closed again before ConvertFile opens the copy for writing.
            using (PresentationDocument document = PresentationDocument.Open(outputfile, false))
            {
                foreach (SlidePart slide in document.PresentationPart.SlideParts)
                {
                    // The same pieces ConvertFile looks up in Data: the text of each a:t run and
                    // the whole text of each SmartArt point. Empty ones are not sent.
                    pieces.AddRange(slide.Slide.Descendants<DocumentFormat.OpenXml.Drawing.Text>().Select(t => t.Text).Where(t => t.Length != 0));
                    foreach (var dataDiagram in slide.DiagramDataParts)
                    {
                        pieces.AddRange(dataDiagram.DataModelRoot.Descendants<DocumentFormat.OpenXml.Drawing.Diagrams.Point>().Select(pt => pt.InnerText).Where(t => t.Length != 0));
                    }
                }
            }

            // Divisor for showReadingProgress. With 40 pieces, the 10th appended piece shows
            // (int)(10/40*100) = 25 %.
            App.ProgressMax = pieces.Count;
            foreach (string piece in pieces)
            {
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                    break;
                // Each piece is followed by the marker, so "a" and "b" give "a$=$b$=$".
                DataString.Append(piece + "$=$");
                current_count++;
                App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(showReadingProgress));
            }

            // orig_words and words are paired by index, so the reply must keep the "$=$" markers.
            // A repeated piece keeps its first conversion.
            string requestString = DataString.ToString();
            orig_words = requestString.Split(to_split, StringSplitOptions.None);
            // One service call for the whole file, using the chosen font type and script code.
            requestString = con.SplitRequest(requestString, App.conversionInfo.strFontType, App.conversionInfo.strScriptCode);
            words = requestString.Split(to_split, StringSplitOptions.None);
            // Bounded by both arrays, so a reply with fewer entries leaves the remaining pieces
            // unmapped and their texts unchanged.
            for (int i = 0; i < orig_words.Length && i < words.Length; i++)
            {
                if (!Data.ContainsKey(orig_words[i]))
                    Data.Add(orig_words[i], words[i]);
            }
        }

        /// <summary>
        /// Returns the text of each a:p paragraph on a slide, with its runs joined without
        /// separators; empty paragraphs are left out. It returns null, not an empty array, when the
        /// slide has no text or no Slide element, and throws ArgumentNullException for a null part.
        /// </summary>
        public string[] getPowerPointline(DocumentFormat.OpenXml.Packaging.SlidePart slidePart)
        {
            if (slidePart == null)
            {
                throw new ArgumentNullException("slidePart");
            }

            var paragraphs = new LinkedList<string>();
            if (slidePart.Slide != null)
            {
                foreach (var para in slidePart.Slide.Descendants<DocumentFormat.OpenXml.Drawing.Paragraph>())
                {
                    var paraText = new System.Text.StringBuilder();
                    foreach (var text in para.Descendants<DocumentFormat.OpenXml.Drawing.Text>())
                    {
                        paraText.Append(text.Text);
                    }
                    if (paraText.Length > 0)
                    {
                        paragraphs.AddLast(paraText.ToString());
                    }
                }
            }

            if (paragraphs.Count > 0)
            {
                return paragraphs.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Marshal.ReleaseComObject lowers the runtime callable wrapper's reference count. Null is
        /// skipped and any exception is swallowed, so this never throws.
        /// </summary>
        internal void releaseComObject(object obj)
        {
            try
            {
                if (obj != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                    obj = null;
                }
            }
            catch (Exception) { }
        }
    

        /// <summary>
        /// Reopens outputfile in PowerPoint through COM and sets "Arial Unicode MS" on every text
        /// shape that has text and on every table cell of each slide, then saves. A cancel before
        /// the first slide skips the save. A cancel during the loops stops them and saves what was
        /// set so far.
        /// </summary>
        public void setFont(string outputfile)
        {
            // Declared before the try so the finally block can close and release whatever was
            // created.
            Microsoft.Office.Interop.PowerPoint.Application PowerPoint_App = null;
            Microsoft.Office.Interop.PowerPoint._Presentation presentation = null;
            try
            {
                PowerPoint_App = new Microsoft.Office.Interop.PowerPoint.Application();
                presentation = PowerPoint_App.Presentations.Open(outputfile, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse);
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                    return;
                foreach (Microsoft.Office.Interop.PowerPoint.Slide slide in presentation.Slides)
                {
                    if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                        break;
                    foreach (Microsoft.Office.Interop.PowerPoint.Shape shape in slide.Shapes)
                    {
                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                            break;
                        // HasTextFrame and HasText are MsoTriState values, so they are compared
                        // with msoTrue rather than used as bool.
                        if (shape.HasTextFrame == Microsoft.Office.Core.MsoTriState.msoTrue)
                        {
                            if (shape.TextFrame.HasText == Microsoft.Office.Core.MsoTriState.msoTrue)
                            {
                                // Name and NameAscii are both set so ASCII characters use the same
                                // font as the rest of the text.
                                shape.TextFrame.TextRange.Font.Name = "Arial Unicode MS";
                                shape.TextFrame.TextRange.Font.NameAscii = "Arial Unicode MS";
                            }
                        }
                        if (shape.HasTable == Microsoft.Office.Core.MsoTriState.msoTrue)
                        {
                            Microsoft.Office.Interop.PowerPoint.Table table = shape.Table;
                            // Rows, columns and Cell indices are 1-based in the PowerPoint object
                            // model.
                            for (int r = 1; r <= table.Rows.Count; r++)
                            {
                                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                                    break;
                                for (int c = 1; c <= table.Columns.Count; c++)
                                {
                                    if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                                        break;
                                    Microsoft.Office.Interop.PowerPoint.Cell cell = table.Cell(r, c);
                                    cell.Shape.TextFrame.TextRange.Font.Name = "Arial Unicode MS";
                                    cell.Shape.TextFrame.TextRange.Font.NameAscii = "Arial Unicode MS";
                                }
                            }
                        }
                    }
                }
                try
                {
                    // A save failure shows its own message (#86), and the method returns normally.
                    presentation.Save();
                }
                catch (Exception) { System.Windows.Forms.MessageBox.Show("Please check for the following:" + "\n\n 1.You might have the output file from previous conversions already opened. Please close it and try again.\n\n 2. Please check if the output folder exists. [Error #86]", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand); }
                return;
            }
            catch
            {
                // Any other error skips the save and is reported; the finally block still closes
                // PowerPoint.
                System.Windows.Forms.MessageBox.Show("Error in operation. Error #20", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                return;
            }
            finally
            {
                // Runs on every exit, including the early return on cancel. It closes the
                // presentation, quits PowerPoint and releases both wrappers, presentation first.
                if (presentation != null)
                    presentation.Close();
                if (PowerPoint_App != null)
                    PowerPoint_App.Quit();
                releaseComObject(presentation);
                releaseComObject(PowerPoint_App);
            }
        }

        /// <summary>
        /// Must run on the UI thread; getOriginalData calls it through the progress page's
        /// Dispatcher after each piece is appended. App.ProgressMax is at least 1 by then, since
        /// the call happens only inside the loop over the pieces.
        /// </summary>
        private void showReadingProgress()
        {
            App.ObjPageObjects.ObjProgress.progressBar1.Value = ((int)(((float)current_count / (float)App.ProgressMax) * 100));
            App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Reading file: " + ((int)(((float)current_count / (float)App.ProgressMax) * 100)).ToString() + " % Completed";
            App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
        }

        /// <summary>
        /// Same as showReadingProgress: reads controls directly and must be called on the UI thread.
        /// </summary>
        private void aq()
        {
            App.ObjPageObjects.ObjProgress.progressBar1.Value = ((int)(((float)current_count / (float)App.ProgressMax) * 100));
            App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Reading file: " + ((int)(((float)current_count / (float)App.ProgressMax) * 100)).ToString() + " % Completed";
            App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
        }
    }
}
