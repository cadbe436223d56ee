/*
 * Dialog that queues an output-state command for one output of one device. Each of the three
 * buttons builds an OutputStateSetPacket from the stored index and a timing value. It saves the
 * packet's hex form as a command row, raises ParancsFeladvaEvent with the new row's id, and closes
 * the dialog.
 */
using System;
using System.Windows;
using TalsaTix;
using TalsaTix.WPF.Controls;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices.TalsaTixBSSD;

namespace Babilon.Display.Windows
{
  public partial class WindowDeviceOutputStateParancs : MyWindow
  {
    private byte _index;
    private DBDevice _device;
    /// <summary>
    /// Overwritten with the inserted row on each send.
    /// </summary>
    private DBParancs _parancs;

    public WindowDeviceOutputStateParancs(DBDevice device, byte index, string nev, DBParancs parancs)
    {
      InitializeComponent();
      // Falls back to the output number when no name is given, e.g. index 3 → "{device} - Kimenet
      // 3 bekapcsolása".
      Title = nev.HasValue() ? $"{device.Nev} - {nev} bekapcsolása" : $"{device.Nev} - Kimenet {index} bekapcsolása";
      _device = device;
      _index = index;
      _parancs = parancs;
    }

    public delegate void ParancsFeladvaEventHandler(object sender, uint e);
    public event ParancsFeladvaEventHandler ParancsFeladvaEvent;
    void _raiseParancsFeladvaEvent(object sender, uint e)
    {
      // The sender argument is ignored; the window itself is always passed.
      ParancsFeladvaEvent?.Invoke(this, e);
    }

    private void bOK_Click(object sender, RoutedEventArgs e)
    {
      ushort timing = (ushort)nbIdo.Value;
      _parancsKuldes(timing);
      // _parancsKuldes catches its own exceptions, so the dialog closes with true even when saving
      // failed.
      DialogResult = true;
    }

    private void bBe_Click(object sender, RoutedEventArgs e)
    {
      // The on and off buttons send the fixed extremes 65535 and 0 instead of the entered time.
      _parancsKuldes(ushort.MaxValue);
      DialogResult = true;
    }

    private void bKi_Click(object sender, RoutedEventArgs e)
    {
      _parancsKuldes(0);
      DialogResult = true;
    }

    private void _parancsKuldes(ushort timing)
    {
      try
      {
        var repository = new ParancsRepository(DataSources.Instance.CreateRepositoryInfo());
        var cmd = new OutputStateSetPacket(_index, timing);
        var bytes = cmd.ToBytes();
        var commandHex = TalsaTix.Communications.Packets.GetHexStringFromByteArray(bytes);
        _parancs = repository.InsertParancs(_device, (uint)TalsaTix.Devices.Command.OUTPUT_STATE_SET, commandHex, 0);
        // Raised only after the insert succeeds; a failure jumps to the catch and no event fires.
        _raiseParancsFeladvaEvent(this, _parancs.Id);
      }
      catch (Exception ex)
      {
        Program.LogExceptionAndMessageBox(ex, "bOK_Click", "Hiba a kimenet bekapcsolás parancs mentésekor!");
      }
    }
  }
}
