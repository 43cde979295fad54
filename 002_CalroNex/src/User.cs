/*
 * Keeps the guest and member flags in static fields, so every User instance reads and writes the
 * same two values, and Login greets whichever one is set.
 */
using System;

namespace CalroNex
{
    class User
    {
         static bool bGuest;
         static bool bMember;
        
         public User()
         {
         }


         public bool Guest
         {
             set { bGuest = value; }
             get { return bGuest; }
         }
         public bool Member
         {
             set { bMember = value; }
             get { return bMember; }
         }


         /// <summary>
         /// Method for user Login.
         /// </summary>
         public bool Login()
         {
             // Guest is checked first, so with both flags set the guest greeting is shown; with
             // neither set, false is returned and no message appears.
             if (bGuest)
             {
                 System.Windows.MessageBox.Show("Welcome guest!", "GIST Data Converter", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                 return true;
             }
             else if (bMember)
             {
                 System.Windows.MessageBox.Show("Welcome member!", "GIST Data Converter", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                 return true;
             }
             else
                 return false;
         }
    }

   
}
