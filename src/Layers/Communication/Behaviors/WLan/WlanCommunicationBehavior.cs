/*
 * Subscribes only to WLanResponse messages on the event aggregator, ignores them in an empty
 * handler, and disposes that single subscription in its finalizer. No question is subscribed, so
 * no callback is ever stored.
 */
using System;
using NORRILIA.Commands.Communication.WLan;
using NORRILIA.Tools;

namespace NORRILIA.Layers.Communication.Behaviors.WLan
{
    public class WlanCommunicationBehavior : AbstractCommunicationBehavior
    {
        
        private IDisposable _responseSubscriber;

        ~WlanCommunicationBehavior()
        {
            _responseSubscriber.Dispose();
            _responseSubscriber = null;
        }

        public WlanCommunicationBehavior()
        {
           
            _responseSubscriber = MpEventAggregator.Subscribe<WLanResponse>(OnWLanResponse);
        }

        private void OnWLanResponse(WLanResponse answer)
        {
          
        }

    }
}
