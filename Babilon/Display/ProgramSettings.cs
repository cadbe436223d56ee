/*
 * Keeps the program's window settings in an XML file at Program.SettingsFilePath. The static
 * constructor gives WindowSettings a default SettingsWindow before LoadSettings runs; LoadSettings
 * replaces it only when the file exists and has a SETTINGS/WINDOW node, and SaveSettings writes it
 * back under a new SETTINGS root. Both methods log exceptions instead of throwing them.
 */
using System;
using TalsaTix.Classes;
using TalsaTix.Xml;
using System.IO;

namespace Babilon.Display
{
    public static class ProgramSettings
    {
        public static XmlExtendedDocument XmlSettings;

        static ProgramSettings()
        {
            XmlSettings = new XmlExtendedDocument(false);
            WindowSettings = new SettingsWindow();
        }

        #region ALLASZTÁSI ÉLETCIKLUS
        public static void LoadSettings()
        {
            try
            {
                if (File.Exists(Program.SettingsFilePath))
                {
                    XmlSettings.Load(Program.SettingsFilePath);
                    // A missing file or node leaves the current WindowSettings in place, which is
                    // the default from the static constructor unless it was replaced earlier.
                    if (XmlSettings.SelectSingleNode("SETTINGS/WINDOW") != null)
                        WindowSettings = new SettingsWindow((XmlExtendedElement)(object)XmlSettings.SelectSingleNode("SETTINGS/WINDOW"));
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "LoadSettings", "Hiba a settings file beolvasásakor");
            }
        }

        public static void SaveSettings()
        {
            try
            {
                // A fresh document is built for each save rather than reusing XmlSettings, so
                // XmlSettings keeps the content of the last loaded file and the saved file holds
                // only what WindowSettings writes.
                XmlExtendedDocument xmlSettings = new XmlExtendedDocument(false);
                XmlExtendedElement xectl = (XmlExtendedElement)(object)xmlSettings.AddNodeWithPath("SETTINGS");

                WindowSettings.SaveToXml(xectl);

                Program.CheckAndCreateDirecory(Program.SettingsFolderPath);
                xmlSettings.Save(Program.SettingsFilePath);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "SaveSettings", "Hiba a settings file mentésekor");
            }
        }
        #endregion

        public static SettingsWindow WindowSettings;
    }
}
