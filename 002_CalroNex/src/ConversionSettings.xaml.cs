/*
 * A dialog that records where converted columns go. btnOk_Click sets App.conversionInfo.setting to
 * 1, 2 or 3 with a matching settingText, based on the checked radio button.
 * ColumnSelection.ValidateAndAssign later reads setting 2 to keep target column names unchanged.
 */
using System.Windows;

namespace CalroNex
{
    /// <summary>
    /// Interaction logic for ConversionSettings.xaml
    /// </summary>
    public partial class ConversionSettings : Window
    {
        public ConversionSettings()
        {
            InitializeComponent();

            // With conversionOption 2, the common-table choice is hidden, so only settings 1 and 2
            // can be picked.
            if (App.conversionInfo.conversionOption == 2)
            {
                radioCreateNewCommon.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (radioAddToExisting.IsChecked == true)
            {
                App.conversionInfo.setting = 1;
                App.conversionInfo.settingText = "Add columns in source table";
            }
            else if (radioCreateSeperate.IsChecked == true)
            {
                App.conversionInfo.setting = 2;
                App.conversionInfo.settingText = "Separate table for each language";
            }
            else if (radioCreateNewCommon.IsChecked == true)
            {
                App.conversionInfo.setting = 3;
                App.conversionInfo.settingText = "Common table for all languages";
            }
            // If no radio button is checked, setting and settingText keep their previous values.
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel closes without changing App.conversionInfo.
            Close();
        }
    }
}
