namespace Babilon.Szerver.Properties {
    /// <summary>
    ///   Egy erősen típusos erőforrásosztály keresések lefordítására szolgál egyesített erőforrásokon - stb.
    /// </summary>
    // Az osztályt az osztály a ResGen vagy a Visual Studio automatikusan generálta.
    // A Tag módosításához a ResGen programot kell újrafuttatni, a Visual Studio rendszert pedig újraépíteni.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   A gyorsítótárban lévő, erősen típusos erőforrás-osztályok által használt ResourceManager-példány visszaadása.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Babilon.Szerver.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Felülírja az aktuális szál CurrentUICulture tulajdonságát az összes
        ///   erőforrás-kereséshez, amely eme erősen típusos erőforrás-osztályt használja.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Bitmap done {
            get {
                object obj = ResourceManager.GetObject("done", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap inprogress {
            get {
                object obj = ResourceManager.GetObject("inprogress", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Settings_XSD {
            get {
                return ResourceManager.GetString("Settings_XSD", resourceCulture);
            }
        }
        
        internal static string SettingsResource {
            get {
                return ResourceManager.GetString("SettingsResource", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap waiting {
            get {
                object obj = ResourceManager.GetObject("waiting", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
