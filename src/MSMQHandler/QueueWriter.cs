using System;
using System.IO;
using System.Messaging;

namespace MSMQHandler
{
    /// <summary>
    /// Body formats of a queue message.
    /// </summary>
    public enum MessageFormat
    {
        /// <summary>
        /// The raw bytes, as the order manager reads them.
        /// </summary>
        Binary,
        Xml
    }

    /// <summary>
    /// Writes messages to the order manager's queue.
    /// </summary>
    public class OrdrEQueuewriter
    {
        private readonly string strQueuePath;
        private readonly MessageFormat enFormat;

        public OrdrEQueuewriter(string strPath, MessageFormat enMessageFormat)
        {
            strQueuePath = strPath;
            enFormat = enMessageFormat;
        }

        public void WriteMessage(byte[] arrMessage)
        {
            QueueWriter.Send(strQueuePath, arrMessage, enFormat, string.Empty, 0);
        }
    }

    /// <summary>
    /// Writes labelled messages to a queue.
    /// </summary>
    public class QueueWriter
    {
        /// <summary>
        /// Body formats of a queue message.
        /// </summary>
        public enum MessageFormat
        {
            Bin,
            Xml
        }

        private readonly string strQueuePath;
        private readonly MessageFormat enFormat;
        private readonly string strLabel;
        private readonly int iTimeToReachQueue;

        /// <summary>
        /// iTimeToReachQueue: seconds the message may take to reach the queue (0 for no limit).
        /// </summary>
        public QueueWriter(string strPath, MessageFormat enMessageFormat, string strMessageLabel, int iTimeToReachQueue)
        {
            strQueuePath = strPath;
            enFormat = enMessageFormat;
            strLabel = strMessageLabel;
            this.iTimeToReachQueue = iTimeToReachQueue;
        }

        public bool WriteQueue(byte[] arrMessage)
        {
            Send(strQueuePath, arrMessage, enFormat == MessageFormat.Bin ? MSMQHandler.MessageFormat.Binary : MSMQHandler.MessageFormat.Xml, strLabel, iTimeToReachQueue);
            return true;
        }

        internal static void Send(string strPath, byte[] arrMessage, MSMQHandler.MessageFormat enFormat, string strLabel, int iTimeToReachQueue)
        {
            using (MessageQueue objQueue = new MessageQueue(strPath))
            using (Message objMessage = new Message())
            {
                if (enFormat == MSMQHandler.MessageFormat.Binary)
                    objMessage.BodyStream = new MemoryStream(arrMessage);
                else
                {
                    objMessage.Formatter = new XmlMessageFormatter(new[] { typeof(byte[]) });
                    objMessage.Body = arrMessage;
                }
                objMessage.Label = strLabel ?? string.Empty;
                if (iTimeToReachQueue > 0)
                    objMessage.TimeToReachQueue = TimeSpan.FromSeconds(iTimeToReachQueue);
                objQueue.Send(objMessage);
            }
        }
    }
}
