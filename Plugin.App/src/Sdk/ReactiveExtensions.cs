using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;

namespace Plugin.Sdk
{
    public static class ReactiveExtensions
    {
        /// <summary>
        /// Subscribes at once, so the work runs without a caller waiting for it; the result or the
        /// error stays in the returned subject.
        /// </summary>
        public static AsyncSubject<T> RunAsync<T>(this IObservable<T> source)
        {
            return source.RunAsync(CancellationToken.None);
        }
    }
}
