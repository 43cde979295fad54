/*
 * Fills a WPF page with a pre-conversion summary (database, table, new table name, output format,
 * chosen columns) read from shared App state. The back button returns to column selection and the
 * convert button starts the conversion. Both switch pages by setting the main window frame's
 * content to page objects held in App.ObjPageObjects.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CalroNex
{
    /// <summary>
    /// Interaction logic for Summary.xaml
    /// </summary>
    public partial class Summary : Page
    {
        public Summary()
        {
            InitializeComponent();
        }
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            App.mn.frmNavigation.Content = App.ObjPageObjects.ObjColumnSelection;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Reset first, because Loaded can fire again each time the page is shown, and
            // appending would duplicate the text.
            txtSummary.Text = "";
            txtSummary.Text += "Database name : " + App.connectionInfo.Database;
            txtSummary.Text += "\nTable name : " + App.conversionInfo.TableName;
            txtSummary.Text += "\nNew table name after conversion : " + App.conversionInfo.NewTableName;
            txtSummary.Text += "\nOutput Format: " + App.conversionInfo.settingText;
            txtSummary.Text += "\nColumns to convert : ";
            // The first column sits on the "Columns to convert" line; later ones get their own
            // indented lines, e.g. columns A, B give " 1. A" then "2. B" below.
            for (int i = 0; i < App.conversionInfo.ColumnsToConvertCount; i++)
            {
                string columnname = App.conversionInfo.ColumnsToConvert[i].Name;
                if (i == 0)
                    txtSummary.Text += " " + (i + 1) + ". " + columnname;
                else
                    txtSummary.Text += "\n\t                   " + (i + 1) + ". " + columnname;
            }
        }

        private void btnConvert_Click(object sender, RoutedEventArgs e)
        {
            // A fresh Progress page is built on every click and stored before it is shown.
            App.ObjPageObjects.ObjProgress = new Progress(App.mn);
            App.mn.frmNavigation.Content = App.ObjPageObjects.ObjProgress;
        }
    }
}
