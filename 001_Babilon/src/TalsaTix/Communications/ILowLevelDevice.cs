using System;
using System.Collections.Generic;
using System.Threading;
using TalsaTix.Collections;
using TalsaTix.Log;

namespace TalsaTix.Communications
{
    /// <summary>
    /// Eszköz interfész.
    /// Ezen eszköz alapja a Géppel való megjelenítési réteg, lehetőleg ezen (de transzparensen a kérés elől),
    /// folyik a beérkező sorok esetleges pufferelése
    /// </summary>
    public interface ILowLevelDevice : IDisposable
    {
        /// <summary>
        /// A szálat lekérdező tulajdonsága
        /// A keretbe foglalt adatok küldése (send) és fogadása is egy szálon történik
        /// </summary>
        Thread Thread { get; }

        /// <summary>
        /// A szerver, mely létrehozta ez az objektumot
        /// </summary>
        ILowLevelServer Server { get; }

        /// <summary>
        /// Az eszközhöz rendelt adat
        /// </summary>
        /// <remarks>Ez kellhet pl.: címzéshez vagy user interface-hez stb.</remarks>
        object Tag { get; set; }

        /// <summary>
        /// Eszköz fizikai címe. Fizikai cím csak akkor létezik,
        /// ha legalább egyszer sikerült csatlakozni a géphez.
        /// Ellenkező esetben null.
        /// </summary>
        byte DeviceAddress { get; set; }

        /// <summary>
        /// Eszköz ID-ja. DeviceID csak akkor létezik,
        /// ha legalább egyszer sikerült csatlakozni a géphez.
        /// Ellenkező esetben null.
        /// </summary>
        string DeviceID { get; }

        /// <summary>
        /// Ehhez az eszközhöz tartozó napló.<br />
        /// Itt lejátszódó események itt vagy onnan megtekinthetők (Pl: Control panel)
        /// </summary>
        ILogger DeviceLogger { get; }

        /// <summary>
        /// Kapcsolat meglétét megvizsgáló tulajdonság
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Viszaadja a géphez kapcsolódó Low-Level réteget (Serial, USB, IP, Bluetooth)
        /// </summary>
        LowLevelLayer LowLevelLayer { get; }

        /// <summary>
        /// Eszköz dekóderei.
        /// </summary>
        List<IInterpreter> Interpreters { get; }

        /// <summary>
        /// Adatcsomag fogadása
        /// </summary>
        event LowLevelDevicePacketEventHandler PacketReceived;

        /// <summary>
        /// Válasz fogadása.
        /// </summary>
        event LowLevelDeviceAnswerEventHandler AnswerReceived;

        /// <summary>
        /// Üzenet végrehajtása esemény.
        /// </summary>
        event LowLevelDeviceMessageExecutedEventHandler MessageExecuted;

        /// <summary>
        /// Kommunikációs objektum init-elése.
        /// </summary>
        /// <param name="server"></param>
        void Init(ILowLevelServer server, LowLevelLayer lowLevelLayer);

        /// <summary>
        /// Bontja a kapcsolatot az eszközzel. 
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Eszköz időtúllépés figyelésének bekapcsolása
        /// </summary>
        void DeviceTimeoutOn();

        /// <summary>
        /// Eszköz időtúllépés figyelésének kikapcsolása
        /// </summary>
        void DeviceTimeoutOff();

        /// <summary>
        /// Eszköz indítása
        /// </summary>
        void Start();
    }

    /// <summary>
    /// A server owns the I/O thread and the device collection; Stop must close every channel.
    /// </summary>
    public interface ILowLevelServer : IDisposable
    {
        /// <summary>
        /// A szerver neve, ez a név jelenik meg a hibaüzenetnél
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Az io műveleteket végző thread
        /// </summary>
        Thread Thread { get; }

        /// <summary>
        /// Fut a thread
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Hozzá tartozó port
        /// </summary>
        string PortName { get; }

        /// <summary>
        /// Különböző tartalmak
        /// </summary>
        object Tag { get; set; }

        /// <summary>
        /// A szerverhez tartozó napló.
        /// </summary>
        ILogger ServerLogger { get; set; }

        /// <summary>
        /// Ez a soroson létrehozott eszköz kollekció
        /// Tcp esetén  sok eszköz is kezelhető
        /// </summary>
        SynchronizedList<ILowLevelDevice> DeviceCollection { get; }

        /// <summary>
        /// Hívódik minden alkalommal, ha csomag érkezik eszköztől <br />
        /// </summary>
        event LowLevelDevicePacketEventHandler PacketReceived;

        /// <summary>
        /// Eszközhöz kapcsolódás esemény
        /// </summary>
        event LowLevelDeviceEventHandler DeviceConnected;

        /// <summary>
        /// Szál leállás miatti esemény
        /// </summary>
        event ThreadExceptionEventHandler ThreadException;

        /// <summary>
        /// Eszközhöz bontás esemény
        /// </summary>
        event LowLevelDeviceEventHandler DeviceDisconnected;

        /// <summary>
        /// Raised when the server stops.
        /// </summary>
        event LowLevelServerStoppedEventHandler ServerStopped;

        /// <summary>
        /// Szerver (és minden), ami benne van indítása.
        /// </summary>
        void Start();

        /// <summary>
        /// Közli a szerverrel hogy vége és minden kommunikációs csatornát le kell bontani
        /// </summary>
        void Stop();

        /// <summary>
        /// Public entry point for passing a received packet to the PacketReceived subscribers.
        /// </summary>
        void OnDataReceived(LowLevelDevicePacketEventArgs e);
    }

    /// <summary>
    /// Factory that creates a device instance.
    /// </summary>
    public interface ILowLevelDeviceImplementation
    {
        ILowLevelDevice CreateDevice();
    }

    /// <summary>
    /// Factory that returns the set of interpreters for a device.
    /// </summary>
    public interface ILowLevelInterpreterImplementation
    {
        IInterpreter[] CreateInterpreters();
    }
}
