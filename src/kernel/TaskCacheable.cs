/*
 * Task that does its work once. After Complete has run, each later start completes straight away
 * instead of calling DoStartCache, which subclasses override and finish with Complete.
 */
using zaltanix.taskmanager;
using UnityEngine;

namespace zaltanix.kernel
{
    public class TaskCacheable : Task
    {
        protected bool alreadyCompleted = false;

        protected override void DoStart()
        {
            base.DoStart();
            if (alreadyCompleted)
            {
                base.Complete();
            }
            else
            {
                DoStartCache();
            }
        }

        protected virtual void DoStartCache() {}

        public override void Complete()
        {
            alreadyCompleted = true;
            base.Complete();
        }
    }
}
