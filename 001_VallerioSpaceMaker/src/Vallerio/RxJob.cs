using System;
using UniRx;

namespace Vallerio
{
    /// <summary>
    /// Completion flag of a piece of work that runs over frames: the worker sets IsDone, and
    /// Exception first when it failed.
    /// </summary>
    public class RxJob
    {
        public bool IsDone { get; set; }

        public Exception Exception { get; set; }

        public static RxJob Build()
        {
            return new RxJob();
        }

        /// <summary>
        /// Emits this job on subscribe (the subscriber starts the work), then checks it once per
        /// frame: errors with Exception once set, else completes once IsDone.
        /// </summary>
        public IObservable<RxJob> ToObservable()
        {
            return Observable.Create<RxJob>(observer =>
            {
                observer.OnNext(this);
                return Observable.EveryUpdate().Subscribe(_ =>
                {
                    if (Exception != null || IsDone)
                    {
                        Finish(observer);
                    }
                });
            });
        }

        private void Finish(IObserver<RxJob> observer)
        {
            if (Exception != null)
            {
                observer.OnError(Exception);
            }
            else
            {
                observer.OnCompleted();
            }
        }
    }
}
