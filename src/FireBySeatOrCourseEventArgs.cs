/*
 * Event arguments that carry a single flag, set once by the constructor and readable but not
 * writable by handlers.
 */
using System;

namespace Elmetor.Ops
{
    public class FireBySeatOrCourseEventArgs : EventArgs
    {
        public FireBySeatOrCourseEventArgs(bool isFireBySeatOrCourse)
        {
            IsFireBySeatOrCourse = isFireBySeatOrCourse;
        }

        public bool IsFireBySeatOrCourse { get; private set; }
    }
}
