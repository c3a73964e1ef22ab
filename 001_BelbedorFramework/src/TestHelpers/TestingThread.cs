/*
 * Runs queued TestThreadAction objects on a background worker thread so tests can drive code away
 * from the calling thread. Callers add actions, call Start, which spins until the worker reports
 * Started, and then call WaitForActions, which spins until every queued action is complete. The
 * worker polls the shared action list under its lock about every 10 ms, runs each incomplete
 * action once and records any exception on the action.
 */
using System;
using System.Collections.Generic;
using System.Threading;
namespace Belbedor.Framework.TestHelpers
{
    public class TestingThread
    {
        Thread _thread;
        List<TestThreadAction> _testActions;

        public TestingThread()
        {
            _testActions = new List<TestThreadAction>();
            _thread = new Thread(() => Main());
            // Background, so a worker that is never aborted does not keep the process alive.
            _thread.IsBackground = true;

            Status = TestingThreadStatus.Created;
        }

        public TestingThreadStatus Status { get; private set; }

        public void AddAction(TestThreadAction action)
        {
            lock (_testActions)
            {
                _testActions.Add(action);
            }
        }

        public void Start()
        {
            _thread.Start();

            // Busy-waits until Main sets Status, so a following WaitForActions call does not
            // throw.
            while (Status != TestingThreadStatus.Started)
            {
                Thread.Sleep(1);
            }
        }

        public void Abort()
        {
            _thread.Abort();

            Status = TestingThreadStatus.Aborted;
        }

        public void WaitForActions()
        {
            if (Status != TestingThreadStatus.Started)
                throw new Exception("Can't wait for actions if thread not started.");

            var waitList = new List<TestThreadAction>();

            // Ends once as many distinct completed actions are seen as the list holds; actions
            // added meanwhile raise the target.
            while (waitList.Count < _testActions.Count)
            {
                lock (_testActions)
                {
                    foreach (var testAction in _testActions)
                    {
                        if (testAction.IsComplete && !waitList.Contains(testAction))
                            waitList.Add(testAction);
                    }
                }
            }
        }

        private void Main()
        {
            Status = TestingThreadStatus.Started;

            // Loops until the thread is aborted; there is no other exit.
            while (true)
            {
                lock (_testActions)
                {
                    // Actions added while the lock is held wait for the next pass; each runs at
                    // most once. An action that throws keeps its exception and still completes.
                    for (var i = 0; i < _testActions.Count; i++)
                    {
                        if (!_testActions[i].IsComplete)
                        {
                            try
                            {
                                _testActions[i].Do();
                            }
                            catch (Exception e)
                            {
                                _testActions[i].Exception = e;
                            }
                            _testActions[i].IsComplete = true;
                        }
                    }
                }

                Thread.Sleep(10);
            }
        }
    }
}
