/*
 * Sends notification emails from a background thread. Callers push DBErtesites items with AddHiba
 * into a bounded synchronized queue. ThreadProcess, started by Start, connects to the database and
 * then loops while IsActive. On each pass it takes one item, sends it through the shared
 * SmtpClient and records the email state through ErtesitesRepository. The SMTP client is rebuilt
 * each time DBProgramBeallitas is assigned, so settings must be set before any send can succeed.
 * Stop clears the queue and lowers IsActive, and the loop exits after its current sleep.
 */
using System;
using System.Net.Mail;
using TalsaTix.Collections;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using System.Threading;
namespace Babilon.Szerver
{
    public class EmailSender
    {
        /// <summary>
        /// Caps the queue in AddHiba and sizes it; the same value also serves as the 1000 ms pause
        /// used throughout ThreadProcess.
        /// </summary>
        public const int QUEUE_SIZE = 1000;
        SynchronizedQueue<DBErtesites> MessageQueue;
        Thread _Thread;
        DM _dm;
        SynchronizationContext _Context;
        ErtesitesRepository _repoErtesites;

        object _lockSMTP;
        SmtpClient _smtp;
        public SmtpClient SMTP
        {
            get
            {
                lock (_lockSMTP)
                {
                    return _smtp;
                }
            }
            set
            {
                lock (_lockSMTP)
                {
                    _smtp = value;
                }
            }
        }
        object _lockDBProgramBeallitas;
        DBProgramBeallitas _dbProgramBeallitas;
        /// <summary>
        /// Assigning settings also rebuilds the SMTP client while this lock is held, so a settings
        /// swap and its client are applied together.
        /// </summary>
        public DBProgramBeallitas DBProgramBeallitas
        {
            get
            {
                lock (_lockDBProgramBeallitas)
                {
                    return _dbProgramBeallitas;
                }
            }
            set
            {
                lock (_lockDBProgramBeallitas)
                {
                    _dbProgramBeallitas = value;
                    // Keeps the previous client if the new settings have an empty SMTP host or if
                    // building the client throws.
                    _createSMTPClient();
                }
            }
        }

        object _IsActiveLock;
        bool _IsActive;
        public bool IsActive
        {
            get
            {
                lock (_IsActiveLock)
                {
                    return _IsActive;
                }
            }
            set
            {
                lock (_IsActiveLock)
                {
                    _IsActive = value;
                }
            }
        }
        /// <summary>
        /// The lock objects are created first because every property getter and setter locks on
        /// them. Settings start as an empty DBProgramBeallitas, so _smtp stays null until
        /// DBProgramBeallitas is assigned with an SMTP host; until then each send throws and the
        /// item is marked KuldeniKell.
        /// </summary>
        public EmailSender()
        {
            _IsActiveLock = new object();
            _lockDBProgramBeallitas = new object();
            _lockSMTP = new object();
            _Context = SynchronizationContext.Current;
            _dm = new DM(Program.Logger, ConfigSettings.DBDatasource, ConfigSettings.DBDatabase,ConfigSettings.DBPort);
            MessageQueue = new SynchronizedQueue<DBErtesites>(false, (uint)QUEUE_SIZE, false);
            _dbProgramBeallitas = new DBProgramBeallitas();
        }
        public void Start()
        {
            // Waits for an earlier sender thread only when it has already been told to stop, so a
            // restart after Stop lets the old loop finish its sleep and exit first.
            if (_Thread != null && !IsActive) _Thread.Join();
            _Thread = new Thread(ThreadProcess);
            _Thread.IsBackground = true;
            _Thread.Name = "EmailSenderThread";
            MessageQueue.Clear();
            IsActive = true;
            _Thread.Start();
        }
        public void Stop()
        {
            MessageQueue.Clear();
            IsActive = false;
        }
        /// <summary>
        /// Items are dropped without notice once the queue holds more than QUEUE_SIZE entries.
        /// </summary>
        public void AddHiba(DBErtesites hiba)
        {
            if (MessageQueue.Count > QUEUE_SIZE) return;
            MessageQueue.Enqueue(hiba);
        }
        private void ThreadProcess()
        {
            try
            {
                Program.Logger.AddLog("EmailSender", TalsaTix.Log.LogLevel.Debug, "Email küldő elindult.");
                // On connection failure IsActive is cleared, so the loop below never runs and the
                // thread logs its stop and exits.
                if (_dm.ConnectDatabase("BABILON", "<DB_PASSWORD>"))
                {
                    Program.Logger.AddLog("EmailSender", TalsaTix.Log.LogLevel.Information, string.Format("ADATBAZIS KAPCSOLAT LETREJOTT."));
                }
                else
                {
                    Program.Logger.AddLog("EmailSender", TalsaTix.Log.LogLevel.Error, string.Format("NEM SIKERULT CSATLAKOZNI AZ ADATBAZISHOZ! "));
                    IsActive = false;
                }
                _repoErtesites = new ErtesitesRepository(new RepositoryInfo(_dm));
                while (IsActive)
                {
                    try
                    {
                        // At most one item is handled per pass, and each pass ends with a 1000 ms
                        // sleep, so sending runs at roughly one email per second.
                        if (MessageQueue.Count > 0)
                        {
                            DBErtesites hiba = MessageQueue.Dequeue();
                            try
                            {
                                _sendEmail(hiba);
                                _repoErtesites.ErtesitesEmailAllapot(hiba, DBErtesitesEmailAllapot.Elkuldve);
                                Program.Logger.AddLog("EmailSender", TalsaTix.Log.LogLevel.Information, string.Format("Email elküldve. felhasználó: {0}, cím: {1}, üzenet: {2}", hiba.Felhasznalo.Nev, hiba.Felhasznalo.Email, hiba.Uzenet));
                            }
                            catch (Exception Ex2)
                            {
                                // A failed item is not re-queued; it is only marked KuldeniKell in
                                // the database, and the loop pauses an extra 1000 ms.
                                _repoErtesites.ErtesitesEmailAllapot(hiba, DBErtesitesEmailAllapot.KuldeniKell);
                                Program.Logger.AddLog("EmailSender", TalsaTix.Log.LogLevel.Debug, string.Format("HIBA: {0}", Ex2.ToString()));
                                Thread.Sleep(QUEUE_SIZE);
                            }
                        }
                    }
                    catch (Exception Ex)
                    {
                        Program.Logger.AddLog("EmailSender", TalsaTix.Log.LogLevel.Error, string.Format("Hiba az EmailSender futasakor!"));
                        Program.Logger.AddLog("EmailSender", TalsaTix.Log.LogLevel.Debug, string.Format("HIBA: {0}", Ex.ToString()));
                        Thread.Sleep(QUEUE_SIZE);
                    }
                    Thread.Sleep(QUEUE_SIZE);
                }
            }
            catch (Exception Ex)
            {
                Program.Logger.AddLog("EmailSender", TalsaTix.Log.LogLevel.Error, string.Format("Hiba az EmailSender futasakor!"));
                Program.Logger.AddLog("EmailSender", TalsaTix.Log.LogLevel.Debug, string.Format("HIBA: {0}", Ex.ToString()));
            }
            Program.Logger.AddLog("EmailSender", TalsaTix.Log.LogLevel.Debug, "EmailSender leallt.");
        }

        /// <summary>
        /// Builds a single-recipient message to the user's address, with the subject and sender
        /// address taken from the settings and Program.ProgramName as the display name. Exceptions
        /// from building or sending propagate to ThreadProcess, which marks the item KuldeniKell.
        /// </summary>
        private int _sendEmail(DBErtesites ertesites)
        {
            // Create a mail message
            MailMessage mail = new MailMessage();

            // Set the TO address of the email
            mail.To.Add(ertesites.Felhasznalo.Email);

            // Set the SUBJECT of the email message
            mail.Subject = DBProgramBeallitas[DBProgramBeallitasNev.EMAIL_TARGYA.ToString()].Value;
            mail.From = new MailAddress(DBProgramBeallitas[DBProgramBeallitasNev.SZERVER_EMAIL_CIM.ToString()].Value, Program.ProgramName);
            mail.Body = ertesites.Uzenet;
            SMTP.Send(mail);
            return ertesites.Id;
        }
        private void _createSMTPClient()
        {
            try
            {
                // Only a non-empty host produces a new client. The port comes from the numeric
                // SMTP_SZERVER_PORT parameter, and SSL is enabled when SSL_ENGEDELYEZES is above
                // zero, e.g. 1 enables it and 0 disables it.
                if (!string.IsNullOrEmpty(_dbProgramBeallitas[DBProgramBeallitasNev.SMTP_SZERVER_CIM.ToString()].Value))
                {
                    SMTP = new SmtpClient()
                    {
                        Host = _dbProgramBeallitas[DBProgramBeallitasNev.SMTP_SZERVER_CIM.ToString()].Value,
                        Port = (int)((TalsaTix.Devices.ParameterNumber)_dbProgramBeallitas[DBProgramBeallitasNev.SMTP_SZERVER_PORT.ToString()]).GetValue(),
                        EnableSsl = ((TalsaTix.Devices.ParameterNumber)_dbProgramBeallitas[DBProgramBeallitasNev.SSL_ENGEDELYEZES.ToString()]).GetValue() > 0,
                        DeliveryMethod = SmtpDeliveryMethod.Network,
                        UseDefaultCredentials = false,
                        Credentials = new System.Net.NetworkCredential(_dbProgramBeallitas[DBProgramBeallitasNev.SZERVER_EMAIL_FELHASZNALO.ToString()].Value, _dbProgramBeallitas[DBProgramBeallitasNev.SZERVER_EMAIL_JELSZO.ToString()].Value)
                    };
                }
            }
            catch (Exception E)
            {
                Program.LogException(E, "_createSMTPClient", string.Format("Hiba az SMTP kliens létrehozásakor!"));
            }
        }

    }
}
