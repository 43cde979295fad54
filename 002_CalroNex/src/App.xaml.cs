using System;
using System.IO;
using System.Windows;
using CalroNex.Utility;

namespace CalroNex
{
    using Excel8 = global::Excel8.Interop;
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Stores information about the current processing.
        /// </summary>
        internal static ConversionInfo conversionInfo = new ConversionInfo();
        /// <summary>
        /// It stores the connection information
        /// </summary>
        internal static ConnectionInfo connectionInfo = new ConnectionInfo();

        /// <summary>
        /// Stores the data conversion page url
        /// </summary>
        public static string curr_URL_DataConversion = string.Empty;
        /// <summary>
        /// Stores the transliteration page url
        /// </summary>
        public static string curr_URL_Transliteration = string.Empty;
        /// <summary>
        /// Stores the translation page url
        /// </summary>
        public static string curr_URL_Translation = string.Empty;
        /// <summary>
        /// Stores the applications current page
        /// </summary>
        internal static PageObjects ObjPageObjects = new PageObjects();

        /// <summary>
        /// Stores the localization
        /// </summary>
        public static string lang_mn = string.Empty;
        /// <summary>
        /// Stores the language service value
        /// </summary>
        public static string lang_service = string.Empty;
        #region Declarations

        /// <summary>
        /// Reference to the main window
        /// </summary>
        public static MainWindow mn;

        internal static string status = string.Empty;

        /// <summary>
        /// Declare static variable for Application .
        /// </summary>
        /// <remarks></remarks>
        public static bool IsProcessing = false;
        /// <summary>
        /// Progress state is static so every page reads the same values.
        /// </summary>
        public static int ProgressMax = 0;
        public static int ProgressValue = 0;
        public static bool IsSetMax = false;
        public static bool ResetProgressBar = false;
        internal static int dataSize = 0;
        internal static int noOfRecords = 0;

        /// <summary>
        /// This stays "Unknown" until a version is assigned, so it is never null.
        /// </summary>
        internal static string versionInfo = "Unknown";

        /// <summary>
        /// Static variable to hold the output type as local"DownloadData", Server"BulkData" and dummy row"Dummy" 
        /// </summary>
        internal static string fType = String.Empty;

        #region ExcelVariables
        /// <summary>
        /// These Excel interop objects are static, so they stay referenced for the life of the
        /// process unless set back to null.
        /// </summary>
        public static Excel8.Application app;
        public static Excel8.Workbooks workbooks;
        public static Excel8.Workbook workbook;
        public static Excel8.Worksheets workSheets;
        public static Excel8.Worksheet workSheet;
        #endregion

        /// <summary>
        /// These start as null rather than empty, unlike the string fields above, so callers must
        /// check for null before using them.
        /// </summary>
        internal static string xmlData;
        internal static Converter con;
        internal static string supported_locales;
        internal static string supported_translation_locales;

        internal static string OutputDir = string.Empty;

        /// <summary>
        /// There is one shared reader and one shared writer for the whole application, so only one
        /// of each can be held at a time.
        /// </summary>
        internal static StreamReader reader;
        internal static StreamWriter writer;

        #endregion

    }
}
