/*
 * A UsbQuestion stores its callback, and the next UsbResponse with a non-blank message invokes it
 * once with a UsbCommandResult. Both aggregator subscriptions are taken in the constructor and
 * released in the finalizer.
 */
using System;
using NORRILIA.Commands.Communication.Usb;
using NORRILIA.Interfaces.Communication;
using NORRILIA.Tools;

namespace NORRILIA.Layers.Communication.Behaviors.Usb
{
    public class UsbCommunicationBehavior : AbstractCommunicationBehavior
    {
        private Action<ICommunicationResult> _callbackAction;
        private IDisposable _questionSubscriber;
        private IDisposable _responseSubscriber;

        public UsbCommunicationBehavior()
        {
            _questionSubscriber = MpEventAggregator.Subscribe<UsbQuestion>(OnUsbQuestion);
            _responseSubscriber = MpEventAggregator.Subscribe<UsbResponse>(OnUsbResponse);
        }

        ~UsbCommunicationBehavior()
        {
            _questionSubscriber.Dispose();
            _responseSubscriber.Dispose();

            _questionSubscriber = null;
            _responseSubscriber = null;
        }

        private void OnUsbQuestion(UsbQuestion question)
        {
            if (question == null)
            {
                return;
            }

            // A newer question overwrites any callback still waiting for its response.
            _callbackAction = question.CallbackAction;
        }

        private void OnUsbResponse(UsbResponse response)
        {
            // A null or blank response, or one with no pending question, is dropped and leaves the
            // stored callback untouched.
            if (response == null
                || string.IsNullOrWhiteSpace(response.Message)
                || _callbackAction == null)
            {
                return;
            }


            _callbackAction(new UsbCommandResult(response));
            // Clearing makes each stored callback fire at most once.
            _callbackAction = null;
        }
    }
}
