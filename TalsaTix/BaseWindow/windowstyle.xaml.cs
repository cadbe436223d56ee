using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Drawing;
using System.Windows.Forms;
using Cursor = System.Windows.Forms.Cursor;
using Label = System.Windows.Controls.Label;
using Button = System.Windows.Controls.Button;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace TalsaTix.BaseWindow
{
    /// <summary>
    /// Event handlers of the window template: moving, resizing and the title bar buttons.
    /// </summary>
    public partial class WindowStyle : ResourceDictionary
    {
        #region Private methods

        /// <summary>
        /// This field indicates the resizing mode.
        /// </summary>
        private bool _IsResizing;

        /// <summary>
        /// This property indicates the MoveableByKeyboard mode.
        /// </summary>
        private bool _IsMoveableByKeyboard;

        /// <summary>
        /// This property indicates the MovingByKeyboard mode.
        /// </summary>
        private bool _IsMovingByKeyboard;

        /// <summary>
        /// Constant for Minimal height of a Window.
        /// </summary>
        private const double MINHEIGHT = 33;

        /// <summary>
        /// Constant for Minimal width of a Window.
        /// </summary>
        private const double MINWIDTH = 150;

        /// <summary>
        /// Constant for Window movability with keyboard
        /// </summary>
        private const int WINDOWSTEPVALUE = 4;

        /// <summary>
        /// Label object that used as "sensor" in some occasion.
        /// </summary>
        private System.Windows.Controls.Label _ActualLabel;

        /// <summary>
        /// Border object that using for moveability.
        /// </summary>
        private System.Windows.Controls.Border _TitleBorder;

        /// <summary>
        /// Timer object for resizing.
        /// </summary>
        private System.Windows.Forms.Timer _Timer;

        /// <summary>
        /// Timer object for moving.
        /// </summary>
        private System.Windows.Forms.Timer _TimerForMoving;

        /// <summary>
        /// Point object to save the actual position of the Mouse.
        /// </summary>
        private System.Drawing.Point _ActualMousePosition;

        /// <summary>
        /// WindowStyle Constructor.
        /// </summary>
        public WindowStyle()
            : base() 
        {
            //
            //Initialize component from XAML.
            //
            this.InitializeComponent();

            //
            //Initialize private properties.
            //
            this._IsResizing = false;
            // The window becomes movable by keyboard only after Move is chosen from the title bar
            // menu.
            this._IsMoveableByKeyboard = false;
            // Set by the first key press after Move. From then on, arrow keys move the window.
            this._IsMovingByKeyboard = false;
          
            //
            //Initialize Timer object
            //
            this._Timer = new System.Windows.Forms.Timer();
            // The timer polls the cursor every 10 ms. A resize is calculated only when the cursor
            // has moved since the previous tick.
            this._Timer.Interval = 10;
            this._Timer.Tick += new EventHandler(_Timer_Tick);
          
            //
            //Initialize TimerForMoving object.
            //
            this._TimerForMoving = new System.Windows.Forms.Timer();
            // Keyboard moving also polls every 10 ms and repositions the window from the cursor on
            // each tick.
            this._TimerForMoving.Interval = 10;
            this._TimerForMoving.Tick += new EventHandler(_TimerForMoving_Tick);

            //
            //Initialize ActualMousePosition object.
            //
            this._ActualMousePosition = new System.Drawing.Point(0, 0);
        }

        /// <summary>
        /// Timer ticking method. Calculates The resizing.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">EventArgs object.</param>
        private void _Timer_Tick(object sender, EventArgs e)
        {
            //If we are not resizing then it's useless to calculate
            if (!this._IsResizing) return;

            //Get actual cursor position.
            System.Drawing.Point tmpPoint = Cursor.Position;

            //If our Mouse has moved then we can calculate the resizing.
            if (!this._ActualMousePosition.Equals(tmpPoint))
            {
                //Calculate the resize for the appopiate side(s).
                switch (this._ActualLabel.Name)
                {
                    // A corner runs two side calculations in turn, vertical first, then
                    // horizontal. Label names not listed here cause no resize.
                    case "Label_Top":
                        Resize_Top(this._ActualLabel);
                        break;
                    case "Label_Bottom":
                        Resize_Bottom(this._ActualLabel);
                        break;
                    case "Label_Left":
                    // The side labels inside the title bar resize exactly like the ordinary side
                    // labels.
                    case "Label_LeftInTitle":
                        Resize_Left(this._ActualLabel);
                        break;
                    case "Label_Right":
                    case "Label_RightInTitle":
                        Resize_Right(this._ActualLabel);
                        break;
                    case "Label_TopLeft":
                        Resize_Top(this._ActualLabel);
                        Resize_Left(this._ActualLabel);
                        break;
                    case "Label_TopRight":
                        Resize_Top(this._ActualLabel);
                        Resize_Right(this._ActualLabel);
                        break;
                    case "Label_BottomLeft":
                        Resize_Bottom(this._ActualLabel);
                        Resize_Left(this._ActualLabel);
                        break;
                    case "Label_BottomRight":
                        Resize_Bottom(this._ActualLabel);
                        Resize_Right(this._ActualLabel);
                        break;
                }

                //Store the Position of the cursor.
                _ActualMousePosition = tmpPoint;
            }
        }

        /// <summary>
        /// TimerForMoving ticking method. Calculates The moving by keyboard.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">EventArgs object.</param>
        private void _TimerForMoving_Tick(object sender, EventArgs e)
        {
            //If we are not moving by keyboard then exit.
            if (!this._IsMovingByKeyboard) return;

            //Take necessary reference.
            Window tmpWindow = (Window)this._TitleBorder.TemplatedParent;
            // While keyboard moving runs, the window is centred horizontally on the cursor and
            // placed 16 units above it (4 × 4), matching the +16 offset used when the cursor is
            // placed on the title bar.
            System.Drawing.Point tmpPoint = Cursor.Position;
            
            //Setting the Left.
            tmpWindow.Left = tmpPoint.X - (tmpWindow.Width / 2);

            //Setting the Top.
            tmpWindow.Top = tmpPoint.Y - (WindowStyle.WINDOWSTEPVALUE * 4);    
        }

        /// <summary>
        /// Method that handle the click event on the CloseButton.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Routed event arguments.</param>
        private void _ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            //Get Button reference.
            System.Windows.Controls.Button tmpButton = (System.Windows.Controls.Button)sender;

            //Get Window reference.
            Window tmpWindow = (Window)tmpButton.TemplatedParent;

            //Close
            tmpWindow.Close();
        }

        /// <summary>
        /// Method that handle the MouseDown event of the Label that is used as resizer.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">MouseButton event arguments.</param>
        private void Resize_Begin(object sender, MouseButtonEventArgs e)
        {
            //We begin to resize.
            _IsResizing = true;

            //Get Label reference.
            Label tmpLabel = (Label)sender;
            // Kept so the timer tick knows which side or corner is being dragged. It stays set
            // after Resize_End, but the tick ignores it once _IsResizing is false.
            _ActualLabel = tmpLabel;

            //Mouse capture.
            tmpLabel.CaptureMouse();

            //Timer starting.
            _Timer.Start();
        }

        /// <summary>
        /// Method that handle the MouseUp event of the Label that is used as resizer.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">MouseButton event arguments.</param>
        private void Resize_End(object sender, MouseButtonEventArgs e)
        {
            //Resizing end.
            _IsResizing = false;

            //Get Label reference.
            Label tmpLabel = (Label)sender;

            //Release Mouse.
            tmpLabel.ReleaseMouseCapture();

            //Timer stopping.
            _Timer.Stop();
        }

        /// <summary>
        /// Calculation of the resizing of TopSide
        /// </summary>
        /// <param name="sender">Sender object.</param>
        private void Resize_Top(object sender)
        {
            //Get Window reference.
            Window tmpWindow = (Window)((FrameworkElement)sender).TemplatedParent;
            System.Windows.Point tmpPoint = Mouse.GetPosition(tmpWindow);
            System.Drawing.Point tmpPointCursor = Cursor.Position;

            //Resizing.
            if (tmpWindow.Top >= tmpPointCursor.Y)
            {
                // The new height would be the old height plus how far the cursor sits above the
                // top. It is applied directly only while it stays below MaxHeight.
                if ((tmpWindow.Height + tmpWindow.Top - tmpPointCursor.Y) < tmpWindow.MaxHeight)
                {
                    // The height grows by the distance the cursor sits above the current top.
                    // Height must change before Top, because this sum reads the old Top. With Top
                    // 200, cursor Y 180 and Height 300, Height becomes 320 and Top becomes 180.
                    tmpWindow.Height = tmpWindow.Height + (tmpWindow.Top - tmpPointCursor.Y);
                    // The top edge follows the cursor only after the height has grown, so the
                    // bottom edge does not move.
                    tmpWindow.Top = tmpPointCursor.Y;
                }
                else if (tmpWindow.Height < tmpWindow.MaxHeight)
                {
                    // Shifts Top by the amount the height is about to grow, so the bottom edge
                    // stays where it was while the height is clamped to MaxHeight. With Top 200,
                    // Height 300 and MaxHeight 400, Top becomes 100 and Height 400, and the bottom
                    // stays at 500.
                    tmpWindow.Top = tmpWindow.Top + (tmpWindow.Height - tmpWindow.MaxHeight);
                    tmpWindow.Height = tmpWindow.MaxHeight;
                }
            }
            else
            {
                // The lower limit is the larger of the fixed MINHEIGHT of 33 and the window's own
                // MinHeight. A window can therefore never be made shorter than 33, whatever
                // MinHeight it sets.
                double tmpValue = (WindowStyle.MINHEIGHT > tmpWindow.MinHeight) ? WindowStyle.MINHEIGHT : tmpWindow.MinHeight;
                // Shrinks freely only while the resulting height stays above the lower limit.
                // Otherwise the window is clamped to that limit.
                if (tmpValue < (tmpWindow.Height + tmpWindow.Top - tmpPointCursor.Y))
                {
                    // Here the cursor is below the top edge, so the difference is negative and the
                    // height shrinks. With Top 200, cursor Y 220 and Height 300, Height becomes
                    // 280.
                    tmpWindow.Height = tmpWindow.Height + (tmpWindow.Top - tmpPointCursor.Y);
                    tmpWindow.Top = tmpPointCursor.Y;
                }
                else if (tmpWindow.Height > tmpValue)
                {
                    // Moves Top down by the amount the height is about to shrink, so the bottom
                    // edge stays fixed while the height is clamped to the minimum. With Top 100,
                    // Height 300 and a minimum of 150, Top becomes 250 and Height 150, and the
                    // bottom stays at 400.
                    tmpWindow.Top = tmpWindow.Top + (tmpWindow.Height - tmpValue);
                    tmpWindow.Height = tmpValue;
                }
            }
        }

        /// <summary>
        /// Calculation of the resizing of BottomSide
        /// </summary>
        /// <param name="sender">Sender object.</param>
        private void Resize_Bottom(object sender)
        {
            //Get Window reference.
            Window tmpWindow = (Window)((FrameworkElement)sender).TemplatedParent;
            System.Windows.Point tmpPoint = Mouse.GetPosition(tmpWindow);
            System.Drawing.Point tmpPointCursor = Cursor.Position;

            //Resizing.
            if ((tmpWindow.Top + tmpWindow.Height) <= tmpPointCursor.Y)
            {
                // The bottom edge follows the cursor, so the height is the cursor's distance from
                // Top. Top itself never changes here.
                if ((tmpPointCursor.Y - tmpWindow.Top) < tmpWindow.MaxHeight)
                    tmpWindow.Height = tmpPointCursor.Y - tmpWindow.Top;
                else if (tmpWindow.Height < tmpWindow.MaxHeight)
                    tmpWindow.Height = tmpWindow.MaxHeight;
            }
            else
            {
                double tmpValue = (WindowStyle.MINHEIGHT > tmpWindow.MinHeight) ? WindowStyle.MINHEIGHT : tmpWindow.MinHeight;
                // Accepts the cursor only while it stays more than the lower limit below Top.
                // Otherwise the height is held at that limit.
                if ((tmpWindow.Top + tmpValue) < tmpPointCursor.Y)
                {
                    tmpWindow.Height = tmpPointCursor.Y - tmpWindow.Top;
                }
                else if (tmpWindow.Height > tmpValue)
                    tmpWindow.Height = tmpValue;
            }
        }

        /// <summary>
        /// Calculation of the resizing of LeftSide
        /// </summary>
        /// <param name="sender">Sender object.</param>
        private void Resize_Left(object sender)
        {
            //Get Window reference.
            Window tmpWindow = (Window)((FrameworkElement)sender).TemplatedParent;
            System.Windows.Point tmpPoint = Mouse.GetPosition(tmpWindow);
            System.Drawing.Point tmpPointCursor = Cursor.Position;

            //Resizing.
            if (tmpWindow.Left >= tmpPointCursor.X)
            {
                // The new width is accepted directly only while it stays below MaxWidth.
                if ((tmpWindow.Width + tmpWindow.Left - tmpPointCursor.X) < tmpWindow.MaxWidth)
                {
                    // Width is updated before Left, because the expression reads the old Left.
                    // With Left 200, cursor X 170 and Width 300, Width becomes 330 and Left
                    // becomes 170.
                    tmpWindow.Width = tmpWindow.Width + (tmpWindow.Left - tmpPointCursor.X);
                    tmpWindow.Left = tmpPointCursor.X;
                }
                else if (tmpWindow.Width < tmpWindow.MaxWidth)
                {
                    // Shifts Left by the amount the width grows, so the right edge stays fixed at
                    // MaxWidth. With Left 200, Width 300 and MaxWidth 400, Left becomes 100.
                    tmpWindow.Left = tmpWindow.Left + (tmpWindow.Width - tmpWindow.MaxWidth);
                    tmpWindow.Width = tmpWindow.MaxWidth;
                }
            }
            else
            {
                // The lower limit is the larger of MINWIDTH (150) and the window's own MinWidth. A
                // MinWidth of 100 still gives a limit of 150.
                double tmpValue = (WindowStyle.MINWIDTH > tmpWindow.MinWidth) ? WindowStyle.MINWIDTH : tmpWindow.MinWidth;
                // Shrinks freely only while the resulting width stays above the lower limit.
                if (tmpValue < (tmpWindow.Width + tmpWindow.Left - tmpPointCursor.X))
                {
                    // The cursor is right of the left edge here, so the width shrinks by that
                    // distance before Left moves onto the cursor.
                    tmpWindow.Width = tmpWindow.Width + (tmpWindow.Left - tmpPointCursor.X);
                    tmpWindow.Left = tmpPointCursor.X;
                }
                else if (tmpWindow.Width > tmpValue)
                {
                    // Same as the top side, but horizontal: Left moves right by the amount the
                    // width shrinks, so the right edge stays fixed. With Left 100, Width 300 and a
                    // minimum of 150, Left becomes 250 and Width 150.
                    tmpWindow.Left = tmpWindow.Left + (tmpWindow.Width - tmpValue);
                    tmpWindow.Width = tmpValue;
                }
            }
        }

        /// <summary>
        /// Calculation of the resizing of RightSide
        /// </summary>
        /// <param name="sender">Sender object.</param>
        private void Resize_Right(object sender)
        {
            //Get Window reference.
            Window tmpWindow = (Window)((FrameworkElement)sender).TemplatedParent;
            System.Windows.Point tmpPoint = Mouse.GetPosition(tmpWindow);
            System.Drawing.Point tmpPointCursor = Cursor.Position;

            //Resizing.
            if ((tmpWindow.Left + tmpWindow.Width) <= tmpPointCursor.X)
            {
                // The right edge follows the cursor, so the width is the cursor's distance from
                // Left. Left is never changed on this side.
                if ((tmpPointCursor.X - tmpWindow.Left) < tmpWindow.MaxWidth)
                    tmpWindow.Width = tmpPointCursor.X - tmpWindow.Left;
                else if (tmpWindow.Width < tmpWindow.MaxWidth)
                    tmpWindow.Width = tmpWindow.MaxWidth;
            }
            else
            {
                double tmpValue = (WindowStyle.MINWIDTH > tmpWindow.MinWidth) ? WindowStyle.MINWIDTH : tmpWindow.MinWidth;
                // Accepts the cursor only while the resulting width stays above the lower limit.
                if ((tmpWindow.Left + tmpValue) < tmpPointCursor.X)
                {
                    tmpWindow.Width = tmpPointCursor.X - tmpWindow.Left;
                }
                else if (tmpWindow.Width > tmpValue)
                    tmpWindow.Width = tmpValue;
            }
        }

        /// <summary>
        /// Method that handle the MouseDown event of the Grid that is used for title.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">MouseButton event arguments.</param>
        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is started only while the left button is actually pressed.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                //Get Window reference.
                Window tmpWindow = (Window)((FrameworkElement)sender).TemplatedParent;

                //Moving starting.
                tmpWindow.DragMove();
            }
        }

        /// <summary>
        /// Method that handle the click event on the MaximizedButton.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Routed event arguments.</param>
        private void _ButtonMaximized_Click(object sender, RoutedEventArgs e)
        {
            //Get Window reference.
            Window tmpWindow = (Window)((FrameworkElement)sender).TemplatedParent;

            //Get Screen reference.
            Screen tmpScreen = Screen.FromPoint(Cursor.Position);

            //Define the extremity values.
            if (tmpScreen != null)
            {
                // The limits come from the working area of the screen under the cursor, so
                // maximising stays within the taskbar area of that screen. They are also the
                // limits used for resizing afterwards.
                tmpWindow.MaxHeight = tmpScreen.WorkingArea.Height;
                tmpWindow.MaxWidth = tmpScreen.WorkingArea.Width;
            }

            //Change the WindowState.
            if (tmpWindow.WindowState == WindowState.Maximized)
                tmpWindow.WindowState = WindowState.Normal;
            else
            {
                // MaxHeight and MaxWidth were set just before this, so the maximised size is held
                // to the working area.
                tmpWindow.WindowState = WindowState.Maximized;
            }
        }

        /// <summary>
        /// Method that handle the click event on the MinimizedButton.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Routed event arguments.</param>
        private void _ButtonMinimized_Click(object sender, RoutedEventArgs e)
        {
            //Get Window reference.
            Window tmpWindow = (Window)((FrameworkElement)sender).TemplatedParent;

            //Change the WindowState.
            tmpWindow.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Event method that implements the menu items functionality.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Routed event argument.</param>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            //Get MenuItem object reference.
            System.Windows.Controls.MenuItem tmpMenuItem = (System.Windows.Controls.MenuItem)sender;
            
            //Get Label objet reference.
            System.Windows.Controls.Label tmpLabel = (System.Windows.Controls.Label)tmpMenuItem.Header;

            //Get Window reference.
            Window tmpWindow = (Window)((FrameworkElement)sender).TemplatedParent;

            //Sweetching the choice.
            switch (tmpLabel.Name)
            {
                // The menu entries are told apart by the Name of the Label used as their header.
                // An unknown name does nothing.
                case "_RestoreLabel":
                    //Restore functionality.
                    tmpWindow.WindowState = WindowState.Normal;
                    break;
                // Enters keyboard-move mode. The SizeAll cursor shows the mode, and focus on the
                // title bar lets it receive the arrow keys.
                case "_MoveLabel":
                    //Move functionality.

                    //Set MoveableByKeyboard mode.
                    this._IsMoveableByKeyboard = true;
                    tmpWindow.Cursor = System.Windows.Input.Cursors.SizeAll;

                    //Get Border reference.
                    Border tmpBorder = (Border)tmpWindow.Template.FindName("_TitleBar", tmpWindow);

                    //Change the mouse coordinations.
                    Cursor.Position = new System.Drawing.Point((int)(tmpWindow.Left + tmpWindow.Width / 2), (int)(tmpWindow.Top + 16));
                    
                    //Set focus
                    tmpBorder.Focus();
                    break;
                case "_MinimizeLabel":
                    //Minimaze functionality.
                    tmpWindow.WindowState = WindowState.Minimized;
                    break;
                case "_MaximizeLabel":
                    //Maximize functionality.
                    _ButtonMaximized_Click(sender, e);
                    break;
                case "_CloseLabel":
                    //Close functionality.
                    tmpWindow.Close();
                    break;
            }

        }


        /// <summary>
        /// Method that handle the MouseRightDown event of the Border that used as Titlebar.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">MouseButton event arguments.</param>
        private void Border_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            //Open the contextmenu.

            //Get Border reference.
            Border tmpBorder = (Border)sender;

            //Open the menu
            if (!this._IsMoveableByKeyboard) tmpBorder.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Method that handle the MouseButton event of the Image that show the application Icon.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">MouseButton event arguments.</param>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Method that handle the KeyDown event of the Border that used as Titlebar.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Key event arguments.</param>
        private void _TitleBar_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            //If our window doesn't moveable by keyboard then exit.
            if (!_IsMoveableByKeyboard) return;

            //Set window reference.
            Window tmpWindow = (Window)((FrameworkElement)sender).TemplatedParent;

            //If the Moving has already been started...
            if (_IsMovingByKeyboard)
            {
                //Change the coordinations.
                if (e.Key == Key.Down)
                {
                    // Window and cursor move by the same step of 4, so that the moving timer,
                    // which places the window from the cursor, keeps the same position.
                    tmpWindow.Top = tmpWindow.Top + WindowStyle.WINDOWSTEPVALUE;
                    Cursor.Position = new System.Drawing.Point(Cursor.Position.X, Cursor.Position.Y + WindowStyle.WINDOWSTEPVALUE);
                }
                else if (e.Key == Key.Up)
                {
                    tmpWindow.Top = tmpWindow.Top - WindowStyle.WINDOWSTEPVALUE;
                    Cursor.Position = new System.Drawing.Point(Cursor.Position.X, Cursor.Position.Y - WindowStyle.WINDOWSTEPVALUE);
                }
                else if (e.Key == Key.Left)
                {
                    tmpWindow.Left = tmpWindow.Left - WindowStyle.WINDOWSTEPVALUE;
                    Cursor.Position = new System.Drawing.Point(Cursor.Position.X - WindowStyle.WINDOWSTEPVALUE, Cursor.Position.Y);
                }
                else if (e.Key == Key.Right)
                {
                    tmpWindow.Left = tmpWindow.Left + WindowStyle.WINDOWSTEPVALUE;
                    Cursor.Position = new System.Drawing.Point(Cursor.Position.X + WindowStyle.WINDOWSTEPVALUE, Cursor.Position.Y);
                }
            }
            //...else we start the Moving
            else
            {
                // The first key press after choosing Move only starts moving mode. Arrow keys move
                // the window from the next press onwards.
                tmpWindow.Cursor = System.Windows.Input.Cursors.Arrow;
                // Puts the cursor at the centre of the title bar, 16 units below the top. The
                // moving timer relies on this offset so that the window does not jump on its first
                // tick.
                System.Windows.Forms.Cursor.Position = new System.Drawing.Point((int)(tmpWindow.Left + tmpWindow.Width / 2), (int)(tmpWindow.Top + 16));

                //Set movingByKeyboard mode.
                _IsMovingByKeyboard = true;

                //Get a referance to the TitleBar.
                _TitleBorder = ((Border)tmpWindow.Template.FindName("_TitleBar", tmpWindow));
                
                //Mouse capturing.
                this._TitleBorder.CaptureMouse();
                
                //Moving starting.
                _TimerForMoving.Start();
            }
        }

        /// <summary>
        /// Method that handle the MouseDown event of the Border that used as Titlebar.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">MouseButton event arguments.</param>
        private void _TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //Get Window reference.
            Window tmpWindow = (Window)((FrameworkElement)sender).TemplatedParent;

            //Set Cursor icon.
            tmpWindow.Cursor = System.Windows.Input.Cursors.Arrow;

            //Define the movingByKeyboard mode.
            _IsMoveableByKeyboard = false;

            //Define the movingByKeyboard mode.
            _IsMovingByKeyboard = false;

            //Mouse releasing.
            ((Border)sender).ReleaseMouseCapture();

            //Moving stopping.
            _TimerForMoving.Stop();
        }

        /// <summary>
        /// Method that handle the MouseMove event of the Border that used as Titlebar.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Mouse event arguments.</param>
        private void _TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            //If we are in left-mouse-button-down-state...
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                //...and the WindowState is maximized...
                Window tmpWindow = (Window)((FrameworkElement)sender).TemplatedParent;

                // Dragging a maximised title bar first restores the window, and only then starts
                // the drag.
                if (tmpWindow.WindowState == WindowState.Maximized)
                {
                    //...then we set the WindowState to normal ( window restoring ).
                    tmpWindow.WindowState = WindowState.Normal;

                    //Start the moving.
                    tmpWindow.DragMove();
                }
            }
        }

        /// <summary>
        /// Method that handle the DoubleClick event of the ContentControl that show title.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">MouseButton event arguments.</param>
        private void ContentControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click on the title toggles between maximised and normal, exactly like the
            // maximise button.
            _ButtonMaximized_Click(sender, e);
        }


        #endregion

    }
}
