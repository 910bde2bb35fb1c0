/*
 * Process-wide publish and subscribe hub. One lazily created instance holds a Reactive Extensions
 * subject, and Publish pushes any object into it. GetEvent and Subscribe filter that stream by
 * type. Subscribers receive only events published after they subscribe, and handlers run on the
 * publishing thread, which for Mp007's progress messages is the thread running the flash.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace NORRILIA.Tools
{
    public sealed class MpEventAggregator
    {
        /// <summary>
        /// Lazy&lt;T&gt; built with its default constructor creates the instance once and is
        /// thread-safe, even when the first calls race.
        /// </summary>
        private static MpEventAggregator Instance { get { return Lazy.Value; } }


        private readonly ISubject<object> _subject = new Subject<object>();


        public static void Publish<TEvent>(TEvent myEvent)
        {
            Instance._subject.OnNext(myEvent);
        }

        public static IObservable<T> GetEvent<T>()
        {
            // OfType filters by runtime type, so subscribing to a base type or to object also
            // receives derived events; AsObservable keeps callers from pushing into the subject.
            return Instance._subject.AsObservable().OfType<T>();
        }
        
        /// <summary>
        /// Dispose the returned handle to stop receiving events.
        /// </summary>
        public static IDisposable Subscribe<T>(Action<T> action)
        {
            return GetEvent<T>().Subscribe(action);
        }

        /// <summary>
        /// Declared last, but static field initializers run before any static member is used, so
        /// Instance never sees a null Lazy.
        /// </summary>
        private static readonly Lazy<MpEventAggregator> Lazy = new Lazy<MpEventAggregator>();        
    }
}
