/*
 * Parses a device's space-separated reply to a remote order into tokens and a status. After an
 * order is sent, Initialize(ICommunicationResult) stores the transport result, splits its text
 * into Data, checks that the first token begins with the order code, reads the second token as
 * ReturnResult and then calls the protected Initialize hook that subclasses override to pull out
 * further fields. ParseMessage instead builds a result from a bus message, picking the order from
 * its first four characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NORRILIA.Commands.Communication;
using NORRILIA.Commands.Communication.Messages;
using NORRILIA.Enums.RemoteOrders;
using NORRILIA.Interfaces.Communication;

namespace NORRILIA.Commands.Remote
{
    public abstract class AbstractRemoteResult
    {
        List<String> _data;

        public ICommunicationResult CommandResult { get; set; }

        public int ReturnResult { get; set; }

        public bool HasError { get; set; }
                
        public List<String> Data
        {
            get { return _data; }
            set
            {
                _data = value;
                // Assigning a list resets HasError to whether it is empty;
                // Initialize(ICommunicationResult) writes _data directly and so bypasses this.
                HasError = _data.Count == 0;
            }
        }
                 
        protected AbstractRemoteResult()
        {           
            _data = new List<string>();
            HasError = false;
        }

        public abstract RemoteOrders RemoteOrder { get; }

        public void Initialize(ICommunicationResult result)
        {
            CommandResult = result;

            // A transport failure stops parsing here, leaving Data empty, ReturnResult at 0 and
            // the hook uncalled.
            if (result.HasError)
            {
                HasError = true;
                return;
            }

            var reply = result.GetResult();

            if (!string.IsNullOrWhiteSpace(reply))
            {
                // Split() with no arguments splits on any whitespace, so 'EECR 0 0A1B' gives EECR,
                // 0 and 0A1B; a blank reply keeps the empty list.
                _data = reply.Split().ToList();
            }

            var command = RemoteOrder.Command();

            // Compares against the bare order code without arguments; an empty reply or a first
            // token such as ECHO for order EECR sets HasError.
            if (_data.Count == 0 || (_data.Count > 0 && !_data[0].StartsWith(command)))
            {
                HasError = true;
            }

            // The second token is read as a decimal status, 0 in the example above; a first token
            // of FLASH skips this and leaves ReturnResult at 0.
            if (_data.Count > 1 && _data[1] != null && _data[0] != "FLASH")
            {
                ReturnResult = Convert.ToInt32(_data[1]);
            }

            // Runs last so overrides see Data, ReturnResult and HasError already set, even when
            // the order check failed.
            Initialize();
        }
        
        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Parses the message into a remote result object.
        /// </summary>
        /// <param name="message">The message bus message.</param>
        /// <returns>A remote result instance if the message represent a result of an known order, or null else</returns>
        public static AbstractRemoteResult ParseMessage(AbstractMessage message)
        {
            char[] separator = { ' ' };

            if (message == null || string.IsNullOrWhiteSpace(message.Message) || message.Message.Length < 4)
            {
                return null;
            }

            string order = message.Message.Substring(0, 4);

            var remoteOrder = order.GetOrder();
            
            if (remoteOrder == RemoteOrders.NULL)
            {
                return null;
            }

            // The factory always returns a plain RemoteResult, whose hook does nothing, and
            // ReturnResult is never parsed on this path, so it stays 0.
            var remoteResult = RemoteOrderFactory.GetRemoteResult(remoteOrder);
            // Splitting on single spaces keeps empty entries, so two adjacent spaces yield an
            // empty token.
            remoteResult.Data = message.Message.Split(separator, StringSplitOptions.None).ToList();
            remoteResult.Initialize();
            return remoteResult;
        }
    }
}
