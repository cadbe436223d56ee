/*
 * Shows, for one DBKimutatasBejartUtvonal, the route's defined UtvonalCsomopont items next to the
 * entity's touched ones, and marks touched items that sit at the same position as in the route.
 * The private constructor sets the size and captures the SynchronizationContext; the public
 * constructor chains to it and loads the XAML. It then sorts both lists with ISorszamComparer and
 * compares them index by index. The results go into the dependency properties OCEntities (route)
 * and OCEntitiesErintett (touched).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.ObjectModel;
using TalsaTix.DatabaseManager.Entities;
using System.Threading;
using System.Net.Sockets;
using Babilon.Display.Windows;
using TalsaTix.WPF.Controls;
using TalsaTix.Interfaces;


namespace Babilon.Display.Windows
{
    public partial class WindowEszkozUtvonalErintettCsomopont : MyScaleWindow
    {
        #region Fields
        private const string WINDOW_NAME = "útvonal ellenörzőpontjai";
        private SynchronizationContext _context;
        #endregion

        #region DependencyProperties

        public static readonly DependencyProperty EntityProperty = DependencyProperty.Register(
        "Entity",
        typeof(DBKimutatasBejartUtvonal),
        typeof(WindowEszkozUtvonalErintettCsomopont),
        new PropertyMetadata((DBKimutatasBejartUtvonal)null));

        /// <summary>
        /// The metadata default is a single collection instance shared by windows that never set
        /// the property; the public constructor assigns new collections to both properties.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register(
        "OCEntities",
        typeof(ObservableCollection<DBKimutatasErintettUtvonalCsomopont>),
        typeof(WindowEszkozUtvonalErintettCsomopont),
        new PropertyMetadata(new ObservableCollection<DBKimutatasErintettUtvonalCsomopont>()));

        public static readonly DependencyProperty OCEntitiesErintettProperty = DependencyProperty.Register(
        "OCEntitiesErintett",
        typeof(ObservableCollection<DBKimutatasErintettUtvonalCsomopont>),
        typeof(WindowEszkozUtvonalErintettCsomopont),
        new PropertyMetadata(new ObservableCollection<DBKimutatasErintettUtvonalCsomopont>()));

        #endregion

        #region Ctor
        /// <summary>
        /// This constructor is private, so windows are created only through the entity constructor,
        /// which runs it first.
        /// </summary>
        private WindowEszkozUtvonalErintettCsomopont()
            : base()
        {
            this.DesiredWidth = 800;
            this.DesiredHeight = 600;
            this.InitSize();


            // Holds the creating thread's context, or null if that thread has none.
            this._context = SynchronizationContext.Current;
        }

        public WindowEszkozUtvonalErintettCsomopont(DBKimutatasBejartUtvonal entity)
            : this()
        {
            this.InitializeComponent();

            this.Title = String.Format("{0} útvonal ellenörzőpontjai", entity.Utvonal.Nev);

            // ez itt teljesen redundáns lesz, de azért átadjuk a listán is az entitytú dolgot.
            this.Entity = entity;

            // table 2-es initje
            List<DBKimutatasErintettUtvonalCsomopont> lErintettCsomopont = new List<DBKimutatasErintettUtvonalCsomopont>();
            // Copying into a list allows sorting without reordering the entity's own collection.
            foreach (DBKimutatasErintettUtvonalCsomopont ktmp in entity.OCErintettUtvonalCsomopont)
            {
                lErintettCsomopont.Add(ktmp);
            }
            ISorszamComparer isoszcomp = new ISorszamComparer();
            // The same comparer sorts both lists, so index i in each holds the i-th element in
            // comparer order.
            lErintettCsomopont.Sort(isoszcomp);

            // mivel az UtvonalCsomopont collekciója lusta, ezért fel kell "keltenem"
            List<DBEszkozUtvonalCsomopont> lUtvonalCsomopont = new List<DBEszkozUtvonalCsomopont>();
            foreach (DBEszkozUtvonalCsomopont ktmp in entity.Utvonal.OCEszkozUtvonalCsomopont)
            {
                lUtvonalCsomopont.Add(ktmp);
            }
            lUtvonalCsomopont.Sort(isoszcomp);

            // az utvonalat megjelelitö DBKimutatas...-eket lecache-elni
            List<DBKimutatasErintettUtvonalCsomopont> cacheUtvonalCsomopont  = new List<DBKimutatasErintettUtvonalCsomopont>();
            // Each route item gets a new row with DatumIdo set to DateTime.MinValue and one shared
            // deadline of start time plus the route's Hatarido. For example, a start of 08:00 plus
            // 2 hours gives 10:00 on every row.
            foreach (DBEszkozUtvonalCsomopont ktmp in lUtvonalCsomopont)
            {
                DBKimutatasErintettUtvonalCsomopont k1tmp = new DBKimutatasErintettUtvonalCsomopont();
                k1tmp.UtvonalCsomopont = ktmp;
                k1tmp.DatumIdo = DateTime.MinValue;
                k1tmp.Hatarido = entity.DatumIdoKezdo + entity.Utvonal.Hatarido;
                cacheUtvonalCsomopont.Add(k1tmp);
            }

            // kigyüjtöm melyik a rövidebb
            int iMinSzamossag = cacheUtvonalCsomopont.Count;
            // Only the first iMinSzamossag positions are compared; extra items in the longer list
            // are left as they are.
            if (lErintettCsomopont.Count < iMinSzamossag)
                iMinSzamossag = lErintettCsomopont.Count;

            // bejárom a rövidebbet, egyenként.
            for (int iTmpA = 0; iTmpA < iMinSzamossag; iTmpA++)
            {
                // azonos sorszámú elemek id-jét hasonlítja össze
                if (lErintettCsomopont[iTmpA].UtvonalCsomopont.Id == cacheUtvonalCsomopont[iTmpA].UtvonalCsomopont.Id)
                    lErintettCsomopont[iTmpA].IsJoSorszam = true;
            }

            // legvegen Feltolteni a Fieldeket
            OCEntities = new ObservableCollection<DBKimutatasErintettUtvonalCsomopont>(cacheUtvonalCsomopont);
            OCEntitiesErintett = new ObservableCollection<DBKimutatasErintettUtvonalCsomopont>(lErintettCsomopont);
        }

        #endregion

        #region Properties
        public DBKimutatasBejartUtvonal Entity
        {
            set { SetValue(EntityProperty, value); }
            get { return (DBKimutatasBejartUtvonal)GetValue(EntityProperty); }
        }
        public ObservableCollection<DBKimutatasErintettUtvonalCsomopont> OCEntities
        {
            set { SetValue(OCEntitiesProperty, value); }
            get { return (ObservableCollection<DBKimutatasErintettUtvonalCsomopont>)GetValue(OCEntitiesProperty); }
        }
        public ObservableCollection<DBKimutatasErintettUtvonalCsomopont> OCEntitiesErintett
        {
            set { SetValue(OCEntitiesErintettProperty, value); }
            get { return (ObservableCollection<DBKimutatasErintettUtvonalCsomopont>)GetValue(OCEntitiesErintettProperty); }
        }
        #endregion

        #region Event handlers

        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the first row's header shows "1".
            e.Row.Header = (e.Row.GetIndex() + 1).ToString();
        }
        #endregion
    }
}
