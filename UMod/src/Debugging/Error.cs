using System;

using UMod.Shared;

namespace UMod.Debugging
{
    /// <summary>
    /// Represents an error which occured within the mod framework
    /// </summary>
    [Serializable]
    public abstract class Error
    {
        /// <summary>
        /// Constructs an error raised by the specified sender
        /// </summary>
        public Error(object sender)
        {
            // Without a message argument, Message keeps its empty default instead of null.
            this.sender = sender;
        }

        /// <summary>
        /// Constructs an error raised by the specified sender with a message
        /// </summary>
        public Error(object sender, string message)
        {
            this.sender = sender;
            // Whatever is passed is stored, including null.
            this.message = message;
        }

        /// <summary>
        /// Gets the message on this error (or log)
        /// </summary>
        public string Message
        {
            get
            {
                return message;
            }
        }

        /// <summary>
        /// The owner of this error, the object which raised this error
        /// </summary>
        protected object sender;

        /// <summary>
        /// The error message from which describes this error
        /// </summary>
        protected string message = "";
    }
}
