/*
 * Holds shared page instances, all but ObjProgress created together when PageObjects is
 * constructed, so navigation can reuse them; MainWindow displays ObjHome from App.ObjPageObjects.
 */
using System;

namespace CalroNex.Utility
{
    class PageObjects
    {
        internal Progress ObjProgress = null;
        internal ColumnSelection ObjColumnSelection = new ColumnSelection();
        internal Summary ObjSummary = new Summary();        
        internal SQLConversion ObjSQLConversion = new SQLConversion();
        internal FileConversion ObjFileConversion = new FileConversion();
        internal Login objlogin = new Login();
        internal ContributionWithSuggession objcontribution = new ContributionWithSuggession();
        internal Home ObjHome = new Home();
        public PageObjects()
        {
        }
    }
}
