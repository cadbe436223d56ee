/*
 * Runs one display device over a framed packet protocol, working on three paths that share
 * per-device state. The main loop (DeviceMainProcess) runs on a timer: it resends changed device
 * information in batches, streams installation data while the display has asked for it, syncs the
 * clock every minute and offers newer display software. Incoming display packets are matched on
 * their first byte and answered directly. A 0x20 request starts a blocking software update that
 * sends the file chunk by chunk through CallCommand and Communicate. Queued client packets are
 * cached or forwarded in DeviceSendedPacketListProcess, and a new device list (0x12) resets the
 * per-device caches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Babilon.Szerver.Properties;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.Log;

namespace Babilon.Szerver
{
	public class DisplayProjectDevice : LowLevelDeviceBase
	{
		/// <summary>
		/// Accepts a reply when its first byte is the command byte of OutputPacket plus one. For
		/// example, an output command 0x20 matches a reply starting with 0x21. It keeps the reply
		/// so the caller can read it after Communicate returns.
		/// </summary>
		public class ProjectDataValidator : IDataValidator
		{
			private byte[] _OutputPacket;
			private byte[] _ResultPacket;
			private byte[] _ResultPacketWithFrame;

			public byte[] OutputPacket { get { return _OutputPacket; } set { _OutputPacket = value; } }
			public byte[] ResultPacket { get { return _ResultPacket; } }
			public byte[] ResultPacketWithFrame { get { return _ResultPacketWithFrame; } }

			public ProjectDataValidator()
			{
			}

			public ProjectDataValidator(byte[] outputPacket)
			{
				this._OutputPacket = outputPacket;
			}

			#region IDataValidator Members

			public bool Validate(ReceivedPacket data)
			{
				// The command byte at index 0 is needed below, so an empty reply can never match.
				if (data.Packet.Length < 1)
					return false;

				// OutputPacket must already be set, and CallCommand sets it before each exchange.
				BasePacket op = new BasePacket(_OutputPacket);

				// The byte cast wraps, so a reply starting with 0x00 is compared as 0xFF.
				if (op.Command != (byte)(data.Packet[0] - 1))
					return false;

				// Both forms of the reply are kept until the next successful validation overwrites
				// them.
				_ResultPacket = data.Packet;
				_ResultPacketWithFrame = data.PacketWithFrame;

				return true;
			}

			#endregion
		}

		private FormSzerver _form;

		private uint _gyariSzam;

		private List<uint> _listDeviceId;
		/// <summary>
		/// Holds the latest device information packet per device id, and
		/// _sendDeviceInformationLogic resends from it periodically.
		/// </summary>
		private Dictionary<uint, DisplayBasePacketWithData> _dictDeviceInformation;
		private int _adatFrissitesIdokoz;
		private DateTime _adatFrissitesDT;
		private DateTime _dtEszkozTelepitesLogic;
		private DateTime _dtCsatornaTelepitesLogic;
		private DateTime _dtOraPontositas;
		private DateTime _dtDisplayRefresh;

		private List<DisplayBasePacketWithData> _listDBPWD;

		private int _displayVersion;
		private bool _isDisplayRefreshed;
		/// <summary>
		/// Set by 0x42 and cleared by 0x44 from the display, and it gates both installation streams
		/// in the main loop.
		/// </summary>
		private bool _isEszkozTelepitesLogic;

		/// <summary>
		/// Holds the last Verzio sent per device id, so a device's information goes out again only
		/// when its version changes.
		/// </summary>
		private Dictionary<uint,uint> _dictUtolsoAtkuldottVerzio;

		/// <summary>
		/// Holds the last table version forwarded, and an incoming TablaVerzio packet is sent on
		/// only when it differs from this.
		/// </summary>
		private DBTablaVerzio _tv;

		private static int DeviceCount = ConfigSettings.DeviceCount;
		/// <summary>
		/// Caps the send queue for device information. With DeviceCount 50, a queue already holding
		/// more than 100 packets rejects new ones.
		/// </summary>
		private static int DeviceCountLimit = 2 * ConfigSettings.DeviceCount;
		/// <summary>
		/// Cursor into the device-information snapshot, kept between main-loop passes so that each
		/// pass handles the next batch of 10.
		/// </summary>
		private int index = 0;

		#region Setter Getter

		public uint GyariSzam
		{
			get
			{
				return _gyariSzam;
			}

			set
			{
				_gyariSzam = value;
			}
		}

		#endregion

		/// <summary>
		/// Data refresh and clock sync first fire two seconds after construction and the software
		/// check after one minute. The installation timers start at MinValue so they fire as soon
		/// as streaming is enabled.
		/// </summary>
		public DisplayProjectDevice(ILowLevelInterpreterImplementation interpreterImplementation, FormSzerver form)
			: base(interpreterImplementation, 1048576)
		{
			_form = form;
			Validator = new ProjectDataValidator();
			_listDeviceId = new List<uint>();
			_dictDeviceInformation = new Dictionary<uint, DisplayBasePacketWithData>();
			_listDBPWD = new List<DisplayBasePacketWithData>();

			Timeout = ConfigSettings.DisplayCsomagVarakozasiIdo;
			MaxErrorCount = 3;
			DeviceAddress = 0x55;
			_adatFrissitesIdokoz = (int)ConfigSettings.AdatFrissitesIdokoz;
			_dtEszkozTelepitesLogic = DateTime.MinValue;
			_dtCsatornaTelepitesLogic = DateTime.MinValue;
			_adatFrissitesDT = DateTime.Now.AddSeconds(2);
			_dtOraPontositas = DateTime.Now.AddSeconds(2);
			_dtDisplayRefresh = DateTime.Now.AddMinutes(1);

			_dictUtolsoAtkuldottVerzio = new Dictionary<uint,uint>();
			
			_tv = new DBTablaVerzio();
		}

		public override void Init(ILowLevelServer server, LowLevelLayer lowLevelLayer)
		{
			base.Init(server, lowLevelLayer);
			// Set after base.Init, because LowLevelLayer is only available once the base has been
			// initialised.
			LowLevelLayer.PacketTimeOut = 10000;
		}

		/// <summary>
		/// Sends one packet and then polls until the timeout for a reply from the same interpreter
		/// that passes the validator. It returns the reply payload, or null on timeout. It throws
		/// if the device is disconnected or the send fails.
		/// </summary>
		protected byte[] Communicate(IInterpreter interpreter, byte[] outputPacket, int timeout, IDataValidator validator)
		{
			if (!IsConnected)
				throw new CommunicationException("Csomag kiküldése sikertelen! Az eszköz már nincs csatlakozva!");

			if (!Send(interpreter, outputPacket))
				throw new CommunicationException("Csomag kiküldése sikertelen! Az eszköz már nincs csatlakozva!");

			// várakozunk az applikációra
			DateTime endTime = DateTime.Now.AddMilliseconds(timeout);
			{
				// !!! Ez a megoldás abból következik, hogy a kommunikáció aszinkron &&
				// az eszkoz csak erre az egyetlen csomagra fog valaszolni
				int rpCount = ReceivedPacketList.Count;
				// Each pass examines only packets appended since the previous pass, so every
				// packet is validated at most once.
				while (endTime > DateTime.Now)
				{
					if (!IsConnected)
						throw new CommunicationException("Csomag kiküldése sikertelen! Az eszköz már nincs csatlakozva!");
					// Pulls newly arrived packets into ReceivedPacketList before scanning it.
					Receive();
					// addig keresunk ameddig ki nem futunk
					for (int i = rpCount; i < ReceivedPacketList.Count; i++)
					{
						{
							ReceivedPacket rp = ReceivedPacketList[i]; // A ReceivedPacket-ek adata a ServerSocket szálon belül töltődik fel
							// megfelelo elkuldott csomaghoz tartozo valaszt keresunk (vagy interpretert vagy cim)
							if (rp.Interpreter == interpreter)
							{
								// A failed validation is only logged; the packet stays in the
								// list, but later passes skip it because rpCount moves past it.
								if (validator.Validate(rp))
								{
									// The matched reply is removed so that normal received-packet
									// processing does not handle it again.
									ReceivedPacketList.Remove(rp);
									return rp.Packet;
								}
								else
								{
									DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.Communication, String.Format("Validalas sikertelen!"));
									// hibas csomag erkezett meg
									// nem akarjuk fogni a threadet
									// szoval tovabblepunk
								}
							}
						}
					}
					rpCount = ReceivedPacketList.Count;
					Thread.Sleep(1);
					// varakozas a valaszra  
				}
				return null;
			}
		}

		/// <summary>
		/// Retries the exchange until a valid reply arrives. With MaxErrorCount 3 this allows up to
		/// four attempts, with pauses of 1, 2 and 3 seconds between them. Success returns true; any
		/// failure disconnects the device and rethrows, so the caller never sees false.
		/// </summary>
		private bool CallCommand(IPacket outputPacket, IPacket resultPacket, int timeout)
		{
			try
			{
				ErrorCounter = 0;
				byte[] bytePacket = outputPacket.ToBytes();
				// The shared Validator must know the outgoing command before Communicate can match
				// the reply to it.
				Validator.OutputPacket = bytePacket;

				while (true)
				{
					if (!IsConnected)
						throw new CommunicationException(String.Format("Az eszköz már nincs csatlakozva!", ErrorCounter));

					byte[] receivedPacket = Communicate(PacketInterpreter, bytePacket, timeout, Validator);

					if (receivedPacket != null)
					{
						DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.Debug, String.Format("Megfelelo valasz erkezett: {0}", ByteDump(Validator.ResultPacket)));
						// Fills the caller's result packet, and _displayRefresh reads the
						// acknowledged chunk index from it.
						resultPacket.FromBytes(Validator.ResultPacket);
						ErrorCounter = 0;
						return true;
					}

					++ErrorCounter;
					if (ErrorCounter > MaxErrorCount)
					{
						DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.Error, String.Format("Nem erkezett valasz {0} probalkozas utan sem.", ErrorCounter));
						throw new CommunicationException(String.Format("Nem sikerült kommunikalni az eszkozzel {0} probalkozas utan sem!", ErrorCounter));
					}

					DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.Error, String.Format("Nem erkezett megfelelo valasz {0} idon belul.", timeout));
					// The wait grows linearly with the number of failed attempts.
					Thread.Sleep(ErrorCounter * 1000);
				}
			}
			catch (Exception ex)
			{
				// Every failure, a timeout included, leaves the device disconnected.
				Disconnect();
				LogException(ex, "CallCommand", "Hiba a parancs kikuldesekor!");
				throw ex;
			}
		}

		protected override void StartProcess()
		{
			try
			{

			}
			catch (Exception ex)
			{
				DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.SOS, "A Project Device hibat eszlelt!");
				DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.Error, "A Project Device hibat eszlelt!");
				DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.Debug, "DeviceStartProcess >> HIBA: {0}", ex.ToString());
				Disconnect();
			}
		}

		/// <summary>
		/// The steps run in this order on each pass. An exception skips the remaining steps for
		/// that pass, and it is logged rather than propagated.
		/// </summary>
		protected override void DeviceMainProcess()
		{
			try
			{
				_sendDeviceInformationLogic();
				_sendCsatornaTelepitesLogic();
				_sendEszkozTelepitesLogic();
				_oraPontositoLogic();

                _displayRefreshLogic();
			}
			catch (Exception ex)
			{
				DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.SOS, String.Format("A Project Device hibat eszlelt!"));
				DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.Error, String.Format("A Project Device hibat eszlelt!"));
				DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.Debug, String.Format("DeviceMainProcess >> HIBA: {0}", ex.ToString()));
			}
		}

		/// <summary>
		/// Handles packets queued by clients. OnAnswerReceived runs in finally, so the sender is
		/// notified even when processing throws.
		/// </summary>
		protected override void DeviceSendedPacketListProcess(CommunicationPacket cp)
		{
			try
			{
				base.DeviceSendedPacketListProcess(cp);

				switch (cp.RequestPacketType)
				{
					case PacketType.IDRequestPacket:
						{
							break;
						}
					case PacketType.StatusRequestPacket:
						{
							break;
						}
					case PacketType.SendCustomDataRequestPacket:
						{
							DisplayBasePacketWithData inputPacket = cp.RequestPacket as DisplayBasePacketWithData;

							// A DeviceInformation packet updates the cache and also replaces the
							// data of any queued DeviceInformation packet for the same device, so
							// later sends carry the newest information.
							if (inputPacket.Command == (byte)DisplayCommand.DeviceInformation)
							{
								DeviceInformation di = inputPacket.Data as DeviceInformation;
								if (_dictDeviceInformation.ContainsKey(di.DBDevice.Id))
									_dictDeviceInformation[di.DBDevice.Id] = inputPacket;
								else
									_dictDeviceInformation.Add(di.DBDevice.Id, inputPacket);

								// itt frissíteni kell azon packet-ek ami benne vannak a küldési sorban!!!
								int sendedQueueSize = SendedPacketList.Count;
								// The queue length is read once before the loop, so packets added
								// during the loop are not updated here.
								for (int i = 0; i < sendedQueueSize; i++)
								{
									DisplayBasePacketWithData deviceInformationPacket = SendedPacketList[i].RequestPacket as DisplayBasePacketWithData;
									if (deviceInformationPacket != null && deviceInformationPacket.Command == (byte)DisplayCommand.DeviceInformation)
									{
										if (deviceInformationPacket.DeviceId == di.DBDevice.Id)
											deviceInformationPacket.Data = di;
									}
								}
							}
							else if (inputPacket.Command == (byte)DisplayCommand.TablaVerzio)
							{
								DBTablaVerzio tv = inputPacket.Data as DBTablaVerzio;
								// A repeated table version is dropped. The break skips the generic
								// send, and IsCommunicationSucces is left unset.
								if (!_tv.Equals(tv))
								{
									_tv = tv;
									Send(PacketInterpreter, inputPacket.ToBytes());
								}
								
								break;	// ne küldje ki redundánsan a sendcustomdata parancsot
							}
							
							// Every other custom packet is forwarded without checks and marked
							// successful.
							Send(PacketInterpreter, inputPacket.ToBytes());
							cp.IsCommunicationSucces = true;

							break;
						}
					// Packets of this type are only cached, never sent here. The timed batch
					// sender transmits them later.
					case PacketType.SendDeviceInformationRequestPacket:
						{
							DisplayBasePacketWithData inputPacket = cp.RequestPacket as DisplayBasePacketWithData;
							DeviceInformation di = inputPacket.Data as DeviceInformation;
							if (inputPacket.Command == (byte)DisplayCommand.DeviceInformation)
							{
								// Real device information is kept only for ids in the list from
								// the last 0x12 packet; virtual device information is cached
								// without that check.
								if (_listDeviceId.Contains(inputPacket.DeviceId))
								{
									if (_dictDeviceInformation.ContainsKey(inputPacket.DeviceId))
									{
										_dictDeviceInformation[inputPacket.DeviceId] = inputPacket;
									}
									else
										_dictDeviceInformation.Add(inputPacket.DeviceId, inputPacket);
								}
							}
							else if (inputPacket.Command == (byte)DisplayCommand.VirtualDeviceInformation)
							{
								if (_dictDeviceInformation.ContainsKey(inputPacket.DeviceId))
									_dictDeviceInformation[inputPacket.DeviceId] = inputPacket;
								else
									_dictDeviceInformation.Add(inputPacket.DeviceId, inputPacket);
							}
							break;
						}
					default:
						{
							break;
						}
				}
			}
			catch (Exception ex)
			{
				DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.Error, String.Format("A Project Device hibat eszlelt!"));
				DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.Debug, String.Format("DeviceSendedPacketListProcess >> HIBA: {0}; HELYE: {1}", ex.Message, ex.StackTrace));
			}
			finally
			{
				OnAnswerReceived(cp);
			}
		}

		/// <summary>
		///  Eszköz válaszára vonatkozó kiértékelések
		/// </summary>
		/// <param name="rp">Eszköztől érkező csomag</param>
		protected override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
		{
			try
			{
				// Only SL2DAXE packets are interpreted; the other interpreter types are accepted
				// and ignored.
				if (rp.Interpreter is SLDAXEPacketInterpreter)
				{ }
				else if (rp.Interpreter is SL2DAXEPacketInterpreter)
				{
					if (rp.Packet.Length > 0)
					{
						switch (rp.Packet[0])
						{
							// A new device list replaces the ids and empties both caches. Devices
							// then have no information until new packets arrive, and the first
							// information for each device is sent without the version check.
							case 0x12: //Display devicelist
								{
									DisplayPacketListDeviceId packetListDeviceId = new DisplayPacketListDeviceId();
									BasePacketWithData inputPacket = new BasePacketWithData(packetListDeviceId);
									inputPacket.FromBytes(rp.Packet);
									_listDeviceId.Clear();
									_listDeviceId = packetListDeviceId.ListDeviceId;
									_dictDeviceInformation.Clear();
									_dictUtolsoAtkuldottVerzio.Clear();
									break;
								}
							// Records the version the display reports and answers with the newest
							// version in the display folder, or -1 if there is none.
							case 0x18: //Display software
								{

									DisplayPacketDisplayVersion displayPacketVersion = new DisplayPacketDisplayVersion();
									DisplayBasePacketWithData inputPacket = new DisplayBasePacketWithData(displayPacketVersion);
									inputPacket.FromBytes(rp.Packet);
									_displayVersion = displayPacketVersion.DisplayVersion;

									FileInfo fi;
									int latestDisplayVersion = _getLatestDisplayVersion(out fi);

									DisplayBasePacketWithData requestPacket = new DisplayBasePacketWithData(DisplayCommand.DisplayVersionResponse, new DisplayPacketDisplayVersion(latestDisplayVersion));

									Send(PacketInterpreter.Encode(requestPacket.ToBytes()));
									break;
								}
							// The whole update runs synchronously inside this handler, so
							// received-packet processing waits until it finishes or throws.
							case 0x20: //Display software refresh!
								{
									DisplayPacketSoftwareIndex displayPacketRefresh= new DisplayPacketSoftwareIndex();
									DisplayBasePacketWithData inputPacket = new DisplayBasePacketWithData(displayPacketRefresh);
									inputPacket.FromBytes(rp.Packet);
									_displayRefresh(displayPacketRefresh);
									break;
								}
							case 0x24: //Display database
								{
									// Answers with database connection settings built from
									// configuration values and fixed values.
									DisplayPacketDatabaseInfoFull displayPacketDBInfo = new DisplayPacketDatabaseInfoFull(ConfigSettings.DisplayDBDatasource, ConfigSettings.DBDatabase, ConfigSettings.DisplayDBPort, "BABILON", "<DB_PASSWORD>");
									DisplayBasePacketWithData requestPacket = new DisplayBasePacketWithData(DisplayCommand.DatabaseInfoResponse, displayPacketDBInfo);
									Send(PacketInterpreter.Encode(requestPacket.ToBytes()));
									break;
								}
							case 0x38: //DateTime

								break;
							case 0x42: // StartConfigUpdate
                                // Enables the periodic installation streams and acknowledges the
                                // start to the display.
                                _isEszkozTelepitesLogic = true;

								DisplayBasePacket requestPacket1 = new DisplayBasePacket(DisplayCommand.EszkozTelepitesStartResponse);
								Send(PacketInterpreter.Encode(requestPacket1.ToBytes()));
							break;

							case 0x44: // StopConfigUpdate
                                // Disables the installation streams and acknowledges the stop.
                                _isEszkozTelepitesLogic = false;
								
                                DisplayBasePacket requestPacket2 = new DisplayBasePacket(DisplayCommand.EszkozTelepitesStopResponse);
								Send(PacketInterpreter.Encode(requestPacket2.ToBytes()));
							break;

							default:
								{
									break;
								}
						}
					}
				}
				else if (rp.Interpreter is AnyPacketInterpreter)
				{ }
			}
			catch (Exception ex)
			{
				DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.Error, String.Format("A Project Device hibat eszlelt!"));
				DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.Debug, String.Format("DeviceReceivedPacketListProcess >> HIBA: {0}; HELYE: {1}", ex.Message, ex.StackTrace));
				DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.Debug, String.Format("DeviceReceivedPacketListProcess >> PacketWithFrame: {0}", Packets.ByteDump(rp.PacketWithFrame)));
			}
		}

		/// <summary>
		/// Empties and nulls the shared collections, so nothing that uses them can run on this
		/// instance afterwards.
		/// </summary>
		protected override void EndProcess()
		{
			try
			{
				_listDBPWD.Clear();
				_listDBPWD = null;
				_dictDeviceInformation.Clear();
				_dictDeviceInformation = null;
				_listDeviceId.Clear();
				_listDeviceId = null;
				_dictUtolsoAtkuldottVerzio.Clear();
				_dictUtolsoAtkuldottVerzio = null;
			}
			catch (Exception ex)
			{
				DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.SOS, "EndProcess >> A Project Device hibat eszlelt!");
				DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.Error, "EndProcess >> A Project Device hibat eszlelt!");
				DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.Debug, "EndProcess >> HIBA: {0}", ex.ToString());
			}
		}

		/// <summary>
		/// Sends up to 10 cached device-information packets per pass. With 25 entries, passes send
		/// entries 0–9 and then 10–19 without moving the timer. The third pass handles 20–24, clips
		/// max to 25 and sets the next round _adatFrissitesIdokoz seconds later. Then index 25
		/// wraps to 0. A packet is actually sent only for a new device or a changed Verzio.
		/// </summary>
		private void _sendDeviceInformationLogic()
		{
			if (_adatFrissitesDT < DateTime.Now)
			{
				_listDBPWD = new List<DisplayBasePacketWithData>();
				_listDBPWD.AddRange(_dictDeviceInformation.Values);
				// Wraps the cursor when the previous round ended or the cache has shrunk below it.
				if (_listDBPWD.Count <= index) index = 0;
				int max = index + 10;
				if (_listDBPWD.Count < max)
				{
					max = _listDBPWD.Count;
					_adatFrissitesDT = DateTime.Now.AddSeconds(_adatFrissitesIdokoz);
				}
				// The body addresses entries through index rather than i; both advance by one each
				// iteration, so they point at the same entry.
				for (int i = index; i < max; i++)
				{
					if (_dictUtolsoAtkuldottVerzio.ContainsKey(_listDBPWD[index].DeviceId))
					{
						if (_dictUtolsoAtkuldottVerzio[_listDBPWD[index].DeviceId] != (_listDBPWD[index].Data as DeviceInformation).Verzio)
						{
							Send(PacketInterpreter, _listDBPWD[index].ToBytes());
							_dictUtolsoAtkuldottVerzio[_listDBPWD[index].DeviceId] = (_listDBPWD[index].Data as DeviceInformation).Verzio;
							// A 10 ms pause after each real send spaces out the packets.
							Thread.Sleep(10);
						}
					}
					else
					{
						Send(PacketInterpreter, _listDBPWD[index].ToBytes());
						_dictUtolsoAtkuldottVerzio.Add(_listDBPWD[index].DeviceId, (_listDBPWD[index].Data as DeviceInformation).Verzio);
						Thread.Sleep(10);
					}
					index++;
				}
			}
		}

		/// <summary>
		/// While streaming is enabled, sends every channel installation entry from the form once
		/// per second. ToList takes a snapshot, so the form can change its dictionary while the
		/// packets go out.
		/// </summary>
		private void _sendCsatornaTelepitesLogic()
		{
            if (_isEszkozTelepitesLogic)
            {
                if (_dtCsatornaTelepitesLogic < DateTime.Now)
                {
                    List<CsatornaTelepites> csatornaTelepitesek = _form.DictCsatornaTelepites.Values.ToList();
                    foreach (CsatornaTelepites csatornaTelepites in csatornaTelepitesek)
                    {
						DisplayBasePacketWithData requestPacket = new DisplayBasePacketWithData(DisplayCommand.CsatornaTelepitesAszinkronAdat, csatornaTelepites);
                        Send(PacketInterpreter, requestPacket.ToBytes());
                        Thread.Sleep(1);
                    }

					_dtCsatornaTelepitesLogic = DateTime.Now.AddSeconds(1);
                }
            }
		}
		/// <summary>
		/// Once per second while streaming is enabled, sends the device installation entries, but
		/// only for devices in the current device list.
		/// </summary>
		private void _sendEszkozTelepitesLogic()
		{
            if (_isEszkozTelepitesLogic)
            {
                if (_dtEszkozTelepitesLogic < DateTime.Now)
                {
                    List<EszkozTelepites> eszkozTelepitesek = _form.DictEszkozTelepites.Values.ToList();
                    foreach (EszkozTelepites eszkozTelepites in eszkozTelepitesek)
                    {
                        if (_listDeviceId.Contains(eszkozTelepites.Eszkoz.Id))
                        {
						DisplayBasePacketWithData requestPacket = new DisplayBasePacketWithData(DisplayCommand.EszkozTelepitesAszinkronAdat, eszkozTelepites);
                            Send(PacketInterpreter, requestPacket.ToBytes());
                            // Ez azért kell itt, hogy csak bizonyos időközönként menjen ki egy csomag.
                            Thread.Sleep(1);
                        }
                    }

					// The one-second interval is counted from the end of the sends, not from their
					// start.
					_dtEszkozTelepitesLogic = DateTime.Now.AddSeconds(1);
                }
            }

		}

		/// <summary>
		/// Sends the server's local time to the display at most once a minute; no reply is awaited.
		/// </summary>
		private void _oraPontositoLogic()
		{
			if (_dtOraPontositas < DateTime.Now)
			{
				_sendDateTime();
				_dtOraPontositas = DateTime.Now.AddMinutes(1);
			}
		}

		/// <summary>
		/// Once a minute, unless an update has already run on this instance, offers a newer
		/// software version if one exists. The display can then ask for it with 0x20.
		/// _isDisplayRefreshed is never cleared here, so after one update these offers stop.
		/// </summary>
		private void _displayRefreshLogic()
		{
			// van új változat? Akkor frissítés indítása.!
			if (_dtDisplayRefresh < DateTime.Now && _isDisplayRefreshed == false)
			{
				
				FileInfo fi;
				int latestDisplayVersion = _getLatestDisplayVersion(out fi);

				if (latestDisplayVersion > _displayVersion)
				{
					DisplayBasePacketWithData requestPacket = new DisplayBasePacketWithData(DisplayCommand.DisplayVersionResponse, new DisplayPacketDisplayVersion(latestDisplayVersion));

					Send(PacketInterpreter.Encode(requestPacket.ToBytes()));
				}

				
				_dtDisplayRefresh = DateTime.Now.AddMinutes(1);
			}
		}

		/// <summary>
		/// Sends the newest software file when it is newer than the display's version. A nonzero
		/// dp.Index resumes an interrupted transfer from that chunk. Each chunk must be
		/// acknowledged with the same index, and a mismatch disconnects the device and stops the
		/// loop.
		/// </summary>
		private void _displayRefresh(DisplayPacketSoftwareIndex dp)
		{
			FileInfo fi;
			int latestDisplayVersion = _getLatestDisplayVersion(out fi);

			if (latestDisplayVersion > _displayVersion)
			{
				_isDisplayRefreshed = true;

				byte[] fajl = File.ReadAllBytes(fi.FullName);
				// The file is split into chunks of ConfigSettings.DisplayPacketSize. requestPacket
				// holds swPacket, and between calls the loop advances only swPacket.
				DisplayPacketSoftware swPacket = new DisplayPacketSoftware(fajl, ConfigSettings.DisplayPacketSize);


				DisplayBasePacketWithData requestPacket = new DisplayBasePacketWithData(DisplayCommand.NewDisplayResponse, swPacket);
				DisplayPacketSoftwareIndex indexPacket = new DisplayPacketSoftwareIndex();
				DisplayBasePacketWithData resultPacket = new DisplayBasePacketWithData(indexPacket);

				DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.Information, "_displayRefresh >> Szoftverfrissítés kezdése");

				if(dp.Index > 0)
				{
					DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.Information, String.Format("_displayRefresh >> Szoftverfrissítés folytatása a {0} indextől", dp.Index));
					// Skips the chunks the display already has. HasNext bounds the skip when the
					// requested index is beyond the file.
					while(swPacket.Index < dp.Index && swPacket.HasNext())
					{
						swPacket.Next();						
					}
					DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.Information, String.Format("_displayRefresh >> Új index: {0}", swPacket.Index));
				}

				while (swPacket.HasNext())
				{
					CallCommand(requestPacket, resultPacket, ConfigSettings.DisplayTimeout);
					// indexPacket was filled by resultPacket.FromBytes inside CallCommand, so this
					// compares the acknowledged index with the chunk just sent.
					if (swPacket.Index != indexPacket.Index)
					{
						DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.Information, "_displayRefresh >> Nem érkezett megfelelő indexű csomag a szoftverfrissítés csomagra");
						Disconnect();
						break;
					}
					// Progress is (Index + 1) / Count as a percentage. For example, Index 4 of
					// Count 10 logs 50.
					DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.Information, String.Format("_displayRefresh >> Szoftverfrissítés állapota: {0}", (int)((((double)(swPacket.Index + 1)) / ((double)swPacket.Count)) * 100)));
					swPacket.Next();
				}

				_displayVersion = latestDisplayVersion;
				DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.Information, "_displayRefresh >> Szoftverfrissítés sikeresen befejezve");
			}
		}

		/// <summary>
		/// Returns the version of the highest-versioned file in the display folder and sets fi to
		/// that file. It returns -1 with fi null when the folder is missing or empty.
		/// </summary>
		private int _getLatestDisplayVersion(out FileInfo fi)
		{
			fi = null;

			DirectoryInfo di = new DirectoryInfo(Program.DisplayFolderPath);
			if (!di.Exists)
				return -1;
			List<FileInfo> lfi = new List<FileInfo>(di.GetFiles());
			if (lfi.Count == 0)
				return -1;
			lfi.Sort(Display);

			fi = lfi[0];
			return _getFileVersion(lfi[0]);
		}

		/// <summary>
		/// Sorts in descending order of version. With versions 3 and 7 the result is 7 − 3 = 4 &gt;
		/// 0, so the version-7 file comes first.
		/// </summary>
		private int Display(FileInfo a, FileInfo b)
		{
			return _getFileVersion(b) - _getFileVersion(a);
		}

		//name.airis.file
		private int _getFileVersion(FileInfo a)
		{
			// The version is the second-to-last dot-separated part, for example "disp.12.bin"
			// gives 12. Names with fewer than three parts, or a part that is not a number, give 0.
			string[] str = a.Name.Split('.');
			if (str.Length < 3)
				return 0;
			int version = 0;
			int.TryParse(str[str.Length - 2], out version);
			return version;
		}

		#region Client http requests / communiaciton with devices

		/// <summary>
		/// Adds straight to the send queue, with no connection check and no size limit.
		/// </summary>
		public void SendCustomData(object sender, byte[] customData)
		{
			SendedPacketList.Add(new CommunicationPacket(sender, customData, PacketType.SendCustomDataRequestPacket));
		}

		/// <summary>
		/// Goes through the limited queue, so the packet is dropped when the device is disconnected
		/// or the queue is over DeviceCountLimit.
		/// </summary>
		public void AddDeviceInformation(DisplayBasePacketWithData dbpwd)
		{
			_putPacketIntoQueueLimited(new CommunicationPacket(null, dbpwd, PacketType.SendDeviceInformationRequestPacket));
		}

		public void AddCustomData(DisplayBasePacketWithData dbpwd)
		{
			_putPacketIntoQueue(new CommunicationPacket(null, dbpwd, PacketType.SendCustomDataRequestPacket));
		}

		/// <summary>
		/// Returns false without queuing when the device is disconnected, the queue is null or it
		/// holds more than DeviceCountLimit packets.
		/// </summary>
		private bool _putPacketIntoQueueLimited(CommunicationPacket cp)
		{
			if (!IsConnected)
				return false;

			if (SendedPacketList == null)
				return false;

			if (SendedPacketList.Count > DeviceCountLimit)
				return false;

			return _putPacketIntoQueue(cp);
		}

		#endregion

		/// <summary>
		/// Uses the base class's byte-array CallCommand with the device Timeout, not this class's
		/// retrying overload.
		/// </summary>
		private void _sendCustomData(byte[] customData, List<byte> resultPacket)
		{
			DeviceLogger.AddLog(LogLevel.Information, String.Format("DeviceID:{0}; Tetszoleges adat kuldese.", DeviceID));
			base.CallCommand(customData, resultPacket, Timeout);
		}

		/// <summary>
		/// The packet is sent without waiting for or checking any reply.
		/// </summary>
		private void _sendDateTime()
		{
			DeviceLogger.AddLog(String.Format("DeviceID: {0}", DeviceID), LogLevel.Debug, "Ora pontosito.");
			DisplayPacketOraPontositas dpop = new DisplayPacketOraPontositas(DateTime.Now);
			DisplayBasePacketWithData requestPacket = new DisplayBasePacketWithData(DisplayCommand.OraPontositas, dpop);

			Send(PacketInterpreter, requestPacket.ToBytes());
		}
	}
}
