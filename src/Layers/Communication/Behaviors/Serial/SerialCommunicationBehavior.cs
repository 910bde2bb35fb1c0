/*
 * Subscribes to SerialQuestion and SerialResponse messages on the event aggregator when
 * constructed and keeps both subscription handles, while the handlers ignore every message. The
 * finalizer disposes both handles, so the subscriptions last until the object is garbage
 * collected.
 */
using System;
using NORRILIA.Commands.Communication.Serial;
using NORRILIA.Tools;

namespace NORRILIA.Layers.Communication.Behaviors.Serial
{
    public class SerialCommunicationBehavior : AbstractCommunicationBehavior
    {
        private IDisposable _questionSubscriber;
        private IDisposable _responseSubscriber;

        ~SerialCommunicationBehavior()
        {
            _questionSubscriber.Dispose();
            _responseSubscriber.Dispose();

            _questionSubscriber = null;
            _responseSubscriber = null;
        }

        public SerialCommunicationBehavior()
        {
            _questionSubscriber = MpEventAggregator.Subscribe<SerialQuestion>(OnSerialQuestion);
            _responseSubscriber= MpEventAggregator.Subscribe<SerialResponse>(OnSerialResponse);
        }

        /// <summary>
        /// Receives each response but does nothing with it.
        /// </summary>
        private void OnSerialResponse(SerialResponse answer)
        {
            
        }

        private void OnSerialQuestion(SerialQuestion question)
        {
            
        }

        
    }
}
