/*
 * Holds the options and counters for one conversion run: translation direction, English and
 * Marathi column names, new-table naming and create/drop choices, primary key handling, and counts
 * of total, converted and unconverted files. The constructor fills both 50-slot column arrays, so
 * every slot holds a ColumnDetails object before any caller reads it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CalroNex.Utility;

namespace CalroNex
{
    class ConversionInfo
    {
        internal string TransDirection;
        internal string ColumnEnglish;
        internal string ColumnMarathi;
        internal int ColumnsToConvertCount;
        internal string NewTablePrefix
        { get { return newTablePrefix; } }
        internal bool GetPKFromNewTable;
        internal bool AddPKColumn;
        public int totalFiles;
        public int filesConverted;
        public int filesNotConverted;
        /// <summary>
        /// NewTablePrefix exposes this value read-only, and this class never assigns it after
        /// initialization.
        /// </summary>
        private String newTablePrefix = "Unicode_";
        internal string TableName { get; set; }
        internal string NewTableName { get; set; }
        internal bool IsTableExists;
        internal int setting = 2;
        internal int conversionOption = 2;
        internal ColumnDetails[] ColumnsToConvert = new ColumnDetails[50];
        internal ColumnDetails[] ColumnsToConvertNew = new ColumnDetails[50];
        internal bool boolCreateNewTable;
        internal bool boolDropTable;
        internal bool HasPrimaryKey;
        internal ArrayList PrimaryKeyColumns = new ArrayList();
        internal string locale = "";
        internal bool tableExists;
        internal List<string> TablesList = new List<string>();
        internal string strFontType;
        internal string strScriptCode;
        internal string settingText = "Separate table for each language";

        public ConversionInfo()
        {
            for (int i = 0; i < 50; i++)
            {
                ColumnsToConvert[i] = new ColumnDetails();
                ColumnsToConvertNew[i] = new ColumnDetails();
            }
        }
          
    }
}
