/*
 * Holds window and log settings in static fields and persists them to an XML file at
 * Program.SettingsFilePath. The static constructor fills in defaults first, so every field is
 * usable even if LoadSettings is never called or the file is absent. LoadSettings then replaces
 * only the sections it finds, and SaveSettings writes all three sections into a new document.
 */
using System;
using System.IO;
using TalsaTix.Classes;
using TalsaTix.Xml;

namespace Babilon.Szerver
{
    public static class ProgramSettings
    {
        public static XmlExtendedDocument XmlSettings;

        public static SettingsWindowForm WindowSettings;
        public static LogSettings ProgramLogSettings;
        public static LogSettings DeviceLogSettings;
        static ProgramSettings()
        {
            XmlSettings = new XmlExtendedDocument(false);
            WindowSettings = new SettingsWindowForm();
            ProgramLogSettings = new LogSettings() {Name="PROGRAM_LOG" };
            DeviceLogSettings = new LogSettings() { Name = "DEVICE_LOG" };
        }
        public static void LoadSettings()
        {
            try
            {
                if (File.Exists(Program.SettingsFilePath))
                {
                    XmlSettings.Load(Program.SettingsFilePath);
                    if (XmlSettings.SelectSingleNode(string.Format("SETTINGS/{0}", "WINDOW")) != null)
                        WindowSettings = new SettingsWindowForm((XmlExtendedElement)XmlSettings.SelectSingleNode(string.Format("SETTINGS/{0}", "WINDOW")));
                    // Each LOG_SETTINGS node is matched by its NAME attribute; unknown names are
                    // ignored, and if a name repeats, the last node wins. A node without NAME
                    // throws, and the catch ends loading while keeping whatever was already
                    // applied.
                    foreach (XmlExtendedElement node in XmlSettings.SelectNodes(string.Format("SETTINGS/{0}", "LOG_SETTINGS")))
                    {
                        if (node.Attributes["NAME"].Value == "PROGRAM_LOG")
                        {
                            ProgramLogSettings = new LogSettings(node);
                        }
                        else if (node.Attributes["NAME"].Value == "DEVICE_LOG")
                        {
                            DeviceLogSettings = new LogSettings(node);
                        }
                    }
                }
            }
            catch (Exception E)
            {
                Program.LogException(E, "LoadSettings", "Hiba a settings file beolvasásakor");
            }
        }
        
        public static void SaveSettings()
        {
            try
            {
                // A new document is built rather than reusing XmlSettings, so the saved file
                // contains only the sections written here.
                XmlExtendedDocument saveXMLFile = new XmlExtendedDocument(false);
                XmlExtendedElement element = (XmlExtendedElement)saveXMLFile.AddNodeWithPath("SETTINGS");
                WindowSettings.SaveToXml(element);
                ProgramLogSettings.SaveToXml(element);
                DeviceLogSettings.SaveToXml(element);
                saveXMLFile.Save(Program.SettingsFilePath);
            }
            catch (Exception E)
            {
                Program.LogException(E, "SaveSettings", "Hiba a settings file mentésekor");
            }
        }
    }
}
