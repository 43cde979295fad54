/*
 * Lets a signed-in user fetch suggested translations of English text from a remote web service,
 * then submit a chosen or edited translation back as a contribution. The page also offers logout
 * and a way home. The language combo box sets tLocale, which getSuggesstion and
 * SetUserContribution both send as the target locale. GetMultiSuggestionFromMTSystem,
 * GetMultiSuggestion and SetLeverage follow one pattern: they POST form-encoded name/value pairs
 * to a fixed endpoint and return the response body, or null if getting the response fails. Each
 * call overwrites the paramName and paramVal fields.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Text;
using System.Web;

namespace CalroNex
{
    /// <summary>
    /// Interaction logic for ContributionWithSuggession.xaml
    /// </summary>
    public partial class ContributionWithSuggession : Page
    {
        /// <summary>
        /// paramName and paramVal are paired by index and rebuilt by getSuggesstion and
        /// SetUserContribution before each request.
        /// </summary>
        public String[] paramName;
        public String[] paramVal;
        public String[] strResult;
        public string[] strMultisuggestions;
        public String sLocale = "";

        public String tLocale = "";
        /// <summary>
        /// Holds the raw suggestion response while getSuggesstion strips markers from it.
        /// </summary>
        public object oText_replace_with = "";
        public String strsuggestions = "";

        /// <summary>
        /// Characters that split the suggestion response into candidate pieces.
        /// </summary>
        public char[] saperator = { ';', '=', '$' };

        public ContributionWithSuggession()
        {
            InitializeComponent();
            // No language is selected at construction, so tLocale stays "" until the user picks
            // one.
            fillTranslationaLangComboBox();
        }

        /// <summary>
        /// Lists the languages that SupportedLang_SelectionChanged maps to a target locale, "Odia"
        /// standing for both of its names.
        /// </summary>
        private void fillTranslationaLangComboBox()
        {
            foreach (String lang in new String[] { "Bengali", "Gujarati", "Hindi", "Marathi", "Malayalam", "Punjabi", "Kannada", "Tamil", "Telugu", "Odia", "Assamese" })
            {
                SupportedLang.Items.Add(lang);
            }
        }

    /// <summary>
    /// paramVal must have at least as many entries as paramName. Only the values are URL-encoded;
    /// the names are appended as given.
    /// </summary>
    public string GetMultiSuggestionFromMTSystem(String[] paramName, String[] paramVal)
    {
        // Create a request using a URL that can receive a post.   
        HttpWebRequest request = WebRequest.Create("https://translation-api.example/api/wrapper/GetAlternativeTranslations") as HttpWebRequest;
        // Set the Method property of the request to POST.  
        request.Method = "POST";
        // Create POST data and convert it to a byte array.
        request.ContentType = "application/x-www-form-urlencoded";

        StringBuilder postData = new StringBuilder();

        for (int i = 0; i < paramName.Length; i++)
        {
            postData.Append(paramName[i]);
            postData.Append("=");
            // For example, the pair "a" and "x y" appends "a=x+y&". The body always ends with "&".
            postData.Append(HttpUtility.UrlEncode(paramVal[i]));
            postData.Append("&");
        }

        byte[] byteArray = Encoding.UTF8.GetBytes(postData.ToString());
        // Set the ContentLength property of the WebRequest.  
        request.ContentLength = byteArray.Length;

        // Get the request stream.  
        using (Stream dataStream = request.GetRequestStream())
        {
            // Write the data to the request stream.  
            dataStream.Write(byteArray, 0, byteArray.Length);
        }


        // Added to avoid error(Operation unknown) - The request was aborted: Could not create SSL/TLS secure channel. 
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

        // Get the response.  
        string trans=null;
        // Only fetching and reading the response is inside try. An exception while opening or
        // writing the request stream reaches the caller instead.
        try
        {
            // Convert the bytes to a string using UTF8 encoding.
            ServicePointManager.Expect100Continue = false;
            using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
            {
                trans = new StreamReader(response.GetResponseStream()).ReadToEnd();
            }
        }
        catch(Exception e)
        {
            Console.WriteLine(e.Message);
        }
        // Null when getting or reading the response threw.
        return trans;
    }
    // GetMultiSuggestion method will return the suggestions
    public string GetMultiSuggestion(String[] paramName, String[] paramVal)
        {
            // Create a request using a URL that can receive a post.   
            HttpWebRequest request = WebRequest.Create("https://translation-api.example/api/Leveraging/GetSuggestion") as HttpWebRequest;
        // Set the Method property of the request to POST.  
        request.Method = "POST";
        // Create POST data and convert it to a byte array.
        request.ContentType = "application/x-www-form-urlencoded";

        // Builds the same kind of body as GetMultiSuggestionFromMTSystem, for the suggestion
        // endpoint. getSuggesstion parses the returned text.
        StringBuilder postData = new StringBuilder();

        for (int i = 0; i < paramName.Length; i++)
        {
            postData.Append(paramName[i]);
            postData.Append("=");
            postData.Append(HttpUtility.UrlEncode(paramVal[i]));
            postData.Append("&");
        }

        byte[] byteArray = Encoding.UTF8.GetBytes(postData.ToString());
        // Set the ContentLength property of the WebRequest.  
        request.ContentLength = byteArray.Length;

            // Get the request stream.  
            using (Stream dataStream = request.GetRequestStream())
        {
            // Write the data to the request stream.  
            dataStream.Write(byteArray, 0, byteArray.Length);
        }


        // Added to avoid error(Operation unknown) - The request was aborted: Could not create SSL/TLS secure channel. 
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

        // Get the response.  
        string result = null;
        try
        {
            // Convert the bytes to a string using UTF8 encoding.
            ServicePointManager.Expect100Continue = false;
            using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
            {
                result = new StreamReader(response.GetResponseStream()).ReadToEnd();
            }
        }
        catch(Exception e)
        {
                Console.WriteLine(e.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns the cleaned suggestions joined with '^', each followed by '^'. Blank input
        /// returns "" without any request.
        /// </summary>
        public string getSuggesstion(string strInput)
        {
            string suggestions = "";
            if (strInput.Trim() != "")
            {
                try
                {
                    strsuggestions = "";
                    paramName = new String[] {"sText","sLocale","tLocale", "delimeter", "mapID", "isMulSugg", "clientID",};
                    // Values line up with the names above: source locale "eng", delimiter "^" and
                    // multi-suggestion "true". The empty slot at index 2 is filled from tLocale on
                    // the next line.
                    paramVal = new String[] { strInput,  "eng","", "^", "", "true","gDocWord" };
                    paramVal[2] = tLocale;

                    // A failed request gives null, which becomes "" so the string steps below
                    // still run.
                    oText_replace_with = GetMultiSuggestion(paramName, paramVal) ?? "";
                    // Removes the JSON response prefix text and turns each "%^&" sequence into a
                    // space before splitting.
                    oText_replace_with = oText_replace_with.ToString().Replace("{\"response\":\"", "");
                    oText_replace_with = oText_replace_with.ToString().Replace("%^&", " ");

                    strResult = oText_replace_with.ToString().Split(saperator);

                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                    // Rejoins the non-empty pieces, each followed by '^'. Because of that trailing
                    // '^', the Split below ends with one empty element.
                    for (int i = 0; i < strResult.Count(); i++)
                    {
                        if (strResult[i] != "")
                        {
                            strsuggestions = strsuggestions + strResult[i] + "^";
                        }
                    }
                    strMultisuggestions = strsuggestions.Split('^');

                    // The last five elements are never examined. For example, pieces a to g become
                    // "a^b^c^d^e^f^g^", which splits into 8 elements, so only a, b and c are kept.
                    // With five or fewer elements the loop does not run and the result is "".
                    for (int i = 0; i < strMultisuggestions.Count() - 5; i++)
                    {
                        if (strMultisuggestions[i].EndsWith("("))
                        {
                            strMultisuggestions[i] = strMultisuggestions[i].TrimEnd('(');
                        }
                        // Strips a trailing "(", line breaks and the characters '$', '%' and '&'.
                        // Entries left blank are dropped.
                        strMultisuggestions[i] = strMultisuggestions[i].Replace("\r", "").Replace("\n", "").Replace("$", "").Replace("%", "").Replace("&", "");
                        if (strMultisuggestions[i].Trim().Length != 0)
                        {
                            suggestions += strMultisuggestions[i] + "^";
                        }

                    }
                }
                catch (WebException)
                {
                }
            }
            // "\\r" is the two-character text backslash-r, not a carriage return.
            suggestions = suggestions.Replace("\\r", "");
            return suggestions;
        }

        //SetLeverage method will reflect the contribution in Leveraging algorithm, that would add additional suggestion to the existing suggestions
        public string SetLeverage(String[] paramName, String[] paramVal)
        {
            // Create a request using a URL that can receive a post.   
            HttpWebRequest request = WebRequest.Create("https://translation-api.example/api/OAuthService/OAuthSetLeverage") as HttpWebRequest;
        
        // Set the Method property of the request to POST.  
        request.Method = "POST";
        // Create POST data and convert it to a byte array.
        request.ContentType = "application/x-www-form-urlencoded";

        // Same form-encoded body as the other request methods. The response is returned unparsed
        // to SetUserContribution.
        StringBuilder postData = new StringBuilder();

        for (int i = 0; i < paramName.Length; i++)
        {
            postData.Append(paramName[i]);
            postData.Append("=");
            postData.Append(HttpUtility.UrlEncode(paramVal[i]));
            postData.Append("&");
        }

        byte[] byteArray = Encoding.UTF8.GetBytes(postData.ToString());
        // Set the ContentLength property of the WebRequest.  
        request.ContentLength = byteArray.Length;

            // Get the request stream.  
            using (Stream dataStream = request.GetRequestStream())
        {
            // Write the data to the request stream.  
            dataStream.Write(byteArray, 0, byteArray.Length);
        }


        // Added to avoid error(Operation unknown) - The request was aborted: Could not create SSL/TLS secure channel. 
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

        // Get the response.  
        string result = null;
        try
        {
            // Convert the bytes to a string using UTF8 encoding.
            ServicePointManager.Expect100Continue = false;
            using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
            {
                result = new StreamReader(response.GetResponseStream()).ReadToEnd();
            }
        }
        catch(Exception e)
        {
                Console.WriteLine(e.Message);
            }
            return result;
        }

        /// <summary>
        /// A non-empty result ends with '^', so Split leaves a final empty string, and it is added
        /// to the list too. A blank input adds a single empty item.
        /// </summary>
        private void Button_Suggession(object sender, RoutedEventArgs e)
        {
            string result = getSuggesstion(txtContributeEngText.Text);
            lstBoxSuggestions.Items.Clear();
            string[] suggestions = result.Split('^');
            for (int i = 0; i < suggestions.Length; i++)
            {                
                lstBoxSuggestions.Items.Add(suggestions[i]);
            }
        }

        /// <summary>
        /// Posts the English and target-language text with the current user's stored credentials.
        /// Returns true only when the response contains "0(^)".
        /// </summary>
        public bool SetUserContribution(string strInput, string strOutput)
        {
            string result = "false";
            paramName = new String[] { "sText", "sLocale", "tLocale", "delimeter", "mapID", "isMulSugg", "clientID", "tText", "userID", "userPWD", "timeTakenInTranslation", "MTUsed", "initialTranslationFromMT", "Authorization" };
            // The token goes in a form field named "Authorization" with a "Bearer " prefix, not in
            // an HTTP header.
            paramVal = new String[] { strInput, "eng", tLocale, "", "gDocWord", "isMulSugg", "gDocWord", strOutput, App.ObjPageObjects.objlogin.userName, App.ObjPageObjects.objlogin.userPwd, "24", "NA", "", "Bearer "+Login.gAuthorisationToken };

            try
            {
                result = SetLeverage(paramName, paramVal);
                // If SetLeverage returns null, Contains throws NullReferenceException, which the
                // catch below handles.
                if (result.Contains("0(^)"))
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message.ToString());
            }
            // Reached only after an exception. result is then "false" or null, and
            // Convert.ToBoolean returns false for both.
            return Convert.ToBoolean(result);
        }

        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            // Leaving for home clears App.fType and resets the file-conversion page to data
            // conversion. Button_LogOut repeats this reset.
            App.mn.frmNavigation.Content = App.ObjPageObjects.ObjHome;
            App.fType = "";
            App.ObjPageObjects.ObjFileConversion.radioDataConversion.IsEnabled = true;
            App.ObjPageObjects.ObjFileConversion.radioDataConversion.IsChecked = true;
            App.ObjPageObjects.ObjFileConversion.radioTransliteration.IsChecked = false;
            App.ObjPageObjects.ObjFileConversion.radioTranslation.IsChecked = false;
        }

        private void Button_LogOut(object sender, RoutedEventArgs e)
        {
            HttpWebRequest request = WebRequest.Create("https://translation-api.example/api/OAuthService/Logout") as HttpWebRequest;

            request.Method = "POST";
            // Create POST data and convert it to a byte array.
            request.ContentType = "application/x-www-form-urlencoded";

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // Define your own key/value pairs.
            StringBuilder postData = new StringBuilder();
            // Unlike SetUserContribution, the token is sent without "Bearer " and without URL
            // encoding.
            postData.AppendFormat("Authorization={0}", Login.gAuthorisationToken);
            byte[] byteArray = Encoding.UTF8.GetBytes(postData.ToString());
            // Set the ContentLength property of the WebRequest.  
            request.ContentLength = byteArray.Length;

            string result= null;

            try
            {
                // Get the request stream.  
                using (Stream dataStream = request.GetRequestStream())
                {
                    // Write the data to the request stream.  
                    dataStream.Write(byteArray, 0, byteArray.Length);
                }
                ServicePointManager.Expect100Continue = false;
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    result = new StreamReader(response.GetResponseStream()).ReadToEnd();                    
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            // The session is treated as ended only when the body contains "true". On any failure
            // the page and stored credentials stay as they are, and no message is shown.
            if (result != null && result.Contains("true"))
            {
                App.ObjPageObjects.objlogin.userName = "";
                App.ObjPageObjects.objlogin.userPwd = "";

                txtContributeEngText.Text = "";
                txtILText.Text = "";
                lstBoxSuggestions.Items.Clear();

                MessageBox.Show("Logged out successfully.", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                App.mn.frmNavigation.Content = App.ObjPageObjects.ObjHome;
                App.fType = "";
                App.ObjPageObjects.ObjFileConversion.radioDataConversion.IsEnabled = true;
                App.ObjPageObjects.ObjFileConversion.radioDataConversion.IsChecked = true;
                App.ObjPageObjects.ObjFileConversion.radioTransliteration.IsChecked = false;
                App.ObjPageObjects.ObjFileConversion.radioTranslation.IsChecked = false;
            }
        }

        private void lstBoxSuggestions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the list leaves nothing selected, so SelectedItem can be null here.
            if (lstBoxSuggestions.SelectedItem != null)
            {
                txtILText.Text = lstBoxSuggestions.SelectedItem.ToString();
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string strEngValue = txtContributeEngText.Text.Trim();
                string strILValue = txtILText.Text.Trim();
                // Both trimmed fields must be non-empty before anything is sent.
                if(strEngValue != "" && strILValue != "")
                {                    
                    if (SetUserContribution(strEngValue, strILValue) == false)
                    {
                        MessageBox.Show("Contribution failed. Please try again!", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        MessageBox.Show("Contribution submitted successfully!", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
                else
                {
                    MessageBox.Show("Please enter some text!", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }

                // Both fields and the suggestions are cleared after either outcome, but not when
                // an exception skips these lines.
                txtContributeEngText.Text = "";
                txtILText.Text = "";
                lstBoxSuggestions.Items.Clear();
            }
            catch(Exception)
            {
                
            }
        }

        /// <summary>
        /// Maps the selected name to the locale code sent to the service. A name with no case keeps
        /// the previous tLocale.
        /// </summary>
        private void SupportedLang_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            String fLang = SupportedLang.SelectedValue.ToString();

            switch (fLang)
            {
                case "Bengali":
                    tLocale = "ben";
                    break;
                case "Gujarati":
                    tLocale = "guj";
                    break;
                case "Hindi":
                    tLocale = "hin";
                    break;
                case "Marathi":
                    tLocale = "mar";
                    break;
                case "Malayalam":
                    tLocale = "mal";
                    break;
                case "Punjabi":
                    tLocale = "pan";
                    break;

                case "Kannada":
                    tLocale = "kan";
                    break;
                case "Tamil":
                    tLocale = "tam";
                    break;
                case "Telugu":
                    tLocale = "tel";
                    break;
                case "Odia":
                case "Oriya":
                    tLocale = "ori";
                    break;
                case "Assamese":
                    tLocale = "asm";
                    break;
            }
            // Clearing prevents a translation or suggestions for the previous language from being
            // submitted under the new one.
            txtILText.Text = "";
            lstBoxSuggestions.Items.Clear();
        }
    }
}
