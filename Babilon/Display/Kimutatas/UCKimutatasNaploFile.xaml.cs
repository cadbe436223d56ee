/*
 * Lists the stored log files of the chosen devices within a date range and opens the decoded
 * records of chosen files in separate windows. refresh_OnClick gathers the device ids and the date
 * column, then LekerdezesAsync runs _lekerdezes on a background thread. LekerdezesCallbackMethod
 * hands the result back through the SynchronizationContext captured in the constructor, and
 * _updateEntities puts it into OCEntities. A double click or the record button passes files to
 * _showNaploRekord, which picks a decoder from the device type of the first file, numbers the
 * records and shows them in a modeless window owned by the main window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using System.ComponentModel;
using TalsaTix.WPF.Controls;
using Babilon.Display.Controls;
using Babilon.Display.Utils;
using System.Windows.Input;
using RFIDReader = TalsaTix.Devices.RFIDReader;
using MultiRFIDReader = TalsaTix.Devices.MultiRFIDReader;
using Kullancs = TalsaTix.Devices.Kullancs;
using Patrol = TalsaTix.Devices.Patrol;
using Kullancs3NS = TalsaTix.Devices.Kullancs3NS;
using Kullancs3 = TalsaTix.Devices.Kullancs3;
using Infopult = TalsaTix.Devices.Infopult;
using RTKSentinelRemoteCan = TalsaTix.Devices.RTKSentinelRemoteCan;
using RFIDReader4 = TalsaTix.Devices.RFIDReader4;
using RFIDReader4Pin = TalsaTix.Devices.RFIDReader4Pin;

namespace Babilon.Display.Kimutatas {
    public partial class UCKimutatasNaploFile : UserControl, IDisposable {
        /// <summary>
        /// Captured in the parameterless constructor, so the control must be created on the UI
        /// thread. LekerdezesCallbackMethod uses it to run the result handling on that thread,
        /// because the query finishes on a thread-pool thread.
        /// </summary>
        private SynchronizationContext _context;
        /// <summary>
        /// Set in the parameterless constructor and inserted into the progress bar text and the
        /// error messages.
        /// </summary>
        protected string _ucName = "";


        /// <summary>
        /// The default collection given in the metadata is one instance, used by every control of
        /// this type until _updateEntities assigns a new collection after the first query.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBNaploFile2>), typeof(UCKimutatasNaploFile),
                                                                    new PropertyMetadata(new ObservableCollection<DBNaploFile2>()));

        // CLR property encapsulated
        public ObservableCollection<DBNaploFile2> OCEntities {
            get {
                return (ObservableCollection<DBNaploFile2>)GetValue(OCEntitiesProperty);
            }
            set {
                SetValue(OCEntitiesProperty, value);
            }
        }

        /// <summary>
        /// Reads the filter held by the date selector dts. refresh_OnClick calls
        /// dts.RefreshDateTimeFilter before reading it, so the query uses the current selection.
        /// </summary>
        private FilterDateTime FDT {
            get {
                return dts.FilterDateTime;
            }
        }
        /// <summary>
        /// Device to preselect. It is set only by the DeviceInformation constructor and is used
        /// again by the Loaded handler.
        /// </summary>
        protected DBDevice _device;
        public UCKimutatasNaploFile() {
            InitializeComponent();

            _ucName = "Eszköz napló file";

            _context = SynchronizationContext.Current;   
       }

        /// <summary>
        /// SelectEszkoz searches the combo's ItemsSource, so the list is filled first. If
        /// di.DBDevice is null, nothing is preselected.
        /// </summary>
        public UCKimutatasNaploFile(DeviceInformation di)
            : this() {
                     
            _device = di.DBDevice;
            if(_device != null) {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                SelectEszkoz(_device);
            }
        }

        /// <summary>
        /// Resets the view: it empties the file list, clears the device selection and sets the date
        /// selector to today.
        /// </summary>
        public void Init() {
            OCEntities.Clear();

            mddcbEszkoz.UnselectAll();

            dts.SelectToday();
        }

        /// <summary>
        /// Matches by Id rather than by reference, because the combo holds the instances from
        /// DataSources.Instance.SajatEszkozok. It stops at the first match and selects nothing if
        /// no Id matches. ItemsSource must already be set, since enumerating a null source throws.
        /// </summary>
        public void SelectEszkoz(DBDevice device) {
            foreach(DBDevice d in mddcbEszkoz.ItemsSource) {
                if(d.Id == device.Id) {
                    mddcbEszkoz.SetSelectedItem(d);
                    break;
                }
            }
        }

        /// <summary>
        /// Only empties the file list; nothing else is released.
        /// </summary>
        public virtual void Dispose() {
            OCEntities.Clear();
        }

        /// <summary>
        /// Removes itself first, so a later Loaded event, for example when the control is added to
        /// the tree again, does not reselect _device over the user's choice. It repeats the
        /// preselection from the constructor after loading.
        /// </summary>
        private void UCKimutatasNaploFile_Loaded(object sender, RoutedEventArgs e) {
            try {
                Loaded -= UCKimutatasNaploFile_Loaded;

                if(_device != null) {
                    MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                    SelectEszkoz(_device);
                }
            } catch(Exception ex) {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasNaploFile_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        #region maxdropdowncombobox

        /// <summary>
        /// Refills the combo from the values of DataSources.Instance.SajatEszkozok, sorted by Nev
        /// ascending. The sender is not used, which is why the other callers pass null. It runs on
        /// drop-down, before every query and before preselection.
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender) {
            mddcbEszkoz.ItemsSource = DataSources.Instance.SajatEszkozok.Values;
            mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
        }
        #endregion

        /// <summary>
        /// With no device selected, every device listed in the combo is queried. For example, 3
        /// listed and none selected gives 3 ids, while 1 selected gives only that id. The combo is
        /// refilled first, so newly added devices are included.
        /// </summary>
        private void refresh_OnClick(object sender, RoutedEventArgs e) {
            try {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);

                List<uint> list = new List<uint>();
                if(mddcbEszkoz.SelectedItems.Count == 0) {
                    foreach(DBDevice device in mddcbEszkoz.Items) {
                        list.Add(device.Id);
                    }
                } else {
                    foreach(DBDevice device in mddcbEszkoz.SelectedItems) {
                        list.Add(device.Id);
                    }
                }
                // Index 0 filters on FOGADAS_DATUM_IDO and index 1 on DATUM_IDO. Any other index
                // leaves the empty string, which is passed on to the repository unchanged.
                string dtOszlopNev = "";
                switch(cbDateTimeSelector.SelectedIndex) {
                    case 0: dtOszlopNev = "FOGADAS_DATUM_IDO";
                        break;
                    case 1: dtOszlopNev = "DATUM_IDO";
                        break;
                }

                // Must come before FDT is read on the next line.
                dts.RefreshDateTimeFilter();

                // Returns at once. The files arrive later through LekerdezesCallbackMethod.
                LekerdezesAsync(list, FDT, dtOszlopNev);
            } catch(Exception ex) {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        /// <summary>
        /// Writes the rows of dataGrid to a CSV file through the shared helper. Errors are logged
        /// and shown.
        /// </summary>
        private void export_OnClick(object sender, RoutedEventArgs e) {
            try {
                Utils.Utils.ExportCSV8(dataGrid);
            } catch(Exception ex) {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        #region lekdrdezes eredmnye

        /// <summary>
        /// Runs on the UI thread. It overwrites each file's device Nev and EszkozTipus with the
        /// entry of the same Id in DataSources.Instance.Eszkozok. An Id missing from that
        /// dictionary throws KeyNotFoundException, which the callback catches. EszkozTipus is what
        /// bRekord_OnClick and _showNaploRekord later use to choose the decoder.
        /// </summary>
        private void _updateEntities(List<DBNaploFile2> entities) {
            foreach(DBNaploFile2 d in entities) {
                d.Eszkoz.Nev = DataSources.Instance.Eszkozok[d.Eszkoz.Id].Nev;
                d.Eszkoz.EszkozTipus = DataSources.Instance.Eszkozok[d.Eszkoz.Id].EszkozTipus;
            }
            // A new collection is assigned so the grid rebinds to the result.
            OCEntities = new ObservableCollection<DBNaploFile2>(entities);
        }

        #endregion

        /// <summary>
        /// Refreshes the icon of every tab, not only the newly selected one. The cast in the
        /// foreach throws if a tab is not a MyImageTabItem.
        /// </summary>
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            TabControl tc = sender as TabControl;
            if(tc == null)
                return;
            foreach(MyImageTabItem ti in tc.Items) {
                _changeTabItemIcon(ti);
            }
        }

        /// <summary>
        /// The cast is not checked, so a plain TabItem here ends in a null reference.
        /// </summary>
        private void _changeTabItemIcon(TabItem ti) {
            MyImageTabItem mti = ti as MyImageTabItem;
            mti.ChangeImage();
        }

        /// <summary>
        /// All selected files must share the device type of the first one, because _showNaploRekord
        /// decodes the whole list with one format. For example, selecting an RFIDReader file and a
        /// Patrol file gives the warning and opens nothing. Each item is added before the check, so
        /// the first item is compared with itself.
        /// </summary>
        private void bRekord_OnClick(object sender, RoutedEventArgs e) {
            try {
                if(dataGrid.SelectedItems == null || dataGrid.SelectedItems.Count == 0) {
                    Program.ShowWarningMessageBox("Nincs file kiválasztva!", "Figyelmeztetés");
                    return;
                }

                List<DBNaploFile2> l = new List<DBNaploFile2>();

                foreach(DBNaploFile2 item in dataGrid.SelectedItems) {
                    l.Add(item);

                    if(item.Eszkoz.EszkozTipus.Id != l[0].Eszkoz.EszkozTipus.Id) {
                        Program.ShowWarningMessageBox("Csak azonos tipusú eszközök file-jai jelölhetők ki egyszerre!", "Figyelmeztetés");
                        return;
                    }
                }

                _showNaploRekord(l);

            } catch(Exception ex) {
                Program.LogExceptionAndMessageBox(ex, "Napló file rekordjai", ex.ToString());
            }
        }


        /// <summary>
        /// Opens only the current item. A double click where SelectedItem is null does nothing.
        /// </summary>
        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            try {
                DBNaploFile2 selected = dataGrid.SelectedItem as DBNaploFile2;
                if(selected != null)
                    _showNaploRekord(new List<DBNaploFile2>() { selected });

            } catch(Exception ex) {
                Program.LogExceptionAndMessageBox(ex, "Napló file rekordjai", ex.ToString());
            }
        }

        /// <summary>
        /// The decoder is chosen from the device type of the first file only, so callers must pass
        /// files of a single type. Id counts across the whole list from 1, while Index restarts at
        /// 1 in each file. FileSorszam ties each record to its file. For example, two files with 3
        /// and 2 packets give Id 1 to 5 and Index 1,2,3,1,2. A damaged file (Serult &gt; 0)
        /// anywhere in the list aborts everything without opening a window.
        /// </summary>
        private void _showNaploRekord(List<DBNaploFile2> l) {
            try {
                if(l.Count == 0)
                    return;

                switch(l[0].Eszkoz.EszkozTipus.Id) {

                    // Uses the plain LogFile format, and BaseLogArray is read right after
                    // FromBytes without a further unpacking call.
                    case DBDeviceType.RFIDReader: {
                            List<RFIDReader.RFIDReaderDBNaploRekord> list = new List<RFIDReader.RFIDReaderDBNaploRekord>();

                            uint id = 1;

                            foreach(var item in l) {
                                if(item.Serult > 0) {
                                    Program.ShowInformationMessageBox("Sérült file nem bontható ki!");
                                    return;
                                }

                                int index = 1;
                                RFIDReader.LogFile fileAdat = new RFIDReader.LogFile();
                                fileAdat.FromBytes(item.Adat);

                                foreach(RFIDReader.BaseLogPacket baseLogAdatok in fileAdat.BaseLogArray) {
                                    RFIDReader.RFIDReaderDBNaploRekord rekord = new RFIDReader.RFIDReaderDBNaploRekord(baseLogAdatok);

                                    rekord.FileSorszam = item.Sorszam;
                                    rekord.Id = id++;
                                    rekord.Index = index++;
                                    list.Add(rekord);
                                }
                            }
                            _showWindowRFIDReader(list);
                            break;
                        }
                    // Uses LogFileWithFileId but, unlike the later types, calls no
                    // FileAdatKibontasWithFileId before reading BaseLogArray.
                    case DBDeviceType.MultiRFIDReader: {
                            List<MultiRFIDReader.MultiRFIDReaderDBNaploRekord> list = new List<MultiRFIDReader.MultiRFIDReaderDBNaploRekord>();

                            uint id = 1;

                            foreach(var item in l) {
                                if(item.Serult > 0) {
                                    Program.ShowInformationMessageBox("Sérült file nem bontható ki!");
                                    return;
                                }

                                int index = 1;
                                MultiRFIDReader.LogFileWithFileId fileAdat = new MultiRFIDReader.LogFileWithFileId();
                                fileAdat.FromBytes(item.Adat);

                                foreach(MultiRFIDReader.BaseLogPacket baseLogAdatok in fileAdat.BaseLogArray) {
                                    MultiRFIDReader.MultiRFIDReaderDBNaploRekord rekord = new MultiRFIDReader.MultiRFIDReaderDBNaploRekord(baseLogAdatok);

                                    rekord.FileSorszam = item.Sorszam;
                                    rekord.Id = id++;
                                    rekord.Index = index++;
                                    list.Add(rekord);
                                }
                            }
                            _showWindowMultiRFIDReader(list);
                            break;
                        }

                    // Two device types share the Kullancs log format. The generic window gets its
                    // columns from ListColumnHeaderItemNaploFile over the default log type list.
                    case DBDeviceType.Kullancs:
                    case DBDeviceType.Karpersely: {
                            List<Kullancs.KullancsDBNaploRekord> list = new List<Kullancs.KullancsDBNaploRekord>();

                            uint id = 1;

                            foreach(var item in l) {
                                if(item.Serult > 0) {
                                    Program.ShowInformationMessageBox("Sérült file nem bontható ki!");
                                    return;
                                }

                                int index = 1;
                                Kullancs.LogFile fileAdat = new Kullancs.LogFile();
                                fileAdat.FromBytes(item.Adat);

                                foreach(Kullancs.BaseLogPacket baseLogAdatok in fileAdat.BaseLogArray) {
                                    Kullancs.KullancsDBNaploRekord rekord = new Kullancs.KullancsDBNaploRekord(baseLogAdatok);

                                    rekord.FileSorszam = item.Sorszam;
                                    rekord.Id = id++;
                                    rekord.Index = index++;
                                    list.Add(rekord);
                                }
                            }
                            _showWindow(Kullancs.KullancsDBNaploRekord.ListColumnHeaderItemNaploFile(Kullancs.KullancsLogType.GetDefaultDataList()), list.ToList<object>());
                            break;
                        }
                    // After FromBytes, FileAdatKibontasWithFileId is called with false before
                    // BaseLogArray is enumerated.
                    case DBDeviceType.Patrol: {
                            List<Patrol.PatrolDBNaploRekord> list = new List<Patrol.PatrolDBNaploRekord>();

                            uint id = 1;

                            foreach(var item in l) {
                                if(item.Serult > 0) {
                                    Program.ShowInformationMessageBox("Sérült file nem bontható ki!");
                                    return;
                                }

                                int index = 1;
                                Patrol.LogFileWithFileId fileAdat = new Patrol.LogFileWithFileId();
                                fileAdat.FromBytes(item.Adat);
                                // This unpacking step has to run before the loop below reads
                                // BaseLogArray.
                                Patrol.LogFileWithFileId.FileAdatKibontasWithFileId(fileAdat, false);

                                foreach(Patrol.BaseLogPacket baseLogAdatok in fileAdat.BaseLogArray) {
                                    Patrol.PatrolDBNaploRekord rekord = new Patrol.PatrolDBNaploRekord(baseLogAdatok);

                                    rekord.FileSorszam = item.Sorszam;
                                    rekord.Id = id++;
                                    rekord.Index = index++;
                                    list.Add(rekord);
                                }
                            }
                            _showWindowPatrol(list);
                            break;
                        }
                    // Decoded like Patrol, but shown in the generic window with the column
                    // dictionary from DictColumnHeaderItem.
                    case DBDeviceType.Kullancs3NS: {
                            List<Kullancs3NS.Kullancs3NSDBNaploRekord> list = new List<Kullancs3NS.Kullancs3NSDBNaploRekord>();

                            uint id = 1;

                            foreach(var item in l) {
                                if(item.Serult > 0) {
                                    Program.ShowInformationMessageBox("Sérült file nem bontható ki!");
                                    return;
                                }

                                int index = 1;
                                Kullancs3NS.LogFileWithFileId fileAdat = new Kullancs3NS.LogFileWithFileId();
                                fileAdat.FromBytes(item.Adat);
                                Kullancs3NS.LogFileWithFileId.FileAdatKibontasWithFileId(fileAdat);

                                foreach(Kullancs3NS.BaseLogPacket baseLogAdatok in fileAdat.BaseLogArray) {
                                    Kullancs3NS.Kullancs3NSDBNaploRekord rekord = new Kullancs3NS.Kullancs3NSDBNaploRekord(baseLogAdatok);

                                    rekord.FileSorszam = item.Sorszam;
                                    rekord.Id = id++;
                                    rekord.Index = index++;
                                    list.Add(rekord);
                                }
                            }
                            _showWindow(DictColumnHeaderItem.Kullancs3NSDBNaploRekordListColumnHeaderItemNaploFile(), list.ToList<object>());
                            break;
                        }
                    // Same flow as Kullancs3NS with its own record type and column dictionary.
                    case DBDeviceType.Kullancs3: {
                            List<Kullancs3.Kullancs3DBNaploRekord> list = new List<Kullancs3.Kullancs3DBNaploRekord>();

                            uint id = 1;

                            foreach(var item in l) {
                                if(item.Serult > 0) {
                                    Program.ShowInformationMessageBox("Sérült file nem bontható ki!");
                                    return;
                                }

                                int index = 1;
                                Kullancs3.LogFileWithFileId fileAdat = new Kullancs3.LogFileWithFileId();
                                fileAdat.FromBytes(item.Adat);
                                Kullancs3.LogFileWithFileId.FileAdatKibontasWithFileId(fileAdat);

                                foreach(Kullancs3.BaseLogPacket baseLogAdatok in fileAdat.BaseLogArray) {
                                    Kullancs3.Kullancs3DBNaploRekord rekord = new Kullancs3.Kullancs3DBNaploRekord(baseLogAdatok);

                                    rekord.FileSorszam = item.Sorszam;
                                    rekord.Id = id++;
                                    rekord.Index = index++;
                                    list.Add(rekord);
                                }
                            }
                            _showWindow(DictColumnHeaderItem.Kullancs3DBNaploRekordListColumnHeaderItemNaploFile(), list.ToList<object>());
                            break;
                        }
                    // Same flow as Kullancs3NS with the Infopult record type and column
                    // dictionary.
                    case DBDeviceType.Infopult: {
                            List<Infopult.InfopultDBNaploRekord> list = new List<Infopult.InfopultDBNaploRekord>();

                            uint id = 1;

                            foreach(var item in l) {
                                if(item.Serult > 0) {
                                    Program.ShowInformationMessageBox("Sérült file nem bontható ki!");
                                    return;
                                }

                                int index = 1;
                                Infopult.LogFileWithFileId fileAdat = new Infopult.LogFileWithFileId();
                                fileAdat.FromBytes(item.Adat);
                                Infopult.LogFileWithFileId.FileAdatKibontasWithFileId(fileAdat);

                                foreach(Infopult.BaseLogPacket baseLogAdatok in fileAdat.BaseLogArray) {
                                    Infopult.InfopultDBNaploRekord rekord = new Infopult.InfopultDBNaploRekord(baseLogAdatok);

                                    rekord.FileSorszam = item.Sorszam;
                                    rekord.Id = id++;
                                    rekord.Index = index++;
                                    list.Add(rekord);
                                }
                            }
                            _showWindow(DictColumnHeaderItem.InfopultDBNaploRekordListColumnHeaderItemNaploFile(), list.ToList<object>());
                            break;
                        }
                    // No decoding happens here. After the damage check, the raw files go to the
                    // device's own control, which builds its rows from them.
                    case DBDeviceType.RTKSentinelRemoteCan: {
                            foreach(var item in l) {
                                if(item.Serult > 0) {
                                    Program.ShowInformationMessageBox("Sérült file nem bontható ki!");
                                    return;
                                }
                            }
                            _showWindowRTKSentinelRemoteCan(l);
                            break;
                        }
                    // These five RFIDReader4 variants and RFIDReader3 all use the RFIDReader4 log
                    // format and window.
                    case DBDeviceType.SzimRFIDReader4:
                    case DBDeviceType.KvikLockRFIDReader4:
                    case DBDeviceType.HuzagolasRFIDReader4:
                    case DBDeviceType.MagnetesRFIDReader4:
                    case DBDeviceType.TurnstileRFIDReader4:
                    case DBDeviceType.RFIDReader3: {
                            List<RFIDReader4.RFIDReader4DBNaploRekord> list = new List<RFIDReader4.RFIDReader4DBNaploRekord>();

                            uint id = 1;

                            foreach(var item in l) {
                                if(item.Serult > 0) {
                                    Program.ShowInformationMessageBox("Sérült file nem bontható ki!");
                                    return;
                                }

                                int index = 1;
                                RFIDReader4.LogFileWithFileId fileAdat = new RFIDReader4.LogFileWithFileId();
                                fileAdat.FromBytes(item.Adat);
                                RFIDReader4.LogFileWithFileId.FileAdatKibontasWithFileId(fileAdat);

                                foreach(RFIDReader4.BaseLogPacket baseLogAdatok in fileAdat.BaseLogArray) {
                                    RFIDReader4.RFIDReader4DBNaploRekord rekord = new RFIDReader4.RFIDReader4DBNaploRekord(baseLogAdatok);

                                    rekord.FileSorszam = item.Sorszam;
                                    rekord.Id = id++;
                                    rekord.Index = index++;
                                    list.Add(rekord);
                                }
                            }
                            _showWindowRFIDReader4(list);
                            break;
                        }

                    // The Pin variants, including RFIDReader3Pin, share the RFIDReader4Pin format
                    // and window.
                    case DBDeviceType.SzimRFIDReader4Pin:
                    case DBDeviceType.KvikLockRFIDReader4Pin:
                    case DBDeviceType.HuzagolasRFIDReader4Pin:
                    case DBDeviceType.MagnetesRFIDReader4Pin:
                    case DBDeviceType.TurnstileRFIDReader4Pin:
                    case DBDeviceType.RFIDReader3Pin: {
                            List<RFIDReader4Pin.RFIDReader4PinDBNaploRekord> list = new List<RFIDReader4Pin.RFIDReader4PinDBNaploRekord>();

                            uint id = 1;

                            foreach(var item in l) {
                                if(item.Serult > 0) {
                                    Program.ShowInformationMessageBox("Sérült file nem bontható ki!");
                                    return;
                                }

                                int index = 1;
                                RFIDReader4Pin.LogFileWithFileId fileAdat = new RFIDReader4Pin.LogFileWithFileId();
                                fileAdat.FromBytes(item.Adat);
                                RFIDReader4Pin.LogFileWithFileId.FileAdatKibontasWithFileId(fileAdat);

                                foreach(RFIDReader4Pin.BaseLogPacket baseLogAdatok in fileAdat.BaseLogArray) {
                                    RFIDReader4Pin.RFIDReader4PinDBNaploRekord rekord = new RFIDReader4Pin.RFIDReader4PinDBNaploRekord(baseLogAdatok);

                                    rekord.FileSorszam = item.Sorszam;
                                    rekord.Id = id++;
                                    rekord.Index = index++;
                                    list.Add(rekord);
                                }
                            }
                            _showWindowRFIDReader4Pin(list);
                            break;
                        }
                    // Device types without a decoder only get a warning, and no window opens.
                    default:
                        Program.ShowWarningMessageBox("Az eszköztipus filejainak kibontása nincs implementálva!", "Figyelmeztetés");
                        break;
                }
            } catch(Exception ex) {
                Program.LogExceptionAndMessageBox(ex, "Napló file rekordjai ", ex.ToString());
            }
        }

        #region func

        /// <summary>
        /// Reuses the generic grid control with refresh and export hidden. dict must contain the
        /// key "Dátum idő", otherwise the indexer throws KeyNotFoundException, which
        /// _showNaploRekord catches. The window opens with Show, so the user can keep working in
        /// this list.
        /// </summary>
        private void _showWindow(Dictionary<string, ColumnHeaderItem> dict, IList<object> list) {
            MyWindow mw = new MyWindow();
            mw.Owner = Application.Current.MainWindow;
            mw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            mw.ShowInTaskbar = false;
            mw.Style = FindResource("WindowStyle") as Style;

            mw.Title = "File rekordjai";

            UCGridViewKimutatas2 uc = new UCGridViewKimutatas2();
            mw.Content = uc;

            uc.IsTabItemTablazatVisible = true;
            uc.IsRefreshVisible = false;
            uc.IsExportVisible = false;

            dict["Dátum idő"].IsFilterable = false;
            uc.ListColumnHeaderItem = dict;
            uc.OCEntities = new ObservableCollection<object>(list);

            mw.Show();
        }

        /// <summary>
        /// The RTK control receives the undecoded files through its own _updateEntities.
        /// </summary>
        private void _showWindowRTKSentinelRemoteCan(List<DBNaploFile2> list) {

            MyWindow mw = new MyWindow();
            mw.Owner = Application.Current.MainWindow;
            mw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            mw.ShowInTaskbar = false;
            mw.Style = FindResource("WindowStyle") as Style;
            mw.Title = "File rekordjai";

            RTKSentinelRemoteCan.UCKimutatasRTKSentinelRemoteCanFile kimutatas = new RTKSentinelRemoteCan.UCKimutatasRTKSentinelRemoteCanFile();
            mw.Content = kimutatas;
            // The device and date header is hidden because the rows are already given and no query
            // runs in this window.
            kimutatas.gHeader.Visibility = Visibility.Collapsed;

            kimutatas._updateEntities(list);

            mw.Show();
        }

        /// <summary>
        /// Shows the records in the RFIDReader4 control with its header hidden. The rows are copied
        /// into a new collection.
        /// </summary>
        private void _showWindowRFIDReader4(IList<RFIDReader4.RFIDReader4DBNaploRekord> list) {

            MyWindow mw = new MyWindow();
            mw.Owner = Application.Current.MainWindow;
            mw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            mw.ShowInTaskbar = false;
            mw.Style = FindResource("WindowStyle") as Style;
            mw.Title = "File rekordjai";

            RFIDReader4.UCKimutatasRFIDReader4File kimutatas = new RFIDReader4.UCKimutatasRFIDReader4File();
            mw.Content = kimutatas;
            kimutatas.gHeader.Visibility = Visibility.Collapsed;

            kimutatas.OCEntities = new ObservableCollection<RFIDReader4.RFIDReader4DBNaploRekord>(list);

            mw.Show();
        }
        /// <summary>
        /// Same as the RFIDReader4 window with the Pin control and record type.
        /// </summary>
        private void _showWindowRFIDReader4Pin(IList<RFIDReader4Pin.RFIDReader4PinDBNaploRekord> list) {

            MyWindow mw = new MyWindow();
            mw.Owner = Application.Current.MainWindow;
            mw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            mw.ShowInTaskbar = false;
            mw.Style = FindResource("WindowStyle") as Style;
            mw.Title = "File rekordjai";

            RFIDReader4Pin.UCKimutatasRFIDReader4PinFile kimutatas = new RFIDReader4Pin.UCKimutatasRFIDReader4PinFile();
            mw.Content = kimutatas;
            kimutatas.gHeader.Visibility = Visibility.Collapsed;

            kimutatas.OCEntities = new ObservableCollection<RFIDReader4Pin.RFIDReader4PinDBNaploRekord>(list);

            mw.Show();
        }

        /// <summary>
        /// Same pattern for Patrol records and the Patrol control.
        /// </summary>
        private void _showWindowPatrol(IList<Patrol.PatrolDBNaploRekord> list) {
           
            MyWindow mw = new MyWindow();
            mw.Owner = Application.Current.MainWindow;
            mw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            mw.ShowInTaskbar = false;
            mw.Style = FindResource("WindowStyle") as Style;
            mw.Title = "File rekordjai";

            Patrol.UCKimutatasPatrolFile kimutatas = new Patrol.UCKimutatasPatrolFile();
            mw.Content = kimutatas;
            kimutatas.gHeader.Visibility = Visibility.Collapsed;

            kimutatas.OCEntities = new ObservableCollection<Patrol.PatrolDBNaploRekord>(list);

            mw.Show();
        }

        /// <summary>
        /// Same pattern for MultiRFIDReader records and its control.
        /// </summary>
        private void _showWindowMultiRFIDReader(IList<MultiRFIDReader.MultiRFIDReaderDBNaploRekord> list) {

            MyWindow mw = new MyWindow();
            mw.Owner = Application.Current.MainWindow;
            mw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            mw.ShowInTaskbar = false;
            mw.Style = FindResource("WindowStyle") as Style;
            mw.Title = "File rekordjai";

            MultiRFIDReader.UCKimutatasMultiRFIDReaderFile kimutatas = new MultiRFIDReader.UCKimutatasMultiRFIDReaderFile();
            mw.Content = kimutatas;
            kimutatas.gHeader.Visibility = Visibility.Collapsed;

            kimutatas.OCEntities = new ObservableCollection<MultiRFIDReader.MultiRFIDReaderDBNaploRekord>(list);

            mw.Show();
        }

        /// <summary>
        /// Same pattern for RFIDReader records and the RFIDReader control.
        /// </summary>
        private void _showWindowRFIDReader(IList<RFIDReader.RFIDReaderDBNaploRekord> list) {

            MyWindow mw = new MyWindow();
            mw.Owner = Application.Current.MainWindow;
            mw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            mw.ShowInTaskbar = false;
            mw.Style = FindResource("WindowStyle") as Style;
            mw.Title = "File rekordjai";

            RFIDReader.UCKimutatasRFIDReaderFile kimutatas = new RFIDReader.UCKimutatasRFIDReaderFile();
            mw.Content = kimutatas;
            kimutatas.gHeader.Visibility = Visibility.Collapsed;

            kimutatas.OCEntities = new ObservableCollection<RFIDReader.RFIDReaderDBNaploRekord>(list);

            mw.Show();
        }

        #region Lekrdezes

        /// <summary>
        /// Has the same signature as _lekerdezes, so that method can be started with BeginInvoke.
        /// </summary>
        private delegate List<DBNaploFile2> AsyncLekerdezesDelegate(List<uint> listEszkozId, FilterDateTime filter, string dtOszlopNev);

        /// <summary>
        /// BeginInvoke runs _lekerdezes on a thread-pool thread. The delegate itself is passed as
        /// the state so the callback can call EndInvoke on it. The progress bar is opened here and
        /// closed in the finally block of the callback.
        /// </summary>
        private void LekerdezesAsync(List<uint> listEszkozId, FilterDateTime filter, string dtOszlopNev) {
            AsyncLekerdezesDelegate del = new AsyncLekerdezesDelegate(_lekerdezes);
            del.BeginInvoke(listEszkozId, filter, dtOszlopNev, LekerdezesCallbackMethod, del);

            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the pool thread. Send blocks that thread until the lambda has finished on the UI
        /// thread. EndInvoke rethrows any exception from _lekerdezes, so query failures reach the
        /// catch block here. The finally block closes the progress bar whether the query worked or
        /// not.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar) {
            SendOrPostCallback cb = (o) => {
                try {
                    IAsyncResult result = o as IAsyncResult;
                    AsyncLekerdezesDelegate del = result.AsyncState as AsyncLekerdezesDelegate;
                    List<DBNaploFile2> entities = del.EndInvoke(result);

                    _updateEntities(entities);
                } catch(Exception ex) {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName));
                } finally {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(cb, ar);
        }

        /// <summary>
        /// Runs on the background thread with one repository call per device id. The progress is
        /// updated after each call, so 4 devices give 25, 50, 75 and 100. An empty id list makes no
        /// call and no progress update, and returns an empty list.
        /// </summary>
        private List<DBNaploFile2> _lekerdezes(List<uint> l, FilterDateTime filter, string dtOszlopNev) {
            List<DBNaploFile2> list = new List<DBNaploFile2>();

            int rcd = 0;

            EszkozKimutatasRepository ekr = new EszkozKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            foreach(uint eszkozId in l) {
                list.AddRange(ekr.EszkozKimutatasNaploFile(new List<uint>() { eszkozId }, filter, dtOszlopNev));
                rcd++;
                Program.SetProgressBarValue((int)(((double)rcd / l.Count) * 100));
            }

            // The results are joined device by device, so this sorts them by DatumIdo ascending
            // across all devices. List.Sort is not stable, so files with equal times may appear in
            // any order.
            list.Sort((a, b) => a.DatumIdo.CompareTo(b.DatumIdo));

            return list;
        }

        #endregion


        #endregion
    }
}
