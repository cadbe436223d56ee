/*
 * Emulates a graphical display: it turns incoming byte packets into drawing on a 400 by 640 bitmap
 * and builds outgoing packets for key presses. PutData unpacks one or more 8-byte frames from a
 * packet and hands each to ProcessData. ProcessData keeps drawing state between frames (cursor,
 * font, colours, pending text) and draws lines, rectangles, icons and text onto the shared
 * Graphics. Text frames only collect characters, and that text is drawn when the next non-text
 * frame arrives. A refresh-end frame makes PutData return true, which is the only signal that the
 * bitmap exposed by Bmp holds a finished picture.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace GSDisplay_Simulator
{
    public class GSDisplay
    {
        /// <summary>
        /// Device pixels; the constructor's transform maps them to a 200 by 320 logical area with y
        /// growing upward.
        /// </summary>
        Bitmap _Bmp = new Bitmap(400, 640);
        /// <summary>
        /// Icon images drawn by frame type 0x4D and selected by the frame's byte 2.
        /// </summary>
        List<Bitmap> _Icons = new List<Bitmap>();

        /// <summary>
        /// Drawing surface over _Bmp, kept for the object's lifetime; its flipped transform is set
        /// once in the constructor and only replaced for a moment while text is drawn.
        /// </summary>
        Graphics _Graph;

        /// <summary>
        /// Current text foreground and background; Clear and the font frame set them to the
        /// dark-on-light pair or swap them for inverted text.
        /// </summary>
        Brush _Brush_Fore;
        Brush _Brush_Back;
        /// <summary>
        /// Fixed light and dark brushes; line, rectangle and fill frames use these directly, so the
        /// inverted text setting does not affect them.
        /// </summary>
        Brush _Brush_White = new SolidBrush(Color.LightGray);
        Brush _Brush_Dark = new SolidBrush(Color.Black);
        /// <summary>
        /// Current text font, replaced (with the old one disposed) by Clear and by font frames.
        /// </summary>
        Font _Font;
     
        /// <summary>
        /// Cursor in logical units, set by position frames; every shape and every pending text is
        /// placed relative to it.
        /// </summary>
        float _Cord_X;
        float _Cord_Y;
        /// <summary>
        /// Text collected from consecutive text frames, drawn and emptied by the first following
        /// frame of another type.
        /// </summary>
        string _Str = String.Empty;

        /// <summary>
        /// Bottom-aligned, so the cursor y marks the lower edge of the text box.
        /// </summary>
        StringFormat _StringFormat;

        /// <summary>
        /// Code page 1250 decoder for the bytes of text frames.
        /// </summary>
        System.Text.Encoding _Encoding = System.Text.Encoding.GetEncoding(1250);

        private TalsaTix.Log.ILogger Logger;

//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
        bool Marker_Enable = false;
        Pen Marker_Red = new Pen(Color.Red, 1);
        Pen Marker_Green = new Pen(Color.Green, 1);
        /// <summary>
        /// Statistics reset by every 0x10 frame: frames seen, raw bytes (8 per frame) and bytes up
        /// to each frame's last non-zero byte.
        /// </summary>
        int Byte_Cnt = 0;
        int Byte_Cnt_Normalized = 0;
        int Data_Cnt = 0;
        
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////

        public GSDisplay() : this(null, null)
        {
        }

        public GSDisplay(TalsaTix.Log.ILogger logger) : this(logger, null)
        {

        }

        /// <summary>
        /// Logger and icons are optional; a null list leaves the icon list empty, so icon frames
        /// draw nothing. Only the list is new, and the bitmaps in it are the caller's.
        /// </summary>
        public GSDisplay(TalsaTix.Log.ILogger logger, List<Bitmap> icons)
        {
            LogDebug("Init", "");
            _Graph = Graphics.FromImage(_Bmp);

            if (logger != null)
                Logger = logger;
            if (icons != null)
                _Icons.AddRange(icons);


            _StringFormat = new StringFormat();
            _StringFormat.LineAlignment = StringAlignment.Far;
            _StringFormat.Alignment = StringAlignment.Near;
            _StringFormat.Trimming = StringTrimming.EllipsisPath;

            // Flips the y axis and doubles the scale: logical point (x, y) lands on pixel (2x, 640
            // - 2y), so (0, 0) is the bottom-left corner and (200, 320) the top-right.
            _Graph.TranslateTransform(0, _Bmp.Height);
            _Graph.ScaleTransform(2, -2);
            // Clear has to come after _Graph is created because it paints through it; it also
            // creates the first font.
            Clear();
        }


        /// <summary>
        /// Returns the live bitmap rather than a copy, so later packets keep drawing into what the
        /// caller holds.
        /// </summary>
        public Bitmap Bmp
        {
            get { return _Bmp; }
        }

        /// <summary>
        /// Resets the drawing state to its start values: 22-point font, dark text on light, cursor
        /// at (0, 0), no pending text, and the whole surface painted light gray. Graphics.Clear
        /// ignores the transform, so the full bitmap is painted.
        /// </summary>
        public void Clear()
        {
            try
            {
                LogDebug("Clear", "");

                if (_Font != null)
                    _Font.Dispose();
                _Font = new Font(FontFamily.GenericSansSerif, 22, FontStyle.Regular);
                _Brush_Fore = _Brush_Dark;
                _Brush_Back = _Brush_White;

                _Cord_X = 0;
                _Cord_Y = 0;
                _Str = String.Empty;
                _Graph.Clear(Color.LightGray);
            }
            catch (Exception ex)
            {
                ExceptionHandler("Clear", ex);
            }
        }

        /// <summary>
        /// Takes one packet and returns true if any frame in it was a refresh-end frame; a packet
        /// that throws part-way returns false even when an earlier frame had signalled a refresh.
        /// </summary>
        public bool PutData(byte[] b)
        {
            bool DisplayRun = false;

            try
            {
                // Byte 0 of the packet selects how the frames are packed in it.
                switch (b[0])// PacketType
                {
                    case 0xE6:
                        // Single-frame packet: byte 7 is the payload length and the payload starts
                        // at byte 8; it is used only when byte 5 is 0xEF.
                        int DataLength = b[7];
                        if (b[5] == 0xEF)
                        {
                            if (DataLength > 8)
                                DataLength = 8;
                            // Payload is capped at 8 bytes and copied into a zero-filled 8-byte
                            // array, so a short payload is padded with zeros, which text frames
                            // treat as the end of the text.
                            byte[] CanData = new byte[8];
                            // If the packet is shorter than 8 plus the length, Array.Copy throws
                            // and the catch makes the method return false.
                            Array.Copy(b, 8, CanData, 0, DataLength);

                            LogData(CanData);
                            if (ProcessData(CanData))
                                DisplayRun = true;
                        }
                        break;
                    case 0xE8:
                        // Multi-frame packet: from byte 3 on, each frame is a length byte followed
                        // by that many payload bytes. Example: lengths 2 and 3 at bytes 3 and 6
                        // give payloads b[4..5] and b[7..9], and for a 10-byte packet the loop
                        // ends at index 10.
                        for (int i = 3; i < b.Length; )
                        {
                            DataLength = b[i];
                            i++;
                            if (DataLength > 8)
                                DataLength = 8;
                            byte[] CanData = new byte[8];
                            Array.Copy(b, i, CanData, 0, DataLength);

                            LogData(CanData);
                            if (ProcessData(CanData))
                                DisplayRun = true;

                            // Advances by the capped length, so a length above 8 makes the next
                            // length byte be read from inside that frame's own data.
                            i += DataLength;
                        }
                        break;
                    default:
                        // Packets of any other type are only logged as a hex dump.
                        LogDebug("PutData", BitConverter.ToString(b).Replace("-", " "));
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler("PutData", ex);
                return false;
            }
            return DisplayRun;
        }

        /// <summary>
        /// Applies one 8-byte frame to the drawing state, with byte 0 choosing the command. Returns
        /// true only for a refresh-end frame; frames shorter than 8 bytes are ignored, and
        /// exceptions are logged and give false.
        /// </summary>
        private bool ProcessData(byte[] b)
        {
            // Alias of the shared surface, so transform changes made through it change _Graph
            // itself.
            Graphics _Draw_Graph = _Graph;

            try
            {
                if (b == null || b.Length < 8)
                {
                    return false;
                }

//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
                {
                    Data_Cnt++;
                    Byte_Cnt += b.Length;
                    // Finds the last non-zero byte: for example {0x12, 0, 5, 0, 0, 0, 0, 0} adds
                    // 3, and an all-zero frame adds nothing.
                    for (int i = 7; i >= 0; i--)
                    {
                        if (b[i] != 0)
                        {
                            Byte_Cnt_Normalized += i + 1;
                            break;
                        }
                    }
                }
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
                // Ha szöveg volt akkor kitesszük
                if (_Str != String.Empty && b[0] != 0x14)
                {
                    // Pending text is flushed before this frame's own command runs, so it uses the
                    // position, font and colours that were in force while the text arrived; a
                    // position or font frame that follows text affects only the next text. Every
                    // '@' is drawn as two spaces, including those made from 0x0E bytes.
                    _Str = _Str.Replace("@", "  ");
                    // The flipped transform is saved and restored around the text drawing so that
                    // later shapes still use logical coordinates.
                    Matrix Save = _Draw_Graph.Transform;
                    // Text is drawn without the flip so the glyphs are upright. Using y = 320 -
                    // _Cord_Y lands on the same pixel the flipped transform would: _Cord_Y = 100
                    // gives 2 × 220 = 440 = 640 - 2 × 100.
                    _Draw_Graph.ResetTransform();
                    _Draw_Graph.ScaleTransform(2, 2);

                    var UsedFont = _Font;
                    // These labels are drawn in a fixed 10.9-point font instead of the current
                    // one.
                    if (_Str == " SETUP " || _Str.Contains(" INFO ") || _Str.Contains("PAGE "))
                    {
                        UsedFont = new Font(FontFamily.GenericSansSerif, 10.9f, FontStyle.Regular);
                    }

                    // Measured against a 200-unit layout width, the full logical width of the
                    // screen.
                    SizeF sizef = _Draw_Graph.MeasureString(_Str, UsedFont, 200, _StringFormat);
                    // Background box rises from the baseline by the measured height and starts 2
                    // units left of the cursor, matching where DrawString places the text, so the
                    // text covers whatever was there.
                    _Draw_Graph.FillRectangle(_Brush_Back, _Cord_X - 2, 320 - _Cord_Y - sizef.Height, sizef.Width, sizef.Height);
                    _Draw_Graph.DrawString(_Str, UsedFont, _Brush_Fore, _Cord_X - 2, 320 - _Cord_Y, _StringFormat );

//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
                    if (Marker_Enable)
                    {
                        _Draw_Graph.DrawRectangle(Marker_Red, _Cord_X - 2, 320 - _Cord_Y - sizef.Height, sizef.Width, sizef.Height);
                        _Draw_Graph.DrawRectangle(Marker_Green, _Cord_X - 2, 320 - _Cord_Y - sizef.Height, 2, 2);
                    }
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
                    _Draw_Graph.Transform = Save;
                    _Str = String.Empty;
                }

                switch (b[0])
                {
                    // Refresh end is 0x10 followed by 0x00 and 0xFF, and it is the only path that
                    // returns true; any other 0x10 frame only resets the statistics.
                    case 0x10:  // Refresss Vége
                        if (b[1] == 0x00 && b[2] == 0xff)
                        {
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
                            LogDebug("Refresh", string.Format("DataCnt: ({0}) , ByteCnt:({1}) , ByteCntNorm:({2})", this.Data_Cnt, this.Byte_Cnt, this.Byte_Cnt_Normalized));
                            Byte_Cnt_Normalized = Byte_Cnt = Data_Cnt = 0;
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
                            return true;
                        }
                        else
                        {
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
                            Byte_Cnt_Normalized = Byte_Cnt = Data_Cnt = 0;
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
                        }
                        break;
                    case 0x11:  // Font
                        if (_Font != null)
                        {
                            _Font.Dispose();
                            _Font = null;
                        }
                        // Font size is byte 1 minus 6, so byte 1 = 28 gives the 22-point default.
                        // A zero in byte 2 selects dark on light, and any other value selects
                        // light on dark.
                        _Font = new Font(FontFamily.GenericSansSerif, b[1] - 6, FontStyle.Regular);
                        if (b[2] == 0)
                        {
                            _Brush_Fore = _Brush_Dark;
                            _Brush_Back = _Brush_White;
                        }
                        else
                        {
                            _Brush_Fore = _Brush_White;
                            _Brush_Back = _Brush_Dark;
                        }
                        break;
                    case 0x12:  // Position
                        // X is byte 2; Y is a 16-bit value with byte 1 as the high part and byte 3
                        // as the low part, so 1 and 4 give 260.
                        _Cord_X = b[2];
                        _Cord_Y = b[1] * 256 + b[3];
                        break;
                    case 0x14:  // Text
                        // Reads up to 7 characters from byte 1 on and stops at the first zero, so
                        // {0x14, 'A', 'B', 0, ...} appends "AB". Three byte values are rewritten
                        // in place before decoding.
                        int str_length = 0;
                        for (int i = 1; i < b.Length; i++)
                        {
                            if (b[i] == 0xe)
                                b[i] = 0x40;    // @ -> E betű
                            if (b[i] == 0x10)
                                b[i] = 0x2c;    // , -> ő betű
                            if (b[i] == 0x17)
                                b[i] = 0xb0;    // , -> Fok jel
                            if (b[i] == 0)
                                break;
                            str_length++;
                        }

                        _Str += _Encoding.GetString(b, 1, str_length);
                        break;
                    case 0x15:  // Line
                        // Pen width (2w + 1) / 2 is integer division and equals w, the value of
                        // byte 4. The start is at the cursor moved left by 1 and up by w - 1 plus
                        // the 16-bit height (byte 1 high, byte 3 low). The end is byte 2 to the
                        // right, at the cursor's y + w - 1. Example: cursor (5, 20), w = 1, height
                        // 0 and byte 2 = 10 draw a horizontal line from (4, 20) to (14, 20).
                        _Draw_Graph.DrawLine(new Pen(_Brush_Dark, (float)((b[4] * 2 + 1) / 2)), _Cord_X - 1, _Cord_Y + (b[4] * 2) + b[3] + b[1] * 256 - b[4] - 1, _Cord_X + b[2] - 1, _Cord_Y + (b[4] * 2) - b[4] - 1);

//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
                        if (Marker_Enable)
                        {
                            _Draw_Graph.DrawRectangle(Marker_Green, _Cord_X, _Cord_Y, 2f, 2f);
                        }
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
                        break;
                    case 0x17:  // fill w
                        // Rectangles start at the cursor, take their width from byte 2 and their
                        // height from byte 3, and extend upward because of the flipped y axis;
                        // this one fills with the light brush, erasing the area.
                        _Draw_Graph.FillRectangle(_Brush_White, _Cord_X, _Cord_Y, b[2], b[3]);
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
                        if (Marker_Enable)
                        {
                            _Draw_Graph.DrawRectangle(Marker_Red, _Cord_X, _Cord_Y, b[2], b[3]);
                            _Draw_Graph.DrawRectangle(Marker_Green, _Cord_X, _Cord_Y, 2f, 2f);
                        }
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
                        break;
                    case 0x18:  // fill
                        // Same rectangle as the light fill, filled with the dark brush.
                        _Draw_Graph.FillRectangle(_Brush_Dark, _Cord_X, _Cord_Y, b[2], b[3]);
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
                        if (Marker_Enable)
                        {
                            _Draw_Graph.DrawRectangle(Marker_Red, _Cord_X, _Cord_Y, b[2], b[3]);
                            _Draw_Graph.DrawRectangle(Marker_Green, _Cord_X, _Cord_Y, 2f, 2f);
                        }
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
                        break;
                    case 0x16:  // rect
                        // Outline only, one logical unit wide, which is two pixels after scaling.
                        _Draw_Graph.DrawRectangle(new Pen(_Brush_Dark, 1), _Cord_X, _Cord_Y, b[2], b[3]);
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
                        if (Marker_Enable)
                        {
                            _Draw_Graph.DrawRectangle(Marker_Red, _Cord_X, _Cord_Y, b[2], b[3]);
                            _Draw_Graph.DrawRectangle(Marker_Green, _Cord_X, _Cord_Y, 2f, 2f);
                        }
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
                        break;
                    case 0x1A:  // Cursor
                        // Drawn exactly like the dark fill.
                        _Draw_Graph.FillRectangle(_Brush_Dark, _Cord_X, _Cord_Y, b[2], b[3]);

//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
                        if (Marker_Enable)
                        {
                            _Draw_Graph.DrawRectangle(Marker_Red, _Cord_X, _Cord_Y, b[2], b[3]);
                            _Draw_Graph.DrawRectangle(Marker_Green, _Cord_X, _Cord_Y, 2f, 2f);
                        }
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
//DEBUG/////////////////////////////////////////////////////////////////////////////////////////////
                        break;
                    case 0x1B:  // Clear
                        // Any pending text was already drawn by the flush above before the screen
                        // is wiped.
                        this.Clear();
                        break;
                    case 0x4D:  // Icon
                        // With no icons the frame is ignored. An index in byte 2 beyond the list
                        // falls back to icon 0, and the drawn size always comes from icon 0.
                        if (_Icons.Count == 0)
                            break;
                        _Draw_Graph.DrawImage(_Icons[(b[2] >= _Icons.Count) ? 0 : b[2]], _Cord_X + 4, _Cord_Y + 2, _Icons[0].Width / 2.5f, _Icons[0].Height / 2.1f);
                        break;
                    // These types and unknown ones change nothing, but they still flush pending
                    // text.
                    case 0x13:  // Cursor Square
                        break;
                    case 0x19:  //White fill
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler("ProcessData", ex);
            }

            return false;
        }


        /// <summary>
        /// Writes one debug line: the frame as space-separated hex padded to 24 characters,
        /// followed by a label chosen by byte 0. It runs before ProcessData, so text bytes are
        /// logged before their in-place substitution.
        /// </summary>
        private void LogData(byte[] b)
        {
            try
            {
                string id = String.Empty;
                string res = String.Empty;

                switch (b[0])
                {
                    case 0x03:
                        res += String.Format(" Gomb S   ({0})", b[1]);
                        break;
                    case 0x04:
                        res += String.Format(" Gomb B   ({0})", b[1]);
                        break;
                    case 0x10:
                        res += String.Format(" Képernyő frissítés kezdete és vége", b[1]);
                        break;
                    case 0x11:
                        res += String.Format(" Betűtip  ({0}) I:({1})", b[1], b[2]);
                        break;
                    case 0x12:
                        res += String.Format(" Pozíció  ({0},{1})", b[2], b[1] * 256 + b[3]);
                        break;
                    case 0x14:
                        // Decodes all 7 bytes after the type, zeros included.
                        res += String.Format(" Szöveg   ({0})", _Encoding.GetString(b, 1, 7));
                        break;
                    case 0x15:
                        res += String.Format(" Vonal    ({0})", b[1]);
                        break;
                    case 0x16:
                        res += String.Format(" Fekete Négyzet Üres ({0},{1})", b[2], b[3]);
                        break;
                    case 0x17:
                        res += String.Format(" Fehér  Négyzet Teli ({0},{1})", b[2], b[3]);
                        break;
                    case 0x18:
                        res += String.Format(" Fekete Négyzet Teli ({0},{1})", b[2], b[3]);
                        break;
                    case 0x1A:
                        res += String.Format(" Fekete Négyzet ==>  ({0},{1})", b[2], b[3]);
                        break;
                    case 0x1B:
                        res += String.Format(" Törlés ", b[3]);
                        break;
                    case 0x4D:
                        res += String.Format(" Ikon ({0})", b[2]);
                        break;
                    case 0x3F:
                        res += String.Format(" Státusz ", b[1]);
                        break;
                    default:
                        // Unrecognised types show byte 4 in the label.
                        res += "????? (" + b[4].ToString() + ")";
                        break;
                }

                string DumpVal = BitConverter.ToString(b, 0, b.Length).Replace("-", " ").PadRight(24);

                LogDebug("LogData", id + DumpVal + res);
            }
            catch (Exception ex)
            {
                ExceptionHandler("LogCanData", ex);
            }
        }

        /// <summary>
        /// Builds the packets to send for a key press. Null or empty returns null; "S" and "I" give
        /// four fixed packets that differ only in byte 9 of the second one; "!" gives two fixed
        /// packets; any other key gives one packet. New arrays are created on each call, so callers
        /// may change them.
        /// </summary>
        public List<byte[]> SendKey(string key)
        {
            try
            {
                if (key == null || key == String.Empty)
                    return null;

                List<byte[]> lsq_CanData = new List<byte[]>();
                

                switch (key)
                {
                    case "S":    // Beállítás menü
                        byte[] CanData = {230, 255, 0, 128, 28, 239, 20, 3, 4, 0, 0, 0, 0, 0, 0, 0};
                        byte[] CanData2 ={
                               230, 255, 0, 128, 28, 239, 20, 3, 4, 2, 0, 0, 0, 0, 0, 0
                            };
                        byte[] CanData3 ={
                            230, 255, 0, 128, 255, 255, 16, 6, 98, 1, 11, 12, 0, 7, 0
                            };
                        byte[] CanData4 ={
                            230, 255, 0, 128, 28, 239, 8, 6, 30, 1, 1, 0, 1, 0, 0
                            };


                        lsq_CanData.Add(CanData);
                        lsq_CanData.Add(CanData2);
                        lsq_CanData.Add(CanData3);
                        lsq_CanData.Add(CanData4);
                        break;
                    case "I":
                        CanData = new Byte[]{
                            230, 255, 0, 128, 28, 239, 20, 3, 4, 0, 0, 0, 0, 0, 0, 0
                            };
                        CanData2=new Byte[]{
                            230, 255, 0, 128, 28, 239, 20, 3, 4, 7, 0, 0, 0, 0, 0, 0
                            };
                        CanData3 = new Byte[]{
                            230, 255, 0, 128, 255, 255, 16, 6, 98, 1, 11, 12, 0, 7, 0
                            };
                        CanData4 =new Byte[]{
                            230, 255, 0, 128, 28, 239, 8, 6, 30, 1, 1, 0, 1, 0, 0
                            };


                        lsq_CanData.Add(CanData);
                        lsq_CanData.Add(CanData2);
                        lsq_CanData.Add(CanData3);
                        lsq_CanData.Add(CanData4);
                        break;
                    case "!":
                        CanData = new Byte[]{
                            230, 255, 0, 128, 255, 238, 24, 8, 191, 150, 34, 4, 0, 128, 0, 32
                            };
                        CanData2 = new Byte[]{
                            230, 255, 1, 128, 255, 234, 24, 3, 0, 238, 0
                            };

                        lsq_CanData.Add(CanData);
                        lsq_CanData.Add(CanData2);
                        break;
                    default:
                        CanData = new byte[]{
                            230, 255, 0, 128, 28, 239, 20, 2, 3, 69, 0, 0, 0, 0, 0
                            };
                        // Only the first byte of the key's code page 1250 encoding is used, and
                        // the rest of a longer key is dropped.
                        byte[] key_mp = System.Text.Encoding.GetEncoding(1250).GetBytes(key);
                        CanData[9] = key_mp[0];
                        lsq_CanData.Add(CanData);    // Gomb küldés OUT
                        break;
                }


                return lsq_CanData;
            }
            catch (Exception ex)
            {
                ExceptionHandler("SendKey", ex);
            }

            return null;
        }

        /// <summary>
        /// Logs an empty error entry, then the function name with the full exception text at debug
        /// level. It does nothing without a logger and swallows its own failures, so callers' catch
        /// blocks cannot throw from here.
        /// </summary>
        void ExceptionHandler(string function, Exception ex)
        {
            try
            {
                if (Logger == null )
                    return;
                Logger.AddLog("GSDisplay_", TalsaTix.Log.LogLevel.Error, "");
                if (ex != null)
                    Logger.AddLog("GSDisplay_", TalsaTix.Log.LogLevel.Debug, String.Format("{0} >> HIBA: {1}", function, ex.ToString()));
            }
            catch { }
        }

        /// <summary>
        /// Debug logging that does nothing without a logger and never throws.
        /// </summary>
        void LogDebug(string function, string message)
        {
            try
            {
                if (Logger == null)
                    return;
                Logger.AddLog(function, TalsaTix.Log.LogLevel.Debug, message);
            }
            catch { }
        }

    }
}
