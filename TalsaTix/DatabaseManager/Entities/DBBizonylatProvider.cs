/*
 * Saves a DBBizonylat through BizonylatRepository on a thread-pool thread while a progress bar is
 * shown. The call is then ended on the synchronization context captured when the singleton was
 * built, which also closes the bar.
 */
using System;
using System.Threading;
using TalsaTix.Classes;
using Babilon.Display;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBBizonylatProvider : EntityBase
    {
        private static DBBizonylatProvider _instance;
        private SynchronizationContext _context;
        
        public ShowProgressBarDelegate ShowProgressBar;
        public CloseProgressBarDelegate CloseProgressBar;

        static DBBizonylatProvider()
        {
            _instance = new DBBizonylatProvider();
        }

        private DBBizonylatProvider()
        {
            // Captures the context of whichever thread first touches this type;
            // MentesCallbackMethod sends its work to that context.
            _context = SynchronizationContext.Current;
        }

        public static DBBizonylatProvider Instance { get { return _instance; } }

        public void Init()
        {
        }

        public void BizonylatRegisztracioAsync(DBBizonylat entity)
        {
            BizonylatRepository rep = new BizonylatRepository(DataSources.Instance.CreateRepositoryInfo());
            AsyncMentesDelegate bgLekerdezes = new AsyncMentesDelegate(rep.BizonylatRegisztracio);
            // The delegate is passed as the async state so the callback can recover it and call
            // EndInvoke. ShowProgressBar and CloseProgressBar must be assigned before this method
            // runs.
            bgLekerdezes.BeginInvoke(entity, MentesCallbackMethod, bgLekerdezes);
            ShowProgressBar(String.Format("Bizonylat mentése..."), 0, true, "Kérem várjon");
        }

        #region AsyncMentes

        void MentesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callBackSend = delegate(Object o)
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncMentesDelegate asyncLekerdezes = (AsyncMentesDelegate)result.AsyncState;
                    // EndInvoke rethrows any exception from the repository call, and the catch
                    // logs and shows it. The finally closes the bar either way.
                    asyncLekerdezes.EndInvoke(result);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "MentesCallbackMethod", "Hiba a bizonylat mentésekor");
                }
                finally
                {
                    CloseProgressBar();
                }
            };
            this._context.Send(callBackSend, ar);
        }

        private delegate void AsyncMentesDelegate(DBBizonylat entity);

        #endregion
    }
}
