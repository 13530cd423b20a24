using System;
using System.ComponentModel;
using System.Threading;

namespace Zenlelio.WELVIREL.UI
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class LockHelpers
    {
        /// <summary>
        /// Test condition, and if condition is true, execute the job as an atomic operation.
        /// If condition is false the function returns default value of the result immediately.
        /// </summary>
        /// <typeparam name="TResult">Return type of the job parameter function. Set to 'void' to use the other TryExecuteJob overload.</typeparam>
        /// <param name="condition">The conditional function that gets executed atomically.</param>
        /// <param name="job">The function that gets called if condition returns 'true'. The function is protected in an atomic monitor operation.</param>
        /// <returns>Returns the result of the job function or the default result of TResult.</returns>
        public static TResult TryExecuteJob<TResult>(object lockObject, Func<bool> condition, Func<TResult> job)
        {
            lock (lockObject)
            {
                // Condition and job run under the same lock, so no other caller of these helpers
                // on lockObject can change the state between the check and the job.
                if (!condition())
                {
                    // Null for reference types, zero for numbers; callers cannot tell this from a
                    // job that returned the default.
                    return default(TResult);
                }
                else
                {
                    return job();
                }
            }
        }

        /// <summary>
        /// Test condition, and if condition is true, execute the job as an atomic operation.
        /// If condition is false the function returns default value of the result immediately.
        /// </summary>
        /// <param name="condition">The conditional function that gets executed atomically.</param>
        /// <param name="job">The function that gets called if condition returns 'true'. The function is protected in an atomic monitor operation.</param>
        /// <returns>The result of the condition function.</returns>
        public static bool TryExecuteJob(object lockObject, Func<bool> condition, Action job)
        {
            lock (lockObject)
            {
                bool success = condition();
                if (success)
                {
                    job();
                }
                // Reports whether the job ran, not anything the job produced.
                return success;
            }
        }

        /// <summary>
        /// Test condition, and if condition is true, execute the job as an atomic operation.
        /// If condition is false the function waits for Pulse or for timeout and then determines the condition again.
        /// If the condition now is true it gets executed.
        /// </summary>
        /// <typeparam name="TResult">Return type of the job parameter function. Set to 'void' to use the other ExecuteJobOrWaitCondition overload.</typeparam>
        /// <param name="condition">The conditional function that gets executed atomically.</param>
        /// <param name="job">The function that gets called if condition returns 'true'. The function is protected in an atomic monitor operation.</param>
        /// <returns>Returns the result of the job function or the default result of TResult.</returns>
        public static TResult ExecuteJobOrWaitCondition<TResult>(object lockObject, Func<bool> condition, Func<TResult> job)
        {
            lock (lockObject)
            {
                // Loop rather than if: after a wake-up another thread may have taken the lock
                // first and made the condition false again. Waits with no limit until some pulse
                // arrives with the condition true.
                while (!condition())
                {
                    // Releases lockObject while waiting and reacquires it before returning, so the
                    // condition is always evaluated under the lock.
                    Monitor.Wait(lockObject);
                }
                return job();
            }
        }

        /// <summary>
        /// Test condition, and if condition is true, execute the job as an atomic operation.
        /// If condition is false the function waits for Pulse or for timeout and then determines the condition again.
        /// If the condition now is true it gets executed.
        /// </summary>
        /// <typeparam name="TResult">Return type of the job parameter function. Set to 'void' to use the other ExecuteJobOrWaitCondition overload.</typeparam>
        /// <param name="condition">The conditional function that gets executed atomically.</param>
        /// <param name="millisecondsTimeout">The number of milliseconds to wait before the thread enters the ready queue. Use Timeout.Infinite (-1) to block indefinitely.</param>
        /// <param name="job">The function that gets called if condition returns 'true'. The function is protected in an atomic monitor operation.</param>
        /// <returns>Returns the result of the job function or the default result of TResult.</returns>
        public static TResult ExecuteJobOrWaitCondition<TResult>(object lockObject, Int32 millisecondsTimeout, Func<bool> condition, Func<TResult> job)
        {
            lock (lockObject)
            {
                bool success = condition();
                if (!success)
                {
                    // Waits once only; a pulse, a timeout or -1 (infinite) all end in a single
                    // recheck below.
                    Monitor.Wait(lockObject, millisecondsTimeout);
                }
                // Non-short-circuit |, but condition() is still evaluated again after a wait. If
                // the first check already passed, it runs a second time here, so condition must be
                // side-effect free.
                if (!(success | condition()))
                {
                    // Reached when the timeout expired or a pulse arrived while the condition was
                    // still false; the job is skipped.
                    return default(TResult);
                }
                else
                {
                    return job();
                }
            }
        }

        /// <summary>
        /// Test condition, and if condition is true, execute the job as an atomic operation.
        /// If condition is false the function waits for Pulse or for timeout and then determines the condition again.
        /// If the condition now is true it gets executed.
        /// </summary>
        /// <param name="condition">The conditional function that gets executed atomically.</param>
        /// <param name="job">The function that gets called if condition returns 'true'. The function is protected in an atomic monitor operation.</param>
        public static void ExecuteJobOrWaitCondition(object lockObject, Func<bool> condition, Action job)
        {
            lock (lockObject)
            {
                // Same loop as the generic overload: only a true condition, rechecked under the
                // lock, lets the job run.
                while (!condition())
                {
                    Monitor.Wait(lockObject);
                }
                job();
            }
        }

        /// <summary>
        /// Test condition, and if condition is true, execute the job an atomic operation.
        /// If condition is false the function waits for Pulse or for timeout and then determines the condition again.
        /// If the condition now is true it gets executed.
        /// </summary>
        /// <param name="condition">The conditional function that gets executed atomically.</param>
        /// <param name="millisecondsTimeout">The number of milliseconds to wait before the thread enters the ready queue. Use Timeout.Infinite (-1) to block indefinitely.</param>
        /// <param name="job">The function that gets called if condition returns 'true'. The function is protected in an atomic monitor operation.</param>
        /// <returns>The result of the condition function.</returns>
        public static bool ExecuteJobOrWaitCondition(object lockObject, Int32 millisecondsTimeout, Func<bool> condition, Action job)
        {
            lock (lockObject)
            {
                var success = condition();
                if (!success)
                {
                    Monitor.Wait(lockObject, millisecondsTimeout);
                }
                // On the success path condition() is called a second time; on the timeout path
                // this is the only recheck.
                success |= condition();
                if (success)
                {
                    job();
                }
                // True means the job ran; false means the single wait ended with the condition
                // still false.
                return success;
            }
        }

        /// <summary>
        /// Test condition, and if condition is true, execute the job as an atomic operation, and, after completion, trigger Pulse on the lockObject.
        /// If condition is false the function returns default value of the result immediately.
        /// </summary>
        /// <typeparam name="TResult">Return type of the job parameter function. Set to 'void' to use the other ExecuteJobAndChangeWaitCondition overload.</typeparam>
        /// <param name="precondition">The conditional function that gets executed atomically.</param>
        /// <param name="job">The function that gets called if condition returns 'true'. The function is protected in an atomic monitor operation.</param>
        /// <returns>Returns the result of the job function or the default result of TResult.</returns>
        public static TResult ExecuteJobAndChangeWaitCondition<TResult>(object lockObject, Func<bool> precondition, Func<TResult> job)
        {
            lock (lockObject)
            {
                if (precondition())
                {
                    var result = job();
                    // Pulse wakes one waiter, which runs only after this lock is released. If
                    // several waiters wait on different conditions, the woken one may not be the
                    // one whose condition now holds.
                    Monitor.Pulse(lockObject);
                    return result;
                }
                else
                {
                    // No pulse is sent when the precondition fails, since no waited-on state was
                    // changed.
                    return default(TResult);
                }
            }
        }

        /// <summary>
        /// Test condition, and if condition is true, execute the job as an atomic operation, and, after completion, trigger Pulse on the lockObject.
        /// If condition is false the function returns default value of the result immediately.
        /// </summary>
        /// <param name="precondition">The conditional function that gets executed atomically.</param>
        /// <param name="job">The function that gets called if the precondition returns 'true'. The function is protected in an atomic monitor operation.</param>
        /// <returns>The result of the precondition function.</returns>
        public static bool ExecuteJobAndChangeWaitCondition(object lockObject, Func<bool> precondition, Action job)
        {
            lock (lockObject)
            {
                var precheck = precondition();
                if (precheck)
                {
                    job();
                    // Pulsing after the job lets the woken waiter see the job's changes when it
                    // rechecks its condition.
                    Monitor.Pulse(lockObject);
                }
                return precheck;
            }
        }
    }
}
