/*
 * Builds a registration screen where a tree view (tv) and a menu both switch a tab control (tc)
 * whose tab headers are hidden. For each registration kind, one management user control goes into
 * a collapsed TabItem. A tree item is tagged with that tab and a menu item is tagged with the
 * kind. The two dictionaries keyed by RegisztracioTipus tie the pieces together, so menu clicks
 * and the guest and card controls' cross-navigation events all end up in SelectRegisztracioTipus.
 * CreateTreeView must run before Init or any selection, because the dictionaries and controls
 * start empty.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using Babilon.Display;
using Babilon.Display.Regisztracio;
using Elvelor.Display.Regisztracio;
using Babilon.Display;
using Babilon.Display.Regisztracio;
using static Babilon.Display.Regisztracio.UCKezelesKartya;
using static Babilon.Display.Regisztracio.UCKezelesVendeg;

namespace Elvelor.Display
{
	/// <summary>
	/// Interaction logic for UCFormRegisztracio.xaml
	/// </summary>
	public partial class UCFormRegisztracio : UCForm
	{
		/// <summary>
		/// Each management control field is assigned only when its _create method runs in
		/// CreateTreeView, so these are null until then.
		/// </summary>
		private UCKezelesFelhasznaloCsoport UCKezelesFelhasznaloCsoport;
		private UCKezelesFelhasznalo UCKezelesFelhasznalo;
		private UCKezelesVendegCsoport UCKezelesVendegCsoport;
		private UCKezelesVendeg UCKezelesVendeg;
		private UCKezelesKartyaCsoport UCKezelesKartyaCsoport;
		private UCKezelesKartya UCKezelesKartya;
		private UCKezelesZona UCKezelesZona;
		private UCKezelesCsatorna UCKezelesCsatorna;
        private UCKezelesEszkozTipus UCKezelesEszkozTipus;
        private UCKezelesEszkoz UCKezelesEszkoz;
        private UCKezelesSajatEszkozCsoport UCKezelesSajatEszkozCsoport;
		private UCKezelesMeroModul UCKezelesMeroModul;
		private UCKezelesTerulet UCKezelesTerulet;
        private UCKezelesEszkozUtvonalCsomopont UCKezelesEszkozUtvonalCsomopont;
		private UCKezelesEszkozUtvonal UCKezelesEszkozUtvonal;
		private UCKezelesJarmu UCKezelesJarmu;
		private UCKezelesCsatolo UCKezelesCsatolo;
		private UCKezelesCeg UCKezelesCeg;
		private UCKezelesMozgasJogcim UCKezelesMozgasJogcim;
		private UCKezelesMunkaidoSablon UCKezelesMunkaidoSablon;
		private UCKezelesKapu UCKezelesKapu;

		/// <summary>
		/// Maps each kind to its tree item. Dictionary.Add throws on a duplicate key, so each kind
		/// can be registered only once per form instance.
		/// </summary>
		private Dictionary<RegisztracioTipus, TreeViewItem> _dictTreeViewItem;
		/// <summary>
		/// Mirrors _dictTreeViewItem for menu items, so that a child kind can find its parent's
		/// menu item by the parent kind.
		/// </summary>
		private Dictionary<RegisztracioTipus, MyFunctionMenuItem> _dictMenu;
		/// <summary>
		/// External menu passed to CreateTreeView; top-level menu items are appended to it.
		/// </summary>
		private MyFunctionMenuItem _menu;

		/// <summary>
		/// Only empty dictionaries are created here; nothing can be selected until CreateTreeView
		/// has filled them.
		/// </summary>
		public UCFormRegisztracio() {
			InitializeComponent();

            _dictTreeViewItem = new Dictionary<RegisztracioTipus, TreeViewItem>();
			_dictMenu = new Dictionary<RegisztracioTipus, MyFunctionMenuItem>();
		}

		/// <summary>
		/// Switches to the card kind first, which selects its tree item and through item_Selected
		/// its tab, then asks the card control to show this guest's cards.
		/// </summary>
		private void ucKezelesVendeg_VendegKartyaEvent( object sender, DBVendeg vendeg ) {
			SelectRegisztracioTipus( RegisztracioTipus.Kartya );
			UCKezelesKartya.SelectVendegKartya( vendeg );
		}

		/// <summary>
		/// Reverse of the guest handler: shows the guest tab, then selects the guest belonging to
		/// the given card.
		/// </summary>
		private void ucKezelesKartya_VendegEvent( object sender, DBKartya kartya ) {
			SelectRegisztracioTipus( RegisztracioTipus.Vendeg );
			UCKezelesVendeg.SelectVendeg( kartya );
		}

		/// <summary>
		/// Selecting Nincs shows the placeholder tab with no content, and its empty header makes
		/// item_Selected set the title to plain "Regisztráció". Throws if CreateTreeView has not
		/// built the Nincs entry and UCKezelesCsatolo.
		/// </summary>
		public void Init() {
			SelectRegisztracioTipus(RegisztracioTipus.Nincs);

			UCKezelesCsatolo._init();
		}

		/// <summary>
		/// An unregistered kind throws KeyNotFoundException here. Setting IsSelected raises
		/// Selected on items built by _createTreeViewItem, and item_Selected then selects the
		/// matching tab and sets the title.
		/// </summary>
		public void SelectRegisztracioTipus( RegisztracioTipus tipus ) {
			DataSources.Instance.ProgramStatus = ProgramStatus.Regisztracio;

			_dictTreeViewItem[tipus].IsSelected = true;
			// Items added directly to tv have the TreeView as parent, so only items nested under
			// another tree item get their parent expanded.
			if( _dictTreeViewItem[tipus].Parent != null ) {
				if( _dictTreeViewItem[tipus].Parent is TreeViewItem )
					( _dictTreeViewItem[tipus].Parent as TreeViewItem ).IsExpanded = true;
			}
		}

		/// <summary>
		/// The call order fixes the order of tree items, tabs and menu items. Each kind's function
		/// id comes from DBProgramFunkcio, except the placeholder which uses 0. If any step throws,
		/// the exception is logged and the remaining kinds are not created, while those already
		/// created stay registered.
		/// </summary>
		public void CreateTreeView(MyFunctionMenuItem menu) {
			try {
				_menu = menu;

				// Must come first so that Init can select Nincs, and so that its empty tab is the
				// first item in tc.
				_createNincsRegisztracio(null, 0, RegisztracioTipus.Nincs);

				_createFelhasznaloCsoport(null, DBProgramFunkcio.FELHASZNALO_CSOPORT.Id, RegisztracioTipus.FelhasznaloCsoport);
				_createFelhasznalo(null, DBProgramFunkcio.FELHASZNALO.Id, RegisztracioTipus.Felhasznalo);

				_createVendegCsoport(null, DBProgramFunkcio.VENDEG_CSOPORT.Id, RegisztracioTipus.VendegCsoport);
				_createVendeg(null, DBProgramFunkcio.VENDEG.Id, RegisztracioTipus.Vendeg);

                _createKartyaCsoport(null, DBProgramFunkcio.KARTYA_CSOPORT.Id, RegisztracioTipus.KartyaCsoport);
				_createKartya(null, DBProgramFunkcio.KARTYA.Id, RegisztracioTipus.Kartya);

				_createZona(null, DBProgramFunkcio.ZONA.Id, RegisztracioTipus.Zona);
				_createCsatorna(null, DBProgramFunkcio.CSATORNA.Id, RegisztracioTipus.Csatorna);
				
                _createEszkozTipus(null, DBProgramFunkcio.FEJLESZTO.Id, RegisztracioTipus.EszkozTipus);
                _createEszkoz(null, DBProgramFunkcio.ESZKOZ.Id, RegisztracioTipus.Eszkoz);
                _createSajatEszkozCsoport(null, DBProgramFunkcio.SAJAT_ESZKOZ_CSOPORT.Id, RegisztracioTipus.SajatEszkozCsoport);
				_createMeroModul(null, DBProgramFunkcio.MERO_MODUL.Id, RegisztracioTipus.MeroModul);

				_createTerulet(null, DBProgramFunkcio.TERULET.Id, RegisztracioTipus.Terulet);

                _createEllenorzopont(null, DBProgramFunkcio.UTVONAL_CSOMOPONT.Id, RegisztracioTipus.Ellenorzopont);
                _createUtvonal(null, DBProgramFunkcio.UTVONAL.Id, RegisztracioTipus.Utvonal);

                _createJarmu(null, DBProgramFunkcio.JARMU.Id, RegisztracioTipus.Jarmu);
				_createCsatolo(null, DBProgramFunkcio.CSATOLO.Id, RegisztracioTipus.Csatolo);

                _createCeg(null, DBProgramFunkcio.CEG.Id, RegisztracioTipus.Ceg);

				_createMozgasJogcim(null, DBProgramFunkcio.MOZGAS_JOGCIM.Id, RegisztracioTipus.MozgasJogcim);
				_createMunkaidoSablon(null, DBProgramFunkcio.MUNKAIDO_SABLON.Id, RegisztracioTipus.MunkaidoSablon);

				_createKapu(null, DBProgramFunkcio.REGISZTRACIO_KAPU.Id, RegisztracioTipus.Kapu);
			} catch( Exception ex ) {
				Program.LogException( ex, "_createTreeView", "Hiba a regisztráció menü inicializálásakor!" );
			}
		}

		/// <summary>
		/// Builds the empty placeholder entry: a tab with an empty header and null content,
		/// registered under the given kind at the top level.
		/// </summary>
		private MyFunctionTreeViewItem _createNincsRegisztracio( TreeViewItem parent, int functionId, RegisztracioTipus tipus ) {
			TabItem ti = _createTabItem("", null);

			return _createTreeViewItem(ti, functionId, tipus, RegisztracioTipus.Nincs, parent);
		}

		/// <summary>
		/// Creates a top-level grouping node with the main style and no tab Tag, plus a plain menu
		/// item with no Tag or click handler. Registering it under its kind lets later items pass
		/// that kind as apa to nest beneath it. It starts expanded.
		/// </summary>
		private TreeViewItem _createMainTreeViewItem( string header, int functionId, RegisztracioTipus tipus ) {
			MyFunctionTreeViewItem titem = new MyFunctionTreeViewItem();
			titem.FunctionId = functionId;
			titem.Header = header;
			titem.Style = FindResource("TreeViewItemStyleKimutatasMain") as Style;
			titem.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(item_PreviewMouseLeftButtonDown);

			tv.Items.Add( titem );
			_dictTreeViewItem.Add( tipus, titem );

			MyFunctionMenuItem mitem = new MyFunctionMenuItem();
			mitem.FunctionId = functionId;
			mitem.Header = header;
			_dictMenu.Add( tipus, mitem );
			_menu.Items.Add( mitem );
			
			titem.IsExpanded = true;

			return titem;
		}

		/// <summary>
		/// When a grouping node is pressed, re-syncs its children with the tab currently shown: the
		/// child whose Tag is the selected tab becomes selected and all others are deselected. The
		/// loop assumes every child is a TreeViewItem.
		/// </summary>
		private void item_PreviewMouseLeftButtonDown( object sender, MouseButtonEventArgs e ) {
			TreeViewItem item = sender as TreeViewItem;

			TabItem selectItem = tc.SelectedItem as TabItem;
			if( selectItem != null ) {
				foreach( TreeViewItem ti in item.Items ) {
					if( ti.Tag == selectItem )
						ti.IsSelected = true;
					else
						ti.IsSelected = false;
				}
			}
		}

		/// <summary>
		/// Collapsed hides only the tab header, so navigation happens through the tree and menu
		/// while a selected tab's content still shows. Tabs are appended to tc in creation order.
		/// </summary>
		private TabItem _createTabItem( string header, object content ) {
			TabItem ti = new TabItem() { Header = header };
			ti.Visibility = System.Windows.Visibility.Collapsed;
			ti.Content = content;

			tc.Items.Add( ti );

			return ti;
		}

		/// <summary>
		/// The tree item's header is copied from the tab, and its Tag holds the tab for
		/// item_Selected. With apa set to Nincs, both the tree item and the menu item go to the top
		/// level. Otherwise they go under the parent kind's entries, which must already be
		/// registered or the indexer throws.
		/// </summary>
		private MyFunctionTreeViewItem _createTreeViewItem( TabItem ti, int functionId, RegisztracioTipus tipus, RegisztracioTipus apa = RegisztracioTipus.Nincs, TreeViewItem parent = null ) {
			MyFunctionTreeViewItem titem = new MyFunctionTreeViewItem();
			titem.FunctionId = functionId;
			titem.Header = ti.Header;
			titem.Style = FindResource("TreeViewItemStyleKimutatas") as Style;
			titem.Selected += new RoutedEventHandler(item_Selected);
			titem.Tag = ti;

			if( apa != RegisztracioTipus.Nincs )
				_dictTreeViewItem[apa].Items.Add( titem );
			else
				tv.Items.Add( titem );

			_dictTreeViewItem.Add( tipus, titem );

			MyFunctionMenuItem mitem = new MyFunctionMenuItem();
			mitem.FunctionId = functionId;
			mitem.Header = ti.Header;
			// The menu Tag holds the kind and is unboxed again in menu_PreviewMouseLeftButtonDown.
			mitem.Tag = tipus;
			mitem.PreviewMouseLeftButtonDown += new MouseButtonEventHandler( menu_PreviewMouseLeftButtonDown );
			if( apa != RegisztracioTipus.Nincs )
				_dictMenu[apa].Items.Add( mitem );
			else
				_menu.Items.Add( mitem );

			return titem;
		}

		/// <summary>
		/// Sets the title from the menu header, then selects the kind. For example, the header
		/// "Kártyák" gives "Regisztráció - Kártyák", and an empty header gives "Regisztráció".
		/// </summary>
		private void menu_PreviewMouseLeftButtonDown( object sender, MouseButtonEventArgs e ) {
			MyFunctionMenuItem item = sender as MyFunctionMenuItem;
			if( !string.IsNullOrEmpty( item.Header.ToString() ) )
				Title = string.Format( "Regisztráció - {0}", item.Header );
			else
				Title = "Regisztráció";

			// Only menu items from _createTreeViewItem carry a kind in Tag and have this handler,
			// so the unboxing cast always has a value here.
			RegisztracioTipus tipus = (RegisztracioTipus) item.Tag;
			SelectRegisztracioTipus( tipus );
		}

		/// <summary>
		/// Raised when a tree item becomes selected, whether by a click or by
		/// SelectRegisztracioTipus. It sets the same title format as the menu handler.
		/// </summary>
		private void item_Selected( object sender, RoutedEventArgs e ) {
			TreeViewItem item = sender as TreeViewItem;
			if( !string.IsNullOrEmpty( item.Header.ToString() ) )
				Title = string.Format( "Regisztráció - {0}", item.Header );
			else
				Title = "Regisztráció";

			// Selecting the linked tab makes tc show that kind's management control.
			TabItem tabItem = item.Tag as TabItem;
			tabItem.IsSelected = true;
		}

		/// <summary>
		/// Each _create method follows the same pattern: build the control, wrap it in a tab whose
		/// header text also becomes the tree, menu and title text, then register it with
		/// _createTreeViewItem.
		/// </summary>
		private MyFunctionTreeViewItem _createFelhasznaloCsoport(TreeViewItem parent, int functionId, RegisztracioTipus tipus, RegisztracioTipus apa = RegisztracioTipus.Nincs ) {
			UCKezelesFelhasznaloCsoport = new UCKezelesFelhasznaloCsoport();

			TabItem ti = _createTabItem("Felhasználó csoportok", UCKezelesFelhasznaloCsoport);

			return _createTreeViewItem(ti, functionId, tipus, apa, parent);
		}

		private MyFunctionTreeViewItem _createFelhasznalo(TreeViewItem parent, int functionId, RegisztracioTipus tipus, RegisztracioTipus apa = RegisztracioTipus.Nincs ) {
			UCKezelesFelhasznalo = new UCKezelesFelhasznalo();

			TabItem ti = _createTabItem("Felhasználók", UCKezelesFelhasznalo);

			return _createTreeViewItem(ti, functionId, tipus, apa, parent);
		}

		private MyFunctionTreeViewItem _createVendegCsoport(TreeViewItem parent, int functionId, RegisztracioTipus tipus, RegisztracioTipus apa = RegisztracioTipus.Nincs ) {
			UCKezelesVendegCsoport = new UCKezelesVendegCsoport();

            TabItem ti = _createTabItem("Személy csoportok", UCKezelesVendegCsoport);

			return _createTreeViewItem(ti, functionId, tipus, apa, parent);
		}

		private MyFunctionTreeViewItem _createVendeg(TreeViewItem parent, int functionId, RegisztracioTipus tipus, RegisztracioTipus apa = RegisztracioTipus.Nincs ) {
			UCKezelesVendeg = new UCKezelesVendeg();
			// The guest control can ask to jump to the card tab. The handler dereferences
			// UCKezelesKartya, which CreateTreeView creates a few calls later, before any user
			// action can raise the event.
			UCKezelesVendeg.VendegKartyaEvent += new UCKezelesVendeg.VendegKartyaEventHandler( ucKezelesVendeg_VendegKartyaEvent );

            TabItem ti = _createTabItem("Személyek", UCKezelesVendeg);

			return _createTreeViewItem(ti, functionId, tipus, apa, parent);
		}

		private MyFunctionTreeViewItem _createKartyaCsoport(TreeViewItem parent, int functionId, RegisztracioTipus tipus, RegisztracioTipus apa = RegisztracioTipus.Nincs )
        {
			UCKezelesKartyaCsoport = new UCKezelesKartyaCsoport();

			TabItem ti = _createTabItem("Kártya csoportok", UCKezelesKartyaCsoport);

			return _createTreeViewItem(ti, functionId, tipus, apa, parent);
		}

		private MyFunctionTreeViewItem _createKartya(TreeViewItem parent, int functionId, RegisztracioTipus tipus, RegisztracioTipus apa = RegisztracioTipus.Nincs ) {
			UCKezelesKartya = new UCKezelesKartya();
			// Lets the card control jump back to the guest tab; the handler uses UCKezelesVendeg,
			// which is created earlier in CreateTreeView.
			UCKezelesKartya.VendegEvent += new UCKezelesKartya.VendegEventHandler( ucKezelesKartya_VendegEvent );

			TabItem ti = _createTabItem("Kártyák", UCKezelesKartya);

			return _createTreeViewItem(ti, functionId, tipus, apa, parent);
		}

		/// <summary>
		/// Zone management entry.
		/// </summary>
		private MyFunctionTreeViewItem _createZona(TreeViewItem parent, int functionId, RegisztracioTipus tipus, RegisztracioTipus apa = RegisztracioTipus.Nincs ) {
			UCKezelesZona = new UCKezelesZona();

			TabItem ti = _createTabItem("Zónák", UCKezelesZona);

			return _createTreeViewItem(ti, functionId, tipus, apa, parent);
		}
		/// <summary>
		/// Entry for communication types.
		/// </summary>
		private MyFunctionTreeViewItem _createCsatorna( TreeViewItem parent, int functionId, RegisztracioTipus tipus, RegisztracioTipus apa = RegisztracioTipus.Nincs ) {
			UCKezelesCsatorna = new UCKezelesCsatorna();

			TabItem ti = _createTabItem("Kommunikáció tipusok", UCKezelesCsatorna);

			return _createTreeViewItem(ti, functionId, tipus, apa, parent);
		}

        /// <summary>
        /// Entry for device types; CreateTreeView registers it with the FEJLESZTO function id.
        /// </summary>
        private MyFunctionTreeViewItem _createEszkozTipus(TreeViewItem parent, int functionId, RegisztracioTipus tipus, RegisztracioTipus apa = RegisztracioTipus.Nincs)
        {
            UCKezelesEszkozTipus = new UCKezelesEszkozTipus();

            TabItem ti = _createTabItem("Eszköz tipusok", UCKezelesEszkozTipus);

            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        /// <summary>
        /// Device management entry.
        /// </summary>
        private MyFunctionTreeViewItem _createEszkoz(TreeViewItem parent, int functionId, RegisztracioTipus tipus, RegisztracioTipus apa = RegisztracioTipus.Nincs)
        {
            UCKezelesEszkoz = new UCKezelesEszkoz();

            TabItem ti = _createTabItem("Eszközök", UCKezelesEszkoz);

            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

        /// <summary>
        /// Entry for own device groups.
        /// </summary>
        private MyFunctionTreeViewItem _createSajatEszkozCsoport(TreeViewItem parent, int functionId, RegisztracioTipus tipus, RegisztracioTipus apa = RegisztracioTipus.Nincs)
        {
            UCKezelesSajatEszkozCsoport = new UCKezelesSajatEszkozCsoport();

            TabItem ti = _createTabItem("Saját eszköz csoportok", UCKezelesSajatEszkozCsoport);

            return _createTreeViewItem(ti, functionId, tipus, apa, parent);
        }

		/// <summary>
		/// Entry for measuring modules.
		/// </summary>
		private MyFunctionTreeViewItem _createMeroModul( TreeViewItem parent, int functionId, RegisztracioTipus tipus, RegisztracioTipus apa = RegisztracioTipus.Nincs ) {
			UCKezelesMeroModul = new UCKezelesMeroModul();

			TabItem ti = _createTabItem("Mérő modulok", UCKezelesMeroModul);

			return _createTreeViewItem(ti, functionId, tipus, apa, parent);
		}
		/// <summary>
		/// Area management entry.
		/// </summary>
		private MyFunctionTreeViewItem _createTerulet( TreeViewItem parent, int functionId, RegisztracioTipus tipus, RegisztracioTipus apa = RegisztracioTipus.Nincs ) {
			UCKezelesTerulet = new UCKezelesTerulet();

			TabItem ti = _createTabItem("Területek", UCKezelesTerulet);

			return _createTreeViewItem(ti, functionId, tipus, apa, parent);
		}

		/// <summary>
		/// Route checkpoint entry, backed by UCKezelesEszkozUtvonalCsomopont and registered as the
		/// Ellenorzopont kind.
		/// </summary>
		private MyFunctionTreeViewItem _createEllenorzopont(TreeViewItem parent, int functionId, RegisztracioTipus tipus, RegisztracioTipus apa = RegisztracioTipus.Nincs)
        {
            UCKezelesEszkozUtvonalCsomopont = new UCKezelesEszkozUtvonalCsomopont();

			TabItem ti = _createTabItem("Útvonal ellenörzőpontok", UCKezelesEszkozUtvonalCsomopont);

			return _createTreeViewItem(ti, functionId, tipus, apa, parent);
		}

		/// <summary>
		/// Route entry, backed by UCKezelesEszkozUtvonal and registered as the Utvonal kind.
		/// </summary>
		private MyFunctionTreeViewItem _createUtvonal(TreeViewItem parent, int functionId, RegisztracioTipus tipus, RegisztracioTipus apa = RegisztracioTipus.Nincs)
        {
			UCKezelesEszkozUtvonal = new UCKezelesEszkozUtvonal();

			TabItem ti = _createTabItem("Útvonalak", UCKezelesEszkozUtvonal);

			return _createTreeViewItem(ti, functionId, tipus, apa, parent);
		}

		/// <summary>
		/// Vehicle management entry.
		/// </summary>
		private MyFunctionTreeViewItem _createJarmu( TreeViewItem parent, int functionId, RegisztracioTipus tipus, RegisztracioTipus apa = RegisztracioTipus.Nincs ) {
			UCKezelesJarmu = new UCKezelesJarmu();

			TabItem ti = _createTabItem("Járművek", UCKezelesJarmu);

			return _createTreeViewItem(ti, functionId, tipus, apa, parent);
		}

		/// <summary>
		/// UCKezelesCsatolo is the only management control whose _init is called, by Init after the
		/// placeholder is selected.
		/// </summary>
		private MyFunctionTreeViewItem _createCsatolo( TreeViewItem parent, int functionId, RegisztracioTipus tipus, RegisztracioTipus apa = RegisztracioTipus.Nincs ) {
			UCKezelesCsatolo = new UCKezelesCsatolo();

			TabItem ti = _createTabItem("Logikai egységek", UCKezelesCsatolo);
			
			return _createTreeViewItem(ti, functionId, tipus, apa, parent);
		}
		/// <summary>
		/// Company management entry.
		/// </summary>
		private MyFunctionTreeViewItem _createCeg( TreeViewItem parent, int functionId, RegisztracioTipus tipus, RegisztracioTipus apa = RegisztracioTipus.Nincs ) {
			UCKezelesCeg = new UCKezelesCeg();

			TabItem ti = _createTabItem("Cégek", UCKezelesCeg);

			return _createTreeViewItem(ti, functionId, tipus, apa, parent);
		}
		/// <summary>
		/// Entry for movement reasons.
		/// </summary>
		private MyFunctionTreeViewItem _createMozgasJogcim( TreeViewItem parent, int functionId, RegisztracioTipus tipus, RegisztracioTipus apa = RegisztracioTipus.Nincs ) {
			UCKezelesMozgasJogcim = new UCKezelesMozgasJogcim();

			TabItem ti = _createTabItem("Mozgás jogcímek", UCKezelesMozgasJogcim);

			return _createTreeViewItem(ti, functionId, tipus, apa, parent);
		}
		/// <summary>
		/// Entry for working-time templates.
		/// </summary>
		private MyFunctionTreeViewItem _createMunkaidoSablon( TreeViewItem parent, int functionId, RegisztracioTipus tipus, RegisztracioTipus apa = RegisztracioTipus.Nincs ) {
			UCKezelesMunkaidoSablon = new UCKezelesMunkaidoSablon();

			TabItem ti = _createTabItem("Munkaidő sablonok", UCKezelesMunkaidoSablon);

			return _createTreeViewItem(ti, functionId, tipus, apa, parent);
		}


		/// <summary>
		/// Gate entry, created last in CreateTreeView, so its tab, tree item and menu item come
		/// last in their lists.
		/// </summary>
		private MyFunctionTreeViewItem _createKapu( TreeViewItem parent, int functionId, RegisztracioTipus tipus, RegisztracioTipus apa = RegisztracioTipus.Nincs ) {
			UCKezelesKapu = new UCKezelesKapu();

			TabItem ti = _createTabItem("Kapuk", UCKezelesKapu);

			return _createTreeViewItem(ti, functionId, tipus, apa, parent);
		}
	}
}
