/*
 * Builds the archive screen's navigation: a tree view (tv) and a matching menu whose entries each
 * lead to a hidden tab in tc that holds one report control. CreateTreeView must run first. It sets
 * _menu, fills the two dictionaries keyed by ArchivumTipus and creates the report controls that
 * Init uses. SelectArchivumTipus needs the dictionary entries it fills. A menu click goes through
 * SelectArchivumTipus, which selects a tree item, and selecting a leaf item sets the title and
 * shows its tab.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

namespace Babilon.Display.Archivum
{
    /// <summary>
    /// Interaction logic for UCFormArchivum.xaml
    /// </summary>
    public partial class UCFormArchivum : UCForm
    {
        MyFunctionMenuItem _menu;
        /// <summary>
        /// Tree item for each archive type, used to attach children to their category and to select
        /// items by type; each type can be added only once.
        /// </summary>
        Dictionary<ArchivumTipus, TreeViewItem> _dictTreeViewItem;
        /// <summary>
        /// Menu entry for each archive type, so leaf entries nest under their category's entry as
        /// they do in the tree.
        /// </summary>
        Dictionary<ArchivumTipus, MyFunctionMenuItem> _dictMenu;

        /// <summary>
        /// These stay null until CreateTreeView creates them, so calling Init earlier fails.
        /// </summary>
        UCArchivumEszkozMenetlevel UCArchivumEszkozMenetlevel;
        UCArchivumJarmuEgyszerusitettMenetlevel UCArchivumJarmuEgyszerusitettMenetlevel;
        UCArchivumJarmuUzemelesiStatisztika UCArchivumJarmuUzemelesiStatisztika;
        UCArchivumVendegKullancs3NSHavi UCArchivumVendegKullancs3NSHavi;

        public UCFormArchivum()
        {
            InitializeComponent();
            _dictTreeViewItem = new Dictionary<ArchivumTipus, TreeViewItem>();
            _dictMenu = new Dictionary<ArchivumTipus, MyFunctionMenuItem>();
        }

        /// <summary>
        /// An unregistered type throws KeyNotFoundException. Selecting a leaf raises its Selected
        /// event, so item_Selected shows its tab. Category items have no such handler, so selecting
        /// one leaves the tab unchanged.
        /// </summary>
        public void SelectArchivumTipus(ArchivumTipus tipus)
        {         
            Babilon.Display.DataSources.Instance.ProgramStatus = ProgramStatus.Archivum;
            _dictTreeViewItem[tipus].IsSelected = true;
            // A top-level item has the TreeView itself as Parent, hence the type check; a nested
            // leaf expands its category so it stays visible.
            if (_dictTreeViewItem[tipus].Parent != null)
            {
                if (_dictTreeViewItem[tipus].Parent is TreeViewItem)
                    (_dictTreeViewItem[tipus].Parent as TreeViewItem).IsExpanded = true;
            }
        }
        public void Init()
        {
            this.UCArchivumEszkozMenetlevel.Init();
            this.UCArchivumJarmuEgyszerusitettMenetlevel.Init();
            this.UCArchivumJarmuUzemelesiStatisztika.Init();
            this.UCArchivumVendegKullancs3NSHavi.Init();
        }
        public void CreateTreeView(MyFunctionMenuItem menu)
        {
            // A failure, such as a duplicate key when this runs twice on one form, is only logged,
            // and the items built before it remain.
            try
            {
                _menu = menu;

                // A root entry with an empty header and an empty tab; selecting it sets the title
                // to plain "Archívum".
                _createNincs(null, 0, ArchivumTipus.Nincs);

                TreeViewItem tviEszkoz = _createMainTreeViewItem("Eszköz", DBProgramFunkcio.ARCHIVUM_ESZKOZ.Id, ArchivumTipus.Eszkoz);
                _createEszkozMenetlevelArchivum(tviEszkoz, DBProgramFunkcio.ARCHIVUM_ESZKOZ_MENETLEVEL.Id, ArchivumTipus.EszkozMenetlevel, ArchivumTipus.Eszkoz);

                TreeViewItem tviJarmu = _createMainTreeViewItem("Jármű", DBProgramFunkcio.ARCHIVUM_JARMU.Id, ArchivumTipus.Jarmu);
                _createJarmuEgyszerusitettMenetlevelArchivum(tviJarmu, DBProgramFunkcio.ARCHIVUM_JARMU_EGYSZERUSITETT_MENETLEVEL.Id, ArchivumTipus.JarmuEgyszerusitettMenetlevel, ArchivumTipus.Jarmu);
                _createJarmuHaviArchivum(tviJarmu, DBProgramFunkcio.ARCHIVUM_JARMU_HAVI.Id, ArchivumTipus.JarmuHaviKimutatas, ArchivumTipus.Jarmu);

                TreeViewItem tviVendeg = _createMainTreeViewItem("Személy", DBProgramFunkcio.ARCHIVUM_VENDEG.Id, ArchivumTipus.Vendeg);
                // The item goes under the Vendeg category, because _createTreeViewItem places it
                // by the apa key, not by the parent argument.
                _createVendegHaviVezetoiArchivum(tviJarmu, DBProgramFunkcio.ARCHIVUM_VENDEG_HAVI_VEZETOI.Id, ArchivumTipus.VendegHaviVezetoiKimutatas, ArchivumTipus.Vendeg);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "UCFormArchivum", "Hiba az archívum inicualizálásakor!");
            }
        }

        #region Privates
        private MyFunctionTreeViewItem _createNincs(TreeViewItem parent, int functionId, ArchivumTipus tipus)
        {
            TabItem ti = _createTabItem("", null);
            return _createTreeViewItem(ti, functionId, tipus, ArchivumTipus.Nincs, parent);
        }
        /// <summary>
        /// A category node at the tree root plus a top-level menu entry, both registered under
        /// tipus; it gets no tab and no Selected handler.
        /// </summary>
        private TreeViewItem _createMainTreeViewItem(string header, int functionId, ArchivumTipus tipus)
        {
            MyFunctionTreeViewItem tvi = new MyFunctionTreeViewItem();
            tvi.FunctionId = functionId;
            tvi.Header = header;
            tvi.Style = this.FindResource("TreeViewItemStyleKimutatasMain") as Style;
            tvi.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(item_PreviewMouseLeftButtonDown);
            tv.Items.Add(tvi);
            _dictTreeViewItem.Add(tipus, tvi);

            var mfmi = new MyFunctionMenuItem();
            mfmi.FunctionId = functionId;
            mfmi.Header = header;
            _dictMenu.Add(tipus, mfmi);

            _menu.Items.Add(mfmi);

            tvi.IsExpanded = true;
            return tvi;
        }
        /// <summary>
        /// If a tab is currently shown, marks the child whose Tag is that tab as selected and
        /// clears every other child; with no selected tab nothing changes.
        /// </summary>
        private void item_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem tvi = sender as TreeViewItem;
            TabItem tbi = tc.SelectedItem as TabItem;
            if (tbi != null)
            {
                foreach (TreeViewItem t in tvi.Items)
                {
                    if (t.Tag == tbi)
                    {
                        t.IsSelected = true;
                    }
                    else
                    {
                        t.IsSelected = false;
                    }
                }
            }
        }
        /// <summary>
        /// Collapsed tabs show no headers, so the tree and menu are the only way to switch reports;
        /// the header text becomes the tree and menu caption.
        /// </summary>
        private TabItem _createTabItem(string header, object content)
        {
            TabItem ti = new TabItem();
            ti.Header = header;

            ti.Visibility = Visibility.Collapsed;
            ti.Content = content;
            tc.Items.Add(ti);
            return ti;
        }
        /// <summary>
        /// The tree item's Tag holds the tab that item_Selected shows, and the menu entry's Tag
        /// holds tipus, which the menu handler passes to SelectArchivumTipus.
        /// </summary>
        private MyFunctionTreeViewItem _createTreeViewItem(TabItem ti, int functionId, ArchivumTipus tipus, ArchivumTipus apa = ArchivumTipus.Nincs, TreeViewItem parent = null)
        {
            MyFunctionTreeViewItem tvi = new MyFunctionTreeViewItem();
            tvi.FunctionId = functionId;
            tvi.Header = ti.Header;
            tvi.Style = this.FindResource("TreeViewItemStyleKimutatas") as Style;
            tvi.Selected += new RoutedEventHandler(item_Selected);
            tvi.Tag = ti;

            // A category named by apa must already be registered; Nincs puts the item at the root.
            // Add below throws ArgumentException for a repeated tipus.
            if (apa != ArchivumTipus.Nincs)
                _dictTreeViewItem[apa].Items.Add(tvi);
            else
                tv.Items.Add(tvi);

            _dictTreeViewItem.Add(tipus, tvi);

            MyFunctionMenuItem mfmi = new MyFunctionMenuItem();
            mfmi.FunctionId = functionId;
            mfmi.Header = ti.Header;
            mfmi.Tag = tipus;
            mfmi.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(menu_PreviewMouseLeftButtonDown);

            if (apa != ArchivumTipus.Nincs)
                _dictMenu[apa].Items.Add(mfmi);
            else
                _menu.Items.Add(mfmi);

            return tvi;
        }
        /// <summary>
        /// Header "Üzemelési statisztika" gives the title "Archívum - Üzemelési statisztika" and an
        /// empty header gives "Archívum"; then the matching tree item is selected, which shows the
        /// tab.
        /// </summary>
        private void menu_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MyFunctionMenuItem item = sender as MyFunctionMenuItem;
            if (!string.IsNullOrEmpty(item.Header.ToString()))
                this.Title = String.Format("Archívum - {0}", item.Header);
            else
                this.Title = "Archívum";

            ArchivumTipus tipus = (ArchivumTipus)item.Tag;
            this.SelectArchivumTipus(tipus);
        }

        private void item_Selected(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            if (!string.IsNullOrEmpty(item.Header.ToString()))
                this.Title = String.Format("Archívum - {0}", item.Header);
            else
                this.Title = "Archívum";

            TabItem tab = item.Tag as TabItem;
            tab.IsSelected = true;
        }
        #endregion

        /// <summary>
        /// Each builder creates its report control, stores it in the field Init uses, wraps it in a
        /// hidden tab with a fixed caption and hangs a leaf under apa.
        /// </summary>
        private MyFunctionTreeViewItem _createEszkozMenetlevelArchivum(TreeViewItem parent, int functionId, ArchivumTipus tipus, ArchivumTipus apa)
        {
            this.UCArchivumEszkozMenetlevel = new UCArchivumEszkozMenetlevel();

            TabItem ti = _createTabItem("Egyszerűsített útvonal kimutatás", this.UCArchivumEszkozMenetlevel);

            MyFunctionTreeViewItem tvi = _createTreeViewItem(ti, functionId, tipus, apa, parent);

            return tvi;
        }
        private MyFunctionTreeViewItem _createJarmuEgyszerusitettMenetlevelArchivum(TreeViewItem parent, int functionId, ArchivumTipus tipus, ArchivumTipus apa)
        {
            this.UCArchivumJarmuEgyszerusitettMenetlevel = new UCArchivumJarmuEgyszerusitettMenetlevel();

            TabItem ti = _createTabItem("Egyszerűsített menetlevél", this.UCArchivumJarmuEgyszerusitettMenetlevel);

            MyFunctionTreeViewItem tvi = _createTreeViewItem(ti, functionId, tipus, apa, parent);

            return tvi;
        }
        private MyFunctionTreeViewItem _createJarmuHaviArchivum(TreeViewItem parent, int functionId, ArchivumTipus tipus, ArchivumTipus apa)
        {
            this.UCArchivumJarmuUzemelesiStatisztika = new UCArchivumJarmuUzemelesiStatisztika();

            TabItem ti = _createTabItem("Üzemelési statisztika", this.UCArchivumJarmuUzemelesiStatisztika);

            MyFunctionTreeViewItem tvi = _createTreeViewItem(ti, functionId, tipus, apa, parent);

            return tvi;
        }
        private MyFunctionTreeViewItem _createVendegHaviVezetoiArchivum(TreeViewItem parent, int functionId, ArchivumTipus tipus, ArchivumTipus apa)
        {
            this.UCArchivumVendegKullancs3NSHavi = new UCArchivumVendegKullancs3NSHavi();

            TabItem ti = _createTabItem("Jármű használati statisztika", this.UCArchivumVendegKullancs3NSHavi);

            MyFunctionTreeViewItem tvi = _createTreeViewItem(ti, functionId, tipus, apa, parent);

            return tvi;
        }
    }
}
