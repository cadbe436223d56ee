/*
 * Exception type with a message-only constructor and a wrapping constructor; the wrapping one
 * copies the inner exception's message and keeps it as InnerException.
 */
using System;

namespace TalsaTix.Classes
{
    public class MyException : Exception
    {
        #region #### CONSTRUCTORS ##############################################
        public MyException()
            : base()
        {
        }

        public MyException(string message)
            : base(message)
        {
        }
        /// <summary>
        /// ex must not be null, because ex.Message is read.
        /// </summary>
        public MyException(Exception ex)
            : base(ex.Message, ex)
        {
        }
        #endregion ################################################# CONSTRUCTORS #
    }
}
