using System;

namespace LanreTra
{
    //*******************************************************

    /// <summary>
    /// A failure on a link to the ESC. The link classes turn the errors of their transport into
    /// this one type, carrying only the message, so callers catch a single exception.
    /// </summary>
    public class CommException : Exception
    {
        //**************************************************************
        /// <summary>
        /// Creates the exception with the transport's message.
        /// </summary>
        public CommException(string msg) : base(msg)
        {
        }//CommException

    }//class CommException
}
