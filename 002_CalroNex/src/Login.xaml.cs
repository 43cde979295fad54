/*
 * Runs the sign-in page. A member's typed name and password are posted as a form to an OAuth login
 * service, and a reply containing "access_token" moves the navigation frame on to the contribution
 * page; a guest skips the service entirely. Validate stores the returned token in the static
 * gAuthorisationToken, and ChangePassword later sends it back as a Bearer value, so a password
 * change needs a successful Validate earlier in the same process. Changing a password takes two
 * clicks: btnChangePasssword_Click validates the user and reveals the extra fields, then
 * Change_Click checks them locally before calling ChangePassword.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Data;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using Ionic.Zip;
namespace CalroNex
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : Page
    {
        /// <summary>
        /// Trimmed copies of the entered credentials, overwritten by each OK, change-password or
        /// guest click; the guest path sets both to "guest".
        /// </summary>
        public string userName, userPwd;
        /// <summary>
        /// Static so it outlives this page instance. It is set only in Validate, once the reply has
        /// parsed as JSON, and read by ChangePassword. It is left unchanged when the request or the
        /// parsing throws.
        /// </summary>
        public static string gAuthorisationToken;
        /// <summary>
        /// Created once in the constructor; the handlers set its Member or Guest flag before
        /// navigating.
        /// </summary>
        User user;
        public Login()
        {
            InitializeComponent();
            user = new User();
        }

        /// <summary>
        /// Returns the raw JSON reply when it contains the text "access_token", and the fixed
        /// string "Unauthorise User" otherwise, so callers test the result with
        /// Contains("access_token") rather than parsing it. Null arguments are sent as empty
        /// values. Example: an error status makes GetResponse throw a WebException, json stays
        /// null, and the method returns "Unauthorise User".
        /// </summary>
        public string Validate(string UserName, string Password)
        {
            var httpWebRequest = (HttpWebRequest)WebRequest.Create("https://auth.example/api/OAuthService/LoginService");            
            httpWebRequest.Method = "POST";           
            httpWebRequest.ContentType = "application/x-www-form-urlencoded";
            // This is a process-wide setting on ServicePointManager, so it affects every later
            // request made by the application, not just this one.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;           
            var sb = new StringBuilder();
            // Each user value is percent-escaped so that characters such as & or = in a password
            // cannot split the form; for example "a&b" is sent as "a%26b". The grant type and
            // profile are fixed literals.
            sb.AppendFormat("UserName={0}&PassWord={1}&grant_type={2}&UserProfile={3}", Uri.EscapeDataString(UserName ?? ""), Uri.EscapeDataString(Password ?? ""), "password", "lpmfdashboard");
            byte[] data = Encoding.UTF8.GetBytes(sb.ToString());
           
            // ContentLength must be the UTF-8 byte count, not the string length, because non-ASCII
            // characters take more than one byte.
            httpWebRequest.ContentLength = data.Length;
            string json;
            json = null;
            try
            {
                    // The connection opens here, inside the try. A network failure at this point
                    // leaves json null and is turned into "Unauthorise User".
                    using (var stream = httpWebRequest.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                    using (var httpResponse = httpWebRequest.GetResponse() as HttpWebResponse)
                    {                        
                        json = new StreamReader(httpResponse.GetResponseStream()).ReadToEnd();
                        // If the reply is not a JSON object, Parse throws after json has already
                        // been set, so the text check below still runs on the raw reply.
                        dynamic data1 = JObject.Parse(json);
                        gAuthorisationToken =  data1["access_token"];
                    }
            }
                     
            catch (Exception e) { Console.WriteLine(e.Message); }
            if (json == null)            
                return "Unauthorise User";
            // The check is a substring test on the raw reply text, not a look at the parsed
            // access_token field.
            if (json.Contains("access_token"))
                return json;
            else
               return "Unauthorise User";

        }

        /// <summary>
        /// Member login: a successful Validate marks the user as a member and navigates to the
        /// contribution page through the application's shared frame. A failed check and any
        /// exception show the same message, so the user cannot tell a network error from a wrong
        /// password.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both values are trimmed, so leading or trailing spaces typed in the password box
                // are not sent to the service.
                userName = txtUserName.Text.Trim().ToString();
                userPwd = txtPwd.Password.Trim().ToString();
                if (Validate(userName,userPwd).Contains("access_token"))
                {
                    user.Member = true;
                    App.mn.frmNavigation.Content = App.ObjPageObjects.objcontribution;
                }
                else
                {
                    System.Windows.MessageBox.Show("Invalid username or password. Please try again.", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }
            
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Invalid username or password. Please try again.", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
        }

        /// <summary>
        /// Navigates home and restores the conversion page to its default: data conversion enabled
        /// and selected, the other two options cleared, and the file type emptied. The credential
        /// and change-password controls are hidden until btnmember_Click shows the login fields
        /// again.
        /// </summary>
        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            App.mn.frmNavigation.Content = App.ObjPageObjects.ObjHome;
            App.fType = "";
            App.ObjPageObjects.ObjFileConversion.radioDataConversion.IsEnabled = true;
            App.ObjPageObjects.ObjFileConversion.radioDataConversion.IsChecked = true;
            App.ObjPageObjects.ObjFileConversion.radioTransliteration.IsChecked = false;
            App.ObjPageObjects.ObjFileConversion.radioTranslation.IsChecked = false;
            lblUserName.Visibility = System.Windows.Visibility.Hidden;
            lblPassword.Visibility = System.Windows.Visibility.Hidden;
            lbloldpwd.Visibility = System.Windows.Visibility.Hidden;
            lblnewPwd.Visibility = System.Windows.Visibility.Hidden;
            lblretypePwd.Visibility = System.Windows.Visibility.Hidden;
            txtPwd.Visibility = System.Windows.Visibility.Hidden;
            txtUserName.Visibility = System.Windows.Visibility.Hidden;
            oldpwd.Visibility = System.Windows.Visibility.Hidden;
            newPwd.Visibility = System.Windows.Visibility.Hidden;
            RetypePwd.Visibility = System.Windows.Visibility.Hidden;
            btnChangePasssword.Visibility = System.Windows.Visibility.Hidden;
            btnok.Visibility = System.Windows.Visibility.Hidden;
            Change.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Guest access calls no service and leaves gAuthorisationToken untouched; it only flags
        /// the user as a guest and navigates.
        /// </summary>
        private void Guest_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                user.Guest = true;
                userName = "guest";
                userPwd = "guest";
                App.mn.frmNavigation.Content = App.ObjPageObjects.objcontribution;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message.ToString());
            }
        }

        /// <summary>
        /// Reveals the login form and moves keyboard focus to the user name box. The
        /// change-password fields stay as they are until btnChangePasssword_Click shows them.
        /// </summary>
        private void btnmember_Click(object sender, RoutedEventArgs e)
        {

            try
            { 
                Guest.Visibility = System.Windows.Visibility.Visible;
                btnmember.Visibility = System.Windows.Visibility.Visible;
                btnok.Visibility = System.Windows.Visibility.Visible;
                lblUserName.Visibility = System.Windows.Visibility.Visible ;
                lblPassword.Visibility = System.Windows.Visibility.Visible ; 
                txtUserName.Visibility = System.Windows.Visibility.Visible ;
                txtPwd.Visibility = System.Windows.Visibility.Visible ; 
                btnChangePasssword.Visibility = System.Windows.Visibility.Visible ; 
                txtUserName.Focus() ; 
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message.ToString());
            }
        }

        /// <summary>
        /// First step of a password change. The current credentials are checked against the login
        /// service, which also refreshes the gAuthorisationToken that ChangePassword needs. An
        /// empty name or the literal "guest" is refused before any request is made.
        /// </summary>
        private void btnChangePasssword_Click(object sender, RoutedEventArgs e)
        {
            userName = txtUserName.Text.Trim().ToString();
            userPwd = txtPwd.Password.Trim().ToString();           
            // The test uses the untrimmed text, so a name made only of spaces passes here but is
            // sent to Validate as an empty value.
            if (txtUserName.Text.Length > 0 && txtUserName.Text.ToString() != "guest")               
             {
                if (Validate(userName, userPwd).Contains("access_token"))
                {
                    user.Member = true;
                    oldpwd.Visibility = System.Windows.Visibility.Visible ;           
                    newPwd.Visibility = System.Windows.Visibility.Visible ;
                    RetypePwd.Visibility = System.Windows.Visibility.Visible ; 
                    oldpwd.Visibility = System.Windows.Visibility.Visible ;
                    Change.Visibility = System.Windows.Visibility.Visible ;
                    lbloldpwd.Visibility = System.Windows.Visibility.Visible ;
                    lblretypePwd.Visibility = System.Windows.Visibility.Visible ; 
                    lblnewPwd.Visibility = System.Windows.Visibility.Visible ; 
                    PasswordGuideLine.Visibility = System.Windows.Visibility.Visible ;
                }
                else
                {
                    System.Windows.MessageBox.Show("Invalid username or password. Please try again.", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }
            else
            {
                System.Windows.MessageBox.Show("Please enter the Username first.", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
        }
        /// <summary>
        /// Second step: all three boxes must be non-empty, the old password must equal the login
        /// box, and the new one must equal its retype. Each failure shows its own message before
        /// any request is made.
        /// </summary>
        private void Change_Click(object sender, RoutedEventArgs e)
        {
            if (oldpwd.Password.Length > 0 && newPwd.Password.Length > 0 && RetypePwd.Password.Length > 0)
            {
                {
                      // Compares against the raw login box rather than the trimmed userPwd, so
                      // both sides include any spaces the user typed.
                      if (oldpwd.Password ==txtPwd.Password)
                      {
                          if (newPwd.Password == RetypePwd.Password)
                          {                            
                               // Success is detected only by the text "true" in the reply. Any
                               // other reply, or null when the service refused (ChangePassword has
                               // then shown its message), leaves the user on this page.
                               if((ChangePassword(oldpwd.Password, newPwd.Password, RetypePwd.Password) ?? "").Contains("true"))
                                {
                                    System.Windows.MessageBox.Show("Password change Successfully");
                                    App.mn.frmNavigation.Content = App.ObjPageObjects.objcontribution;
                                }
                            }
                          else
                          {
                            System.Windows.MessageBox.Show("New password and retyped password do not match.", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            return;
                          }
                      }
                      else
                      {
                          System.Windows.MessageBox.Show("password and old password do not match.", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                         return;
                      }
                   
                }
               
            }
            else
            {
                System.Windows.MessageBox.Show("Please enter the password.", "GIST Data Converter", MessageBoxButton.OK, MessageBoxImage.Asterisk);
               return;
            }
        }

        /// <summary>
        /// Posts the old, new and confirmation passwords, with the stored token as a Bearer value
        /// inside the form body rather than in an HTTP header. Returns the raw reply text, or null
        /// after showing a message when the request throws, for example on an error status; callers
        /// must allow for null.
        /// </summary>
        public string ChangePassword(string Password,string NewPassword,string RetypePassword)
        {
            var httpWebRequest = (HttpWebRequest)WebRequest.Create("https://auth.example/api/OAuthService/OAuthChangePassword");
            httpWebRequest.Method = "POST";
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            httpWebRequest.ContentType = "application/x-www-form-urlencoded";
            var sb = new StringBuilder();
            // The Bearer prefix and the token are escaped together, so the space after Bearer is
            // sent as %20.
            sb.AppendFormat("OldPassword={0}&NewPassword={1}&ConfirmPassword={2}&Authorization={3}&UserProfile={4}", Uri.EscapeDataString(Password ?? ""), Uri.EscapeDataString(NewPassword ?? ""), Uri.EscapeDataString(RetypePassword ?? ""), Uri.EscapeDataString("Bearer " + gAuthorisationToken), "lpmfdashboard");
            byte[] data = Encoding.UTF8.GetBytes(sb.ToString());
            httpWebRequest.ContentLength = data.Length;
            string json;
            json = null;
            try
            {
                using (var stream = httpWebRequest.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
                using (var httpResponse = httpWebRequest.GetResponse() as HttpWebResponse)
                {
                    json = new StreamReader(httpResponse.GetResponseStream()).ReadToEnd();
                }
            }
            catch (Exception e) { System.Windows.MessageBox.Show("Please enter valid password"); }       
            return json;

        }

    }
}
