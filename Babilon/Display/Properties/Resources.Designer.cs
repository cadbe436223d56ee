namespace Babilon.Display.Properties {
    using System;
    
    
    /// <summary>
    ///   Egy olyan erősen kötött erőforrás-osztály, amely többek között helyettesítő karakterrel definiált nyelvi 
    ///   lekérdezésekhez is használható. Ez az osztály az erősen kötött erőforrás-osztályt építő 
    ///   ResGen vagy az olyan fejlesztői eszköz által lett létrehozva, mint a Visual Studio .NET.
    ///   Az a rendszer által létrehozott osztály minden, tagnév magja, nyelvi környezete 
    ///   és más erőforrás-azonosító megváltoztatását. Ehelyett módosítson valaki a 
    ///   .ResX fájlt, majd futtasson újra a ResGen parancsot a Visual Studio .NET fejlesztési környezetén kívül, 
    ///   vagy használja az Egyéni eszközök tulajdonságlapját.
    /// </summary>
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
        ///   Visszaadja az ebben az osztályban használt, cache-elt ResourceManager példányt.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Babilon.Display.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Felülírja az aktuális szál CurrentUICulture tulajdonságát az erőforrások 
        ///   keresési erőforrásaihoz az összes erőforrás ezen erősen kötött osztálya segítségével végzett kereséséhez.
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
        
        /// <summary>
        ///   A(z) System.Drawing.Bitmap típusú helyettesített 
        ///   lokalizált erőforrás keresése.
        /// </summary>
        internal static System.Drawing.Bitmap GSDisplay {
            get {
                object obj = ResourceManager.GetObject("GSDisplay", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   A(z) System.Drawing.Bitmap típusú helyettesített 
        ///   lokalizált erőforrás keresése.
        /// </summary>
        internal static System.Drawing.Bitmap GSDisplayArrow {
            get {
                object obj = ResourceManager.GetObject("GSDisplayArrow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   A(z) System.Drawing.Bitmap típusú helyettesített 
        ///   lokalizált erőforrás keresése.
        /// </summary>
        internal static System.Drawing.Bitmap GSDisplayRefresh {
            get {
                object obj = ResourceManager.GetObject("GSDisplayRefresh", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   A(z) System.Drawing.Bitmap típusú helyettesített 
        ///   lokalizált erőforrás keresése.
        /// </summary>
        internal static System.Drawing.Bitmap GSDisplayReturn {
            get {
                object obj = ResourceManager.GetObject("GSDisplayReturn", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///    Keres egy lokalizált karakterláncot.
        /// </summary>
        internal static string map {
            get {
                return ResourceManager.GetString("map", resourceCulture);
            }
        }
        
        /// <summary>
        ///   A(z) (Ikon) típusú helyettesített lokalizált erőforrás keresése.
        /// </summary>
        internal static System.Drawing.Icon ProgramIcon {
            get {
                object obj = ResourceManager.GetObject("ProgramIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Keres egy (&lt;!--
        ///
        ///Ez a feltöltött fájl BOM formájában van (Byte Order Mark) utf8 kódlapon.--&gt;&lt;Settings&gt;
        ///  &lt;Programs available=&quot;181&quot;&gt;
        ///    &lt;Program name=&quot;ALARM&quot; n=&quot;Riasztás&quot; EvenRows=&quot;false&quot; NumberOfColumns=&quot;1&quot; /&gt;
        ///    &lt;Program name=&quot;RDY&quot; n=&quot;Készenlét&quot; EvenRows=&quot;false&quot; NumberOfColumns=&quot;1&quot; /&gt;
        ///    &lt;Program name=&quot;FP&quot; n=&quot;Akkutöltő meghibásodás&quot; EvenRows=&quot;false&quot; NumberOfColumns=&quot;1&quot; /&gt;
        ///    &lt;Program name=&quot;MSTFAULT&quot; n=&quot;Hálózat meghibásodás&quot; EvenRows=&quot;false&quot; NumberOfColumns=&quot;1&quot; /&gt;
        ///    &lt;Program name=&quot;TERM&quot; n=&quot;Szabotázs&quot; EvenRows=&quot;false&quot; NumberOfColumns=&quot;1&quot; /&gt;
        ///    &lt;Program name=&quot;BATLOW&quot; n=&quot;Alacsony akku&quot; EvenRows= [rest of string was truncated]&quot;;.
        /// </summary>
        internal static string Settings_XSD {
            get {
                return ResourceManager.GetString("Settings_XSD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Keres egy (&lt;!--
        ///
        ///Ez a feltöltött fájl BOM formájában van (Byte Order Mark) utf8 kódlapon.--&gt;&lt;Settings&gt;
        ///  &lt;Programs available=&quot;181&quot;&gt;
        ///    &lt;Program name=&quot;ALARM&quot; n=&quot;Riasztás&quot; EvenRows=&quot;false&quot; NumberOfColumns=&quot;1&quot; /&gt;
        ///    &lt;Program name=&quot;RDY&quot; n=&quot;Készenlét&quot; EvenRows=&quot;false&quot; NumberOfColumns=&quot;1&quot; /&gt;
        ///    &lt;Program name=&quot;FP&quot; n=&quot;Akkutöltő meghibásodás&quot; EvenRows=&quot;false&quot; NumberOfColumns=&quot;1&quot; /&gt;
        ///    &lt;Program name=&quot;MSTFAULT&quot; n=&quot;Hálózat meghibásodás&quot; EvenRows=&quot;false&quot; NumberOfColumns=&quot;1&quot; /&gt;
        ///    &lt;Program name=&quot;TERM&quot; n=&quot;Szabotázs&quot; EvenRows=&quot;false&quot; NumberOfColumns=&quot;1&quot; /&gt;
        ///    &lt;Program name=&quot;BATLOW&quot; n=&quot;Alacsony akku&quot; EvenRows= [rest of string was truncated]&quot;;.
        /// </summary>
        internal static string SettingsResource {
            get {
                return ResourceManager.GetString("SettingsResource", resourceCulture);
            }
        }
    }
}
