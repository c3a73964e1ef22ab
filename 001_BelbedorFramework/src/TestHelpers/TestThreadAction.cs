/*
 * Holds one test step, either a void delegate or one returning a value, that TestingThread runs
 * once on its worker thread and then marks complete, keeping any exception the step threw.
 */
using System;

namespace Belbedor.Framework.TestHelpers
{
    public delegate void TestThreadActionDelegate();
    public delegate object TestThreadActionReturnDelegate();

    public class TestThreadAction
    {
        TestThreadActionDelegate _actionDelegate;
        TestThreadActionReturnDelegate _actionReturnDelegate;

        public TestThreadAction(TestThreadActionDelegate actionDelegate)
        {
            _actionDelegate = actionDelegate;
            IsComplete = false;
        }

        public TestThreadAction(TestThreadActionReturnDelegate actionDelegate)
        {
            _actionReturnDelegate = actionDelegate;
            IsComplete = false;
        }

        public bool IsComplete { get; set; }
        public object Result { get; private set; }
        public Exception Exception { get; set; }

        public void Do()
        {
            // Do never sets IsComplete itself; the once-only guard works because
            // TestingThread.Main sets it after each run.
            if (!IsComplete)
            {
                // Each constructor sets just one delegate, so the other stays null and the null
                // check picks the branch.
                if (_actionDelegate != null)
                    _actionDelegate();
                else
                    Result = _actionReturnDelegate();
            }
            else
            {
                throw new Exception("Action can only be run once.");
            }
        }
    }
}
