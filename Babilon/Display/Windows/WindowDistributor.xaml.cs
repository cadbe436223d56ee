/*
 * Edits one distributor record held in the Entity dependency property, which the XAML binds to.
 * The image button opens a file picker, scales the chosen picture to a height of 200 pixels while
 * keeping its proportions, and stores it on the entity both as a bitmap and as a PNG-converted
 * image. Saving first moves that bitmap into the entity's attachment, then sends the entity to the
 * repository, writes a log entry and closes the dialog with a true result. Failures are logged and
 * shown, and the window stays open.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using Image = System.Drawing.Image;

namespace Babilon.Display.Windows
{
    /// <summary>
    ///     Interaction logic for WindowDistributor.xaml
    /// </summary>
    public partial class WindowDistributor
    {
        /// <summary>
        /// Inserted into the log entry and the error message texts.
        /// </summary>
        private const string WINDOW_NAME = "Forgalmazó";
        /// <summary>
        /// Only the height is kept exactly; the width is multiplied by the source aspect ratio in
        /// _openImage.
        /// </summary>
        private const int IMAGE_WIDTH = 200;
        private const int IMAGE_HEIGHT = 200;

        /// <summary>
        /// Registered as a dependency property so XAML bindings are notified when a different
        /// entity is assigned.
        /// </summary>
        public static readonly DependencyProperty EntityProperty = DependencyProperty.Register(
            "Entity", typeof(DBDisztributor), typeof(WindowDistributor));

        public WindowDistributor()
        {
            DesiredWidth = 446;
            DesiredHeight = 487;
            InitSize();
            InitializeComponent();
        }

        #region Properties

        public DBDisztributor Entity
        {
            get { return (DBDisztributor)GetValue(EntityProperty); }
            set { SetValue(EntityProperty, value); }
        }

        public DBDisztributor OriginalEntity { get; set; }

        #endregion

        #region Events

        private void onLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // WPF can raise Loaded more than once, so the handler unsubscribes itself to run only
            // the first time.
            Loaded -= onLoaded;

            try
            {
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "onLoaded",
                    string.Format("Hiba a {0} szerkesztése ablak megnyitásakor!", WINDOW_NAME));
                Close();
            }
        }

        private void save_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs before the repository update so that an image picked in _openImage is part
                // of what gets saved.
                Entity.SetCsatolmanyFromCsatlomanyBitmap();
                var repo = new DisztributorRepository(DataSources.Instance.CreateRepositoryInfo());
                repo.DisztributorFrissites(Entity);

                Program.Logger.AddLog(WINDOW_NAME, TalsaTix.Log.LogLevel.Information,
                    string.Format("{0} mentése. Név: {1}, FelhasználóID: {2}", WINDOW_NAME, Entity.Nev,
                        DataSources.Instance.Felhasznalo.Id));
                // Closes the modal dialog and returns true to the caller of ShowDialog.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                // DialogResult is not set here, so the dialog stays open and the user can retry or
                // cancel.
                e.Handled = false;
                Program.LogExceptionAndMessageBox(ex, "mentes_OnClick",
                    string.Format("Hiba a {0} mentésekor!", WINDOW_NAME));
            }
        }

        private void cancel_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        #endregion

        private void _openImage()
        {
            var openFileDialog = new System.Windows.Forms.OpenFileDialog();

            // If the user cancels the picker, the entity is left unchanged.
            var result = openFileDialog.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    var bitmap = new Bitmap(openFileDialog.FileName);

                    // Width divided by height; for example, 400x200 gives 2.0, so the result is
                    // 400x200, and 300x600 gives 0.5, so the result is 100x200.
                    double aspect = (double)bitmap.Width / (double)bitmap.Height;
                    Entity.CsatolmanyBitmap = ImageProcessing.ResizeBitmap(bitmap, (int)(IMAGE_WIDTH * aspect), IMAGE_HEIGHT);

                    // The bitmap is also converted to a PNG-encoded image that the window can
                    // display.
                    Entity.CsatolmanyKep = ImageProcessing.ConvertBitmapToBitmapImage(Entity.CsatolmanyBitmap,
                        ImageFormat.Png);

                    Program.Logger.AddLog(TalsaTix.Log.LogLevel.Debug, "Kép megnyitás sikeres");
                }
                catch (Exception ex)
                {
                    // A file the Bitmap constructor cannot read ends up here, and the entity keeps
                    // its previous image.
                    Program.LogExceptionAndMessageBox(ex, "_openImage", "Hiba a kép megnyitásakor! ");
                }
            }
        }

        private void KepCsere_OnClick(object sender, RoutedEventArgs e)
        {
            _openImage();
        }
    }
}
