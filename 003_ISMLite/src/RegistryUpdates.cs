using System;
using System.Reflection;
using Microsoft.Win32;

namespace ISMLite
{
    /// <summary>
    /// The program's settings under HKEY_CURRENT_USER\Software\ISMBasic: the STRUCT_DLL fields and
    /// the custom keyboard in Settings, the per-language values in Languages\&lt;name&gt; and its
    /// Fonts subkey.
    /// </summary>
    public static class RegistryUpdates
    {
        public const string RootKey = @"Software\ISMBasic";
        const string SettingsKey = "Settings";

        // Fields missing from the registry keep the value they have in the struct.
        public static void ReadRegistrySettings(ref STRUCT_DLL s)
        {
            object boxed = s;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RootKey + @"\" + SettingsKey))
            {
                if (key == null)
                    return;
                foreach (FieldInfo field in typeof(STRUCT_DLL).GetFields())
                {
                    object value = key.GetValue(field.Name);
                    if (value != null)
                        field.SetValue(boxed, Convert.ChangeType(value, field.FieldType));
                }
            }
            s = (STRUCT_DLL)boxed;
        }

        // Returns "" when the key or the value is absent.
        public static string ReadRegistry(string subKey, string valueName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RootKey + @"\" + subKey))
            {
                object value = key == null ? null : key.GetValue(valueName);
                return value == null ? "" : value.ToString();
            }
        }

        public static void WriteToRegistry(string subKey, string valueName, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RootKey + @"\" + subKey))
            {
                key.SetValue(valueName, value ?? "");
            }
        }

        // Writes the field named by strField, or every field for "ALL"; a null string is written
        // as "".
        public static void WriteToRegistry(ref STRUCT_DLL s, string strField)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RootKey + @"\" + SettingsKey))
            {
                foreach (FieldInfo field in typeof(STRUCT_DLL).GetFields())
                {
                    if (strField == "ALL" || strField == field.Name)
                        key.SetValue(field.Name, field.GetValue(s) ?? "");
                }
            }
        }
    }
}
