/*
 * Sends text to remote conversion, transliteration and leveraging services and returns the
 * converted text. SplitRequest cuts the input at "$=$" markers and, depending on the shared
 * App.conversionInfo.conversionOption, passes the pieces to ConvertReq one by one or to
 * TransfileReq in batches. ConvertReq then chooses a route: option 3 goes to Leverage, option 1 to
 * the Transliterate GET request, and any other option builds a SOAP envelope. Results are joined
 * back with "$=$" so that segment boundaries line up with the input. Loops check
 * backgroundWorker1.CancellationPending and report progress through the progress page's
 * Dispatcher. Several methods also change process-wide ServicePointManager settings
 * (Expect100Continue, TLS 1.2).
 */
using System;
using System.Net;
using System.Xml;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Threading;
using System.Linq;
using System.Net.Sockets;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;



namespace CalroNex
{
   class Converter
    {
        string soapResult;
        /// <summary>
        /// Does no setup; each method reads its settings from static members of App.
        /// </summary>
        public Converter()
        {




        }

        /// <summary>
        /// Posts a SOAP envelope holding an empty GetFontXML element to App.curr_URL_DataConversion
        /// and returns the raw response XML as text, without parsing it. Nothing here catches
        /// exceptions, so request or network failures reach the caller.
        /// </summary>
        public string GetFontXMLReq()
        {
            // A process-wide setting: the request body goes out with the headers rather than
            // waiting for a 100-Continue reply. It applies to service points created after it is
            // set.
            System.Net.ServicePointManager.Expect100Continue = false;
            
            var request = (HttpWebRequest)WebRequest.Create(App.curr_URL_DataConversion);

            request.Headers.Add("SOAP:Action");
            request.ContentType = "text/xml;charset=\"utf-8\"";
            request.Accept = "text/xml";
            request.Method = "POST";

            string responsestr;
            XmlDocument soapEnvelopeXml = new XmlDocument();

            // The envelope is fixed and carries no parameters, so every call sends the same body.
            soapEnvelopeXml.LoadXml(@"<?xml version=""1.0"" encoding=""utf-8""?>
                                    <soap:Envelope xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
                                    <soap:Body>
                                    <GetFontXML xmlns=""http://sellaza.in/gist/webservices/dataconversionservice/"">
                                    
                                    </GetFontXML>
                                    </soap:Body>
                                    </soap:Envelope>");
            soapEnvelopeXml.PreserveWhitespace = true;
            using (Stream requestStream = request.GetRequestStream())
            {
                // Disposing the request stream at the end of the using block completes the body,
                // which has to happen before GetResponse is called.
                soapEnvelopeXml.Save(requestStream);
            }

            // get the response from the completed web request
            using (WebResponse serviceRes = request.GetResponse())
            {
                using (StreamReader reader = new StreamReader(serviceRes.GetResponseStream()))
                {
                    responsestr = reader.ReadToEnd();
                }
                serviceRes.Close();
            }
            return responsestr;
        }

        /// <summary>
        /// Posts paramName/paramVal as a URL-encoded form and returns the response body, or null if
        /// getting or reading the response fails. The two arrays are parallel: paramVal needs at
        /// least as many entries as paramName, otherwise the loop throws before anything is sent,
        /// and that exception is outside the try.
        /// </summary>
        public string GetMultiSuggestion(string[] paramName, string[] paramVal)
        {

            var request = WebRequest.Create(new System.Uri("https://translation-service.example/api/Leveraging/GetSuggestion")) as HttpWebRequest;


            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";

            var postData = new StringBuilder();
            // Values are URL-encoded and names are not, and each pair ends with "&". For example,
            // names {"a","b"} with values {"x y","z"} give "a=x+y&b=z&".
            for (int n = 0; n < paramName.Length; n++)
            {
                postData.Append(paramName[n]);
                postData.Append("=");
                postData.Append(System.Web.HttpUtility.UrlEncode(paramVal[n]));
                postData.Append("&");
            }

            var data = Encoding.UTF8.GetBytes(postData.ToString());
            // ContentLength is the UTF-8 byte count, not the character count, so non-ASCII values
            // are measured correctly.
            request.ContentLength = data.Length;

            // A failure while writing the body is thrown here, before the try below, so it reaches
            // the caller instead of producing null.
            using (var stream = request.GetRequestStream())
                stream.Write(data, 0, data.Length);

            string result = null;

            try
            {
                System.Net.ServicePointManager.Expect100Continue = false;
                using (var response = request.GetResponse() as HttpWebResponse)
                {
                    var streamReader = new StreamReader(response.GetResponseStream());
                    result = streamReader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                // Any failure while getting or reading the response only writes the message to the
                // console, and the method then returns null.
                System.Console.WriteLine(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Makes no request: returns a fixed list of locale codes joined by '^'.
        /// </summary>
        public string GetSuppoertedLocalesReq()
        {

            return "hi_in^pn_in^gj_in^mr_in^bn_in^ml_in^tm_in^tl_in^kn_in^or_in^ur_in";
        }

        /// <summary>
        /// Posts a JSON body with a single ID field to the supported-locales endpoint and returns
        /// the raw response text. Exceptions are not caught.
        /// </summary>
        public string GetSuppoertedTranslationLocalesReq()
        {
            string sURL;
           
            sURL = "https://translation-service.example/api/Leveraging/GetSupportedLocales";
          
             // Process-wide: from here on, new connections in every method use TLS 1.2 only.
             ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
           
            string sID = "<client-id>";
            // The JSON is built by string concatenation. sID is a constant, so nothing in it is
            // escaped.
            string jsonData = "{" + "\"ID\":" + "\"" + sID + "\"" + "}";
            string sResult = string.Empty;

            HttpWebRequest oHttpWebRequest = (HttpWebRequest)WebRequest.Create(sURL);

            oHttpWebRequest.Method = "POST";
            oHttpWebRequest.ContentType = "application/json; charset=utf-8";

            using (Stream oStream = oHttpWebRequest.GetRequestStream())
            {
                // StreamWriter writes UTF-8 by default, and disposing it flushes the JSON before
                // the response is requested.
                using (StreamWriter oStreamWriter = new StreamWriter(oStream))
                {
                    oStreamWriter.Write(jsonData);
                }
            }

            using (Stream oStream = oHttpWebRequest.GetResponse().GetResponseStream())
            {
                using (StreamReader oStreamReader = new StreamReader(oStream))
                {
                    sResult = oStreamReader.ReadToEnd();
                }
            }
            return sResult;
        }
        /// <summary>
        /// Maps App.fType to the numeric format code that ConvertReq sends in its info field.
        /// Comparisons are exact and case-sensitive, and any unlisted value, including null, falls
        /// back to 1, the same as "text". For example, "odt" gives 11 and "Excel" gives 1. No
        /// branch returns 10.
        /// </summary>
        public int getSourceFormatCode()
        {
            int code = 1;
            if (App.fType == "text")
            {
                code = 1;
            }
            else if (App.fType == "excel")
            {
                code = 2;
            }
            else if (App.fType == "word")
            {
                code = 3;
            }
            else if (App.fType == "ppt")
            {
                code = 4;
            }
            else if (App.fType == "csv")
            {
                code = 5;
            }
            else if (App.fType == "html")
            {
                code = 6;
            }
            else if (App.fType == "mssql")
            {
                code = 7;
            }
            else if (App.fType == "mysql")
            {
                code = 8;
            }
            else if (App.fType == "oracle")
            {
                code = 9;
            }
            else if (App.fType == "odt")
            {
                code = 11;
            }
            else if (App.fType == "ods")
            {
                code = 12;
            }
            return code;
           
        }

        /// <summary>
        /// Makes no request. It splits the input at "$=$" and rebuilds it in r with "$=$" after
        /// each segment, collecting up to about 32000 characters in sb before moving them into r.
        /// Text in sb reaches r only when a segment pushes the length past 32000 or when
        /// SegmentCounter equals the segment count minus one. Trace for "a$=$b$=$": segments are
        /// "a", "b" and "", so the count is 3. The flush happens at "b" (counter 2) and gives
        /// "a$=$b$=$"; the trailing empty segment stays in sb.
        /// </summary>
        public string SplitTranslationRequest(string originalData)   //fired when feature is translation
        {
            string strConv = "";     
            string r = "";  
            StringBuilder sb = new StringBuilder();
            string[] arrSegments;
            string[] Seperator = { "$=$" };
            arrSegments = originalData.Split(Seperator, StringSplitOptions.None);
           int SegmentCounter = 0;

            foreach (string strSegment in arrSegments)
            {
                
                // Cancellation stops the loop and returns only what has been moved into r. The
                // final 100% label below is still set.
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                {
                    break;
                }
                SegmentCounter++;
                // A segment that would take the buffer past 32000 is still appended in the else
                // branch and flushed with it, so a group can exceed 32000 by one segment plus its
                // marker.
                if (sb.ToString().Length + strSegment.Length <= 32000)
                {                  
                    sb.Append(strSegment);
                    sb.Append("$=$");
                    if (SegmentCounter == arrSegments.Length - 1)
                    {
                        strConv = sb.ToString();
                        sb = new StringBuilder();
                       
                        r += strConv;
                    }
                }
                else
                {                  
                    sb.Append(strSegment);
                    sb.Append("$=$");
                    strConv = sb.ToString();                    
                    sb = new StringBuilder();                    
                    r += strConv;
                }
                // Dispatcher.Invoke runs the update on the UI thread and blocks this worker thread
                // until it is done. The float cast prevents integer division: 3 of 4 segments
                // gives (3/4)*100 = 75, not 0.
                App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                {
                    App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)(((float)SegmentCounter / arrSegments.Length) * 100);
                    App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Converting Data: " + App.ObjPageObjects.ObjProgress.progressBar1.Value + "% complete";
                    App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                }));

                
            }
            // Only the label is set to 100%; the progress bar keeps its last value, and this also
            // runs after a cancel.
            App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
            {               
                
                App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Converting Data: 100% complete";
                App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                
            }));

            return r;

            
        }

        /// <summary>
        /// Main conversion driver. It splits at "$=$", skips empty segments and handles each one by
        /// conversionOption. Option 3 batches segments and converts them all at the end through
        /// TransfileReq. Option 1 sends segments of up to 80 characters whole and longer ones in
        /// word chunks through ConvertReq. Option 2 groups segments up to 32000 characters for
        /// ConvertReq. Any exception is shown in a MessageBox, and its message is returned in place
        /// of the result.
        /// </summary>
        public string SplitRequest(string originalData,string strFontType,string strScript)    
        {
            List<string> lstSegmentList = new List<string>();
            string strConv = null;
            string r = "";
            StringBuilder sb = new StringBuilder();
            string[] arrSegments;
            string[] Seperator = { "$=$" };
            // Empty entries are kept by this split but skipped in the loop below. They do not
            // advance SegmentCounter, so option 3's final flush counts the non-empty segments.
            arrSegments = originalData.Split(Seperator, StringSplitOptions.None);
            // The number of real segments. Option 3 uses it to detect the last segment and start
            // the single flush.
            int nonEmptyCount = arrSegments.Count(s => s != "");
            List<string> batches = new List<string>();
            int counter = 0;
            int SegmentCounter = 0;
            // Includes empty entries, while the progress ratio divides SegmentCounter, which
            // counts only non-empty ones, by this length. In option 3, SegmentCounter also returns
            // to 0 every 500 segments, so the bar drops back at those points.
            int arrlen = arrSegments.Length;

          int strlen=0;
            int countSegment = 0;
            int Segcount = 0;


            try
            {
                foreach (string strSegment in arrSegments)
                {
                    if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                    {
                        break;
                    }
                    if (strSegment.Equals("") == false)
                    {
                        SegmentCounter++;
                        if (App.conversionInfo.conversionOption == 3)
                        {
                            
                            // SegmentCounter is reset to 0 when it reaches 500, so this test holds
                            // on each pass.
                            if (SegmentCounter <= 500)
                            {
                                sb.Append(strSegment);
                                // The length includes the new segment but not the "$=$" that
                                // follows it.
                                strlen = sb.Length;
                                  
                                // Once the buffer reaches 20000 characters, the batch built so far
                                // is stored in batches. The current segment is appended again to start
                                // the next batch. A segment alone in the buffer stays there.
                                if (strlen >= 20000 && strlen > strSegment.Length)
                                {
                                    int strSegmentlen = strSegment.Length;
                                    // Example: the buffer holds X followed by "$=$" and the
                                    // segment "bb" is then appended. removeIndex is the position
                                    // where "bb" begins, and Remove(removeIndex-3, 5) cuts
                                    // "$=$bb", leaving X. The -3 relies on the earlier text ending
                                    // in "$=$"; that is guaranteed because strlen >
                                    // strSegment.Length means earlier text exists, and each append
                                    // is followed by the marker below.
                                    int removeIndex = sb.Length - strSegment.Length;
                                    sb.Remove(removeIndex-3, strSegmentlen + 3);
                                    batches.Add(sb.ToString() + "$=$");
                                    sb.Clear();
                                    sb.Append(strSegment);
                                   
                                }
                                sb.Append("$=$");                               
                                // Every 500 non-empty segments closes a batch whatever its length.
                                // Segcount keeps the total in closed batches. With 1200 segments,
                                // batches close at 500 and 1000, and the final flush fires when
                                // 1000 + 200 equals 1200.
                                if (SegmentCounter == 500)
                                {
                                    countSegment++;
                                    Segcount = Segcount + SegmentCounter;
                                    batches.Add(sb.ToString());
                                    sb.Clear();
                                    SegmentCounter = 0;
                                }
                                // This final flush sends every batch collected in batches through
                                // TransfileReq in one call and concatenates the per-batch results
                                // into r in order.
                                if (Segcount + SegmentCounter == nonEmptyCount)
                                {
                                   
                                    // When the count is an exact multiple of 500, sb was just
                                    // cleared above, so no empty batch is added.
                                    if (sb.Length > 0)
                                        batches.Add(sb.ToString());
                                    // TransfileReq is called once, at the last segment, so all
                                    // network work for option 3 happens here. Until then, progress
                                    // reflects only the batching.
                                    foreach (string res in TransfileReq(batches, "", ""))
                                    {
                                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                                        {
                                            break;
                                        }
                                        r = r + res;
                                        counter++;
                                    }
                                }
                            }

                            }

                        else if (App.conversionInfo.conversionOption == 1)
                        {
                            if (strSegment.Length <= 80)
                            {
                                // The segment is percent-encoded here because in option 1
                                // ConvertReq passes it to Transliterate, which puts it into the
                                // query string without encoding it.
                                string ustrSegment = Uri.EscapeDataString(strSegment);


                                strConv = ConvertReq(ustrSegment, "", "");




                                // The reply is read as ';'-separated entries, and only the part of
                                // each entry before the first '^' is kept, followed by a space.
                                // For example, "x^y;z^w" adds "x z ".
                                foreach (string entry in strConv.Split(';').ToList())
                                {
                                    if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                                    {
                                        break;
                                    }
                                    r = r + entry.Split('^').FirstOrDefault();
                                    // The replacements run on the whole accumulated r, so the
                                    // output of earlier segments is cleaned again on every pass.
                                    r = r.Replace("\0", "").Replace("\r", "").Replace("\r\n", "").Replace("\0M\r", "");
                                    r = r + ' ';

                                }
                                // One marker per input segment keeps the output segments in line
                                // with the input.
                                r = r + "$=$";
                            }
                            else
                            {
                                string ustrSegment = string.Empty;
                                // Split(null) splits on any whitespace character; consecutive
                                // whitespace produces empty words.
                                string[] strSegmentWords = strSegment.Split(null);
                                int strWords = strSegmentWords.Length;


                                foreach (string word in strSegmentWords)
                                {
                                    if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                                    {
                                        break;
                                    }
                                    countSegment++;
                                    // Words are added while the buffer is at most 80 characters.
                                    // The word that arrives once it is longer is appended without
                                    // a space, and the whole chunk is sent. Chunks therefore run
                                    // somewhat past 80 characters.
                                    if (sb.Length <= 80)
                                    {
                                        sb.Append(word);
                                        sb.Append(" ");
                                    }
                                    else
                                    {
                                        ustrSegment = Uri.EscapeDataString(sb.Append(word).ToString());
                                        strConv = ConvertReq(ustrSegment, "", "");
                                        foreach (string entry in strConv.Split(';').ToList())
                                        {
                                            if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                                            {
                                                break;
                                            }
                                            // Each chunk's entries go into r separated by spaces,
                                            // so one input segment becomes several space-joined
                                            // chunk outputs.
                                            r = r + entry.Split('^').FirstOrDefault();
                                            r = r + " ";

                                        }
                                        sb = new StringBuilder();
                                    }
                                }
                                // The words left in sb are sent as a final chunk; this call is
                                // made even when sb is empty.
                                ustrSegment = Uri.EscapeDataString(sb.ToString());
                                strConv = ConvertReq(ustrSegment, "", "");
                                foreach (string entry in strConv.Split(';').ToList())
                                {
                                    if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                                    {
                                        break;
                                    }
                                    r = r + entry.Split('^').FirstOrDefault();
                                    r.TrimEnd();
                                    r = r + ' ';

                                }
                                r = r + "$=$";

                                // Resetting here keeps word-chunk text from carrying over into the
                                // next segment.
                                sb = new StringBuilder();

                            }
                        }
                        else if (App.conversionInfo.conversionOption == 2)
                        {
                            // The segment is appended without a marker. Both inner branches send
                            // the buffer and parse the reply the same way, and they apply while
                            // SegmentCounter is at most arrSegments.Length - 1. For "a$=$b$=$"
                            // there are 3 entries and the counters are 1 and 2, so each segment is
                            // sent on its own.
                            if (sb.ToString().Length + strSegment.Length <= 32000)
                            {
                                sb.Append(strSegment);
                                if (SegmentCounter == arrSegments.Length - 1)
                                {
                                    strConv = sb.ToString();
                                    strConv = ConvertReq(strConv, "", "");

                                    sb = new StringBuilder();
                                    foreach (string entry in strConv.Split(';').ToList())
                                    {
                                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                                        {
                                            break;
                                        }
                                        r = r + entry.Split('^').FirstOrDefault();
                                        r = r + ' ';

                                    }
                                }
                                else if (SegmentCounter <= arrSegments.Length - 1)
                                {
                                    strConv = sb.ToString();
                                    strConv = ConvertReq(strConv, "", "");

                                    sb = new StringBuilder();
                                    foreach (string entry in strConv.Split(';').ToList())
                                    {
                                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                                        {
                                            break;
                                        }
                                        r = r + entry.Split('^').FirstOrDefault();
                                        r = r + ' ';

                                    }
                                }
                            }
                            else
                            {
                                // A segment that would pass 32000 is sent together with the
                                // buffer. Its reply is appended as it comes, without the ';'/'^'
                                // parsing used in the other branches.
                                sb.Append(strSegment);
                                strConv = sb.ToString();
                                strConv = ConvertReq(strConv, "", "");

                                sb = new StringBuilder();
                                r = r + strConv;

                            }
                            // Added after each non-empty segment in option 2, whichever branch
                            // ran.
                            r = r + "$=$";
                        }
                       
                       // Runs once for each non-empty segment in every option, after that segment
                       // has been handled.
                       App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                        {
                            App.ObjPageObjects.ObjProgress.progressBar1.Value = (int)(((float)SegmentCounter / arrlen) * 100);
                            App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Converting Data: " + App.ObjPageObjects.ObjProgress.progressBar1.Value + "% complete";
                            App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();
                        }));
                    }
                }
                App.ObjPageObjects.ObjProgress.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                {
                    App.ObjPageObjects.ObjProgress.lblProgressPerc.Content = "Converting Data: 100% complete";
                    App.ObjPageObjects.ObjProgress.lblProgressPerc.UpdateLayout();

                }));

                return r;
            }
            catch (Exception ex)
            {
                // This runs on the caller's thread. The returned message then stands in for the
                // converted text.
                MessageBox.Show(ex.Message);
               return ex.Message;
            }
        }

        /// <summary>
        /// Sends a GET to App.curr_URL_Transliteration + "/Transliteration.aspx", with the
        /// parameters concatenated into the query string without encoding, so itext must already be
        /// escaped. Exceptions are not caught here; when called from ConvertReq, they land in its
        /// catch.
        /// </summary>
        public string Transliterate(string itext, string transliteration, string tlocale, string transrev)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;


            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(App.curr_URL_Transliteration +
            "/Transliteration.aspx?itext=" + itext + "&transliteration=" + transliteration + "&locale=" + tlocale + "&transrev=" + transrev + "");

            request.Method = "GET";
            // KeepAlive false closes the connection after each call, so every segment opens a new
            // one.
            request.KeepAlive = false;
            // 30000 ms, so a call is abandoned after 30 seconds.
            request.Timeout = 30000;
            ServicePointManager.Expect100Continue = false;
            string responsestr;


            using (WebResponse serviceRes = request.GetResponse())
            {
                using (StreamReader reader = new StreamReader(serviceRes.GetResponseStream()))
                {
                    responsestr = reader.ReadToEnd();
                }

            }
            return responsestr;
       

        }

        /// <summary>
        /// Posts form fields to the leveraging service and returns the first "(^)"-delimited piece
        /// of its "response", or the sText value (paramVal[1]) unchanged on failure.
        /// </summary>
        public string Leverage(string[] paramName,string[] paramVal)
        {

            // Unlike the SOAP requests, this endpoint is fixed in the code rather than taken from
            // App.
            var request = WebRequest.Create(new System.Uri("https://translation-service.example/api/Leveraging/GetLeverage")) as HttpWebRequest;


            request.Method = "POST";
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            request.ContentType = "application/x-www-form-urlencoded";


            string res = string.Empty;

            var postData = new StringBuilder();
            // If cancellation is pending, the loop stops early, and the request is still sent with
            // only the fields gathered so far.
            for (int n = 0;n < paramName.Length;n++)
            {
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                {
                    break;
                }
                postData.Append(paramName[n]);
                postData.Append("=");
                postData.Append(System.Web.HttpUtility.UrlEncode(paramVal[n]));
                postData.Append("&");
            }
                

            // Same form encoding as GetMultiSuggestion: name=value pairs each followed by "&".
            var data = Encoding.UTF8.GetBytes(postData.ToString());
            request.ContentLength = data.Length;

            // A write failure here is outside the try, so it reaches the caller's catch instead of
            // returning paramVal[1].
            using (var stream = request.GetRequestStream())
                stream.Write(data, 0, data.Length);

            string result = null;

            try
            {
                System.Net.ServicePointManager.Expect100Continue = false;
                using (var response = request.GetResponse() as HttpWebResponse)
                {
                    var streamReader = new StreamReader(response.GetResponseStream());
                    string responseText = streamReader.ReadToEnd();

                    // The service returns JSON with a "response" string. It is split on "(^)" with
                    // empty pieces removed, and only the first piece is kept. For example,
                    // "abc(^)def" gives "abc". A missing or empty response throws inside the try,
                    // and the text sent is returned.
                    result = ((string)JObject.Parse(responseText)["response"]).Split(new[] { "(^)" }, StringSplitOptions.RemoveEmptyEntries)[0];
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                // As in ConvertReq, a failed request gives back the text sent, so the batch keeps
                // its place and its "$=$" markers in the output.
                result = paramVal[1];
            }

            return result;

        }

        /// <summary>
        /// Finds the host name, the machine's IPv4 address and the format code, then routes by
        /// conversionOption: 3 to Leverage, 1 to Transliterate, and anything else to a SOAP call.
        /// The SOAP path escapes the text, sends it, and returns a space followed by all text of
        /// the response document. Every route sets App.status. If an exception reaches the catch,
        /// the text is returned as it stood at that moment.
        /// </summary>
        public string ConvertReq(string strToConvert, string strFontType, string strScript)
        {

            StringBuilder sXMLbfr = new StringBuilder();

            System.Net.ServicePointManager.Expect100Continue = false;

            string sRespons = "";

            try
                
            {
                // DNS is looked up again on every call, that is, once for each segment or chunk.
                string csDNSName = System.Net.Dns.GetHostName();

                string ClientIP;
                int formatCode = getSourceFormatCode();
                string inParam = formatCode.ToString();

                ClientIP = "";

                // The last IPv4 ("InterNetwork") address in the list wins. ClientIP stays empty if
                // there is none, or if cancellation stops the loop first.
                foreach (IPAddress ip in Dns.GetHostEntry(csDNSName).AddressList)
                {
                    if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                    {
                        break; 
                    }
                    AddressFamily family = ip.AddressFamily;
                    if (family.ToString() == "InterNetwork")
                    {
                        ClientIP = ip.ToString();
                    }
                }
                // Characters divided by 1024, not bytes. For example, 2048 characters give 2.0.
                float size_gist = strToConvert.Length / 1024f;



                if (App.conversionInfo.conversionOption == 3)
                {
                    string delimiter = "$=$";
                    // paramName and paramVal are parallel. Index 1 (sText) is the value Leverage
                    // returns on failure, so their order must stay as it is.
                    string[] paramName = { "ClientID", "sText", "sLocale", "tLocale", "mapID", "delimiter", "isNameTrans", "isTrans", "isOnlyTrans", "WordTrans", "isJSON", "MTName" };

                    string[] paramVal = { ClientIP, strToConvert, "eng", App.conversionInfo.locale, "", delimiter, "false", "false", "false", "false", "false", "false" };

                    string downloadString = string.Empty;
                    downloadString = Leverage(paramName, paramVal);
                    formatOutput(downloadString, delimiter);
                    App.status = "Conversion Complete.";
                    return downloadString;
                }
                if (App.conversionInfo.conversionOption == 1)
                {

                    string transrev = "false";
                    // Only the exact string "Forward" gives "false"; any other value, including
                    // null, asks for the reverse direction.
                    if (App.conversionInfo.TransDirection == "Forward")
                    {
                        transrev = "false";
                    }
                    else
                    {
                        transrev = "true";
                    }
                    string downloadString = string.Empty;
                    // The transliteration mode is always "name", and the text arrives already
                    // percent-encoded by SplitRequest.
                    downloadString = Transliterate(strToConvert, "name",
                        App.conversionInfo.locale, transrev);
                    App.status = "Conversion Complete.";

                    return downloadString;

                }



                var request = (HttpWebRequest)WebRequest.Create(new System.Uri(App.curr_URL_DataConversion));
                request.Headers.Add("SOAP:Action");
                request.ContentType = "text/xml;charset=\"utf-8\"";
                request.Accept = "text/xml";
                request.Method = "POST";
                // Milliseconds, about 11.6 days, so in practice the request does not time out.
                request.Timeout = 999999999;
                // These apply to the ServicePoint shared by all requests to this host, not only to
                // this request.
                request.ServicePoint.ConnectionLeaseTimeout = 999999999;//miliseconds
            request.ServicePoint.MaxIdleTime = 999999999; //miliseconds
            XmlDocument soapEnvelopeXml = new XmlDocument();

                // The envelope is assembled by string concatenation, so markup characters in the
                // text must be escaped by hand. The ampersand has to be replaced first; done
                // later, it would turn the ampersands of the entities added here into "&amp;amp;".
                strToConvert = strToConvert.Replace("&", "&amp;");
                strToConvert = strToConvert.Replace("<", "&lt;");
                strToConvert = strToConvert.Replace(">", "&gt;");
                strToConvert = strToConvert.Replace("\"", "&quot;");
                strToConvert = strToConvert.Replace("'", "&apos;");
                string inParameter = "";
                string strSoapResponse = "";
                string soapsend = "";

                // The info field joins format code, size with four decimals, host name, IP and
                // App.versionInfo with "$=$". For example, Word input of 2048 characters starts
                // with "3$=$2.0000$=$".
                if (App.conversionInfo.conversionOption == 2)
                {
                    inParameter = inParam + "$=$" + size_gist.ToString("0.0000") + "$=$" + csDNSName + "$=$" + ClientIP + "$=$" + App.versionInfo;


                    // Runs after the entity escaping. The entities are plain ASCII, so they pass
                    // the filter unchanged.
                    strToConvert = RemoveTroublesomeCharacters(strToConvert);

                    sXMLbfr.Append(@"<?xml version=""1.0"" encoding=""utf-8""?> <soap:Envelope xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema""> ");
                    sXMLbfr.Append(@"<soap:Body>");
                    sXMLbfr.Append(@"<NewConvert xmlns=""http://sellaza.in/gist/webservices/dataconversionservice/"">");
                    sXMLbfr.Append(@"<strToConvert>");
                    sXMLbfr.Append(strToConvert);
                    sXMLbfr.Append(@"</strToConvert> ");
                    sXMLbfr.Append(@"<strScript>");
                    sXMLbfr.Append(App.conversionInfo.strScriptCode);
                    sXMLbfr.Append(@"</strScript>");
                    sXMLbfr.Append(@"<strFontType>");
                    sXMLbfr.Append(App.conversionInfo.strFontType);
                    sXMLbfr.Append(@"</strFontType>");
                    sXMLbfr.Append(@"<info>");
                    sXMLbfr.Append(inParameter);
                    sXMLbfr.Append(@"</info>");
                    sXMLbfr.Append(@"</NewConvert>  </soap:Body> </soap:Envelope>");
                    soapsend = sXMLbfr.ToString();
                }

                else
                {

                    // Forward sends "English" before the locale to NewTransliterate, and reverse
                    // sends the locale first to NewRTransliterate. Here size_gist uses the default
                    // float format, which follows the current culture.
                    if (App.conversionInfo.TransDirection == "Forward")
                    {
                        inParameter = inParam + "$=$" + "English" + "$=$" + App.conversionInfo.locale + "$=$" + size_gist + "$=$" + csDNSName + "$=$" + ClientIP + "$=$" + App.versionInfo;
                        sXMLbfr.Append(@"<?xml version=""1.0"" encoding=""utf-8""?> <soap:Envelope xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema""> ");
                     sXMLbfr.Append(@"<soap:Body>");
                    sXMLbfr.Append(@"<NewTransliterate xmlns=""http://sellaza.in/gist/webservices/transliterationservice"">");
                    sXMLbfr.Append(@"<iText>");
                    sXMLbfr.Append(strToConvert);
                    sXMLbfr.Append(@"</iText>");
                    sXMLbfr.Append(@"<locale>");
                    sXMLbfr.Append(App.conversionInfo.locale);
                    sXMLbfr.Append(@"</locale>");
                    sXMLbfr.Append(@"<info>");
                    sXMLbfr.Append(inParameter);
                    sXMLbfr.Append(@"</info>");
                    sXMLbfr.Append(@"</NewTransliterate>  </soap:Body> </soap:Envelope>");
                    soapsend = sXMLbfr.ToString();

                }

                else
                {
                    inParameter = inParam + "$=$" + App.conversionInfo.locale + "$=$" + "English" + "$=$" + size_gist + "$=$" + csDNSName + "$=$" + ClientIP + "$=$" + App.versionInfo;
                    sXMLbfr.Append(@"<?xml version=""1.0"" encoding=""utf-8""?> <soap:Envelope xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema""> ");
                   sXMLbfr.Append(@"<soap:Body>");
                    sXMLbfr.Append(@"<NewRTransliterate xmlns=""http://sellaza.in/gist/webservices/transliterationservice"">");
                    sXMLbfr.Append(@"<iText>");
                    sXMLbfr.Append(strToConvert);
                    sXMLbfr.Append(@"</iText>");
                    sXMLbfr.Append(@"<locale>");
                    sXMLbfr.Append(App.conversionInfo.locale);
                    sXMLbfr.Append(@"</locale>");
                    sXMLbfr.Append(@"<info>");
                    sXMLbfr.Append(inParameter);
                    sXMLbfr.Append(@"</info>");
                    sXMLbfr.Append(@"</NewRTransliterate>  </soap:Body> </soap:Envelope>");
                    soapsend = sXMLbfr.ToString();
                }
                }


                // Parsing the assembled string rejects a malformed envelope; that exception goes
                // to the catch, which returns the escaped text.
                soapEnvelopeXml.LoadXml(soapsend);
                soapEnvelopeXml.PreserveWhitespace = true;
                using (Stream requestStream = request.GetRequestStream())
                {
                    soapEnvelopeXml.Save(requestStream);
                }

                // get the response from the completed web request
                using (WebResponse serviceRes = request.GetResponse())
                {
                    using (StreamReader rd = new StreamReader(serviceRes.GetResponseStream()))
                    {
                        strSoapResponse = rd.ReadToEnd();
                    }
                }

                // InnerText joins every text node in the response envelope, so any text in the
                // envelope, not only the result element, ends up in the output.
                soapEnvelopeXml.LoadXml(strSoapResponse);

                // sRespons starts empty, so a successful SOAP result always begins with one space.
                sRespons = sRespons + " " + soapEnvelopeXml.InnerText;
                App.status = "Conversion Complete.";
            }
            catch (Exception ex)
            {

                string err = ex.Message;

                // On the SOAP path this is the text after entity escaping (for example "&amp;"). A
                // failure in Transliterate reaches here before escaping, so that path returns the
                // text as received.
                sRespons = strToConvert;
                App.status = "Conversion Failed.";
            }
            return sRespons;
        }
    

        /// <summary>
        /// Sends each batch to Leverage and returns one result per batch, in order. An entry is
        /// the batch text unchanged where Leverage failed. Any conversionOption other than 3
        /// returns an empty list.
        /// </summary>
        public List<string> TransfileReq(List<string> strToConvert_List,string strFontType,string strScript)
        {
            StringBuilder sXMLbfr = new StringBuilder();
            List<string> resList = new List<string>();
            string response = null;
            System.Net.ServicePointManager.Expect100Continue = false;


            try
            {
                string csDNSName = System.Net.Dns.GetHostName();

                string ClientIP;
                int formatCode = getSourceFormatCode();
                string inParam = formatCode.ToString();
                ClientIP = "";

                // Same address lookup as ConvertReq: the last IPv4 address found, or empty.
                foreach (IPAddress ip in Dns.GetHostEntry(csDNSName).AddressList)
                {
                    if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                    {
                        break;
                    }
                    AddressFamily family = ip.AddressFamily;
                    if (family.ToString() == "InterNetwork")
                    {
                        ClientIP = ip.ToString();
                    }
                }

                if (App.conversionInfo.conversionOption == 3)
                {


                    int arrCount = 0;
                    string delimiter = "$=$";
                    string[] paramName = { "ClientID", "sText", "sLocale", "tLocale", "mapID", "delimiter", "isNameTrans", "isTrans", "isOnlyTrans", "WordTrans", "isJSON", "MTName" };
                    StringBuilder offtag = new StringBuilder();

                    string[] seperator = { "$=$" };

                    // One Leverage request per batch. On cancellation the loop stops, and the list
                    // returned holds only the batches handled so far.
                    foreach (string segment in strToConvert_List)
                    {
                        if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                        {
                            break;
                        }
                        // A new paramVal per batch; sText is the whole batch, including its "$=$"
                        // markers, with "$=$" given as the delimiter.
                        string[] paramVal = { ClientIP, segment, "eng", App.conversionInfo.locale, "", delimiter, "false", "false", "false", "false", "false", "false" };

                        arrCount++;
                        string[] strSegments = segment.Split(seperator, StringSplitOptions.None);

                        response = Leverage(paramName, paramVal);

                        // The result is added whether or not it is the unchanged batch that
                        // Leverage returns on failure, so the list always has one entry per batch
                        // sent.
                        resList.Add(response);
                        response = null;

                    }

                    App.status = "Conversion Complete.";
                    return resList;

                }
            }
            catch (Exception ex)
            {
                // An exception, for example from DNS, ends the method with the results gathered so
                // far and App.status set to failed.
                string err = ex.Message;
                App.status = "Conversion Failed.";
            }
            return resList;
        }

        public static string RemoveTroublesomeCharacters(string inString)
        {
            if (inString == null) return null;

            StringBuilder newString = new StringBuilder();
            char ch;

            for (int i = 0; i < inString.Length; i++)
            {
                if (App.ObjPageObjects.ObjFileConversion.backgroundWorker1.CancellationPending)
                {
                    break;
                }
                ch = inString[i];

                // Altough our goal is to filter out messed up (unprintable) characters like control characters, 
                // we should make sure, to converve the formatting.
                if ((ch < (char)253 && ch > (char)31) ||
                    ch == '\t' || ch == '\n' || ch == '\r')
                {
                    newString.Append(ch);
                }
            }

            return newString.ToString();
        }

        /// <summary>
        /// Splits the response at the delimiter and drops empty pieces: "a$=$$=$b" gives ["a","b"].
        /// A null response throws inside the try and gives a single empty string.
        /// </summary>
        private string[] formatOutput(string response, string delimtr)
        {
            try
            {
                return response.Split(new[] { delimtr }, StringSplitOptions.RemoveEmptyEntries);
            }
            catch (Exception ex)
            {
                return new[] { "" };
            }
        }

    }
    }
