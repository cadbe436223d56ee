/*
 * Keeps one shared clock in step with a server. Setting DTServer records how far the local clock
 * is ahead of the server, and DTNow applies that offset to the current local time. Subscribers to
 * NowChangedEvent are told of each new server time.
 */
using System;

namespace TalsaTix.Classes {
    public class DateTimeServer : EntityBase {

        #region Singleton
        private static DateTimeServer _instance;


        /// <summary>
        /// Seeds the offset from the local clock, so it starts near zero until a real server time
        /// is set.
        /// </summary>
        private DateTimeServer() {
            DTServer = DateTime.Now;
        }

        public static DateTimeServer Instance { get { return _instance ?? (_instance = new DateTimeServer()); } }

        #endregion
        #region Public Properties

        private TimeSpan _timeDifference;

        public TimeSpan TimeDifference {
            get { return _timeDifference; }
            protected set {
                if (value != _timeDifference) {
                    _timeDifference = value;
                }
            }
        }       

        private DateTime _dtServer;
        /// <summary>
        /// kiszámolja a különbséget
        /// </summary>
        public DateTime DTServer {
            get {
                return _dtServer;
            }
            set {
                if (value != _dtServer) {
                    _dtServer = value;
                    // Example: a server time of 10:00:00 set at local time 10:00:05 stores 5 s,
                    // and at local 10:01:05 DTNow gives 10:01:00. Setting the same value again
                    // skips this step and raises no event.
                    TimeDifference = DateTime.Now - _dtServer;
                    RaiseNowChangedEvent();
                }
            }
        }

        public DateTime DTNow {
            get {
                return DateTime.Now.Add(-TimeDifference);
            }
        }

        public string DTNowString {
            get {
                return DTNow.ToString("yyyy.MM.dd HH:mm:ss");
            }
        }
        #endregion

        public delegate void NowChangedEventHandler(object sender);

        /// <summary>
        /// Az aktualitás megváltozásáról értesít.
        /// </summary>
        public event NowChangedEventHandler NowChangedEvent;
        protected void RaiseNowChangedEvent() {
            if (NowChangedEvent != null) NowChangedEvent(this);
        }
    }
}
