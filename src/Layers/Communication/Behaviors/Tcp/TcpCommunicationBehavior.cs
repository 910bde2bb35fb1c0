/*
 * Links a TCP question to the response that answers it through the event aggregator. A question
 * stores its callback, and the next response with a non-blank message calls it once with a
 * TcpCommandResult. Both subscriptions are made in the constructor and disposed only by the
 * finalizer.
 */
using System;
using NORRILIA.Commands.Communication.Tcp;
using NORRILIA.Interfaces.Communication;
using NORRILIA.Tools;

namespace NORRILIA.Layers.Communication.Behaviors.Tcp
{
    public class TcpCommunicationBehavior : AbstractCommunicationBehavior
    {
        private Action<ICommunicationResult> _callbackAction;
        private IDisposable _questionSubscriber;
        private IDisposable _responseSubscriber;

        ~TcpCommunicationBehavior()
        {
            _questionSubscriber.Dispose();
            _responseSubscriber.Dispose();

            _questionSubscriber = null;
            _responseSubscriber = null;
        }

        public TcpCommunicationBehavior()
        {
            _questionSubscriber = MpEventAggregator.Subscribe<TcpQuestion>(OnTcpQuestion);
            _responseSubscriber = MpEventAggregator.Subscribe<TcpResponse>(OnTcpResponse);
        }

        private void OnTcpQuestion(TcpQuestion question)
        {
            if (question == null)
            {
                return;
            }

            // Only one callback is held, so a second question arriving before a response replaces
            // the first one's callback.
            _callbackAction = question.CallbackAction;
        }

        private void OnTcpResponse(TcpResponse response)
        {
            if (response == null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(response.Message))
            {
                return;
            }

            if (_callbackAction == null)
            {
                return;
            }

            _callbackAction(new TcpCommandResult(response));
            // Cleared after one use, so later responses are dropped until another question
            // arrives.
            _callbackAction = null;
        }
    }
}
