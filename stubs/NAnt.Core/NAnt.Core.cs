// Stand-in for NAnt's NAnt.Core.dll, which no registry here serves: just the members that the tasks call.
using System;

namespace NAnt.Core
{
    public enum Level
    {
        Warning
    }

    public abstract class Task
    {
        public void Execute()
        {
            ExecuteTask();
        }

        protected abstract void ExecuteTask();

        /// <summary>
        /// Prints each message whatever its level; NAnt instead passes it to the build's loggers.
        /// </summary>
        public void Log(Level messageLevel, string message)
        {
            Console.WriteLine(message);
        }
    }
}

namespace NAnt.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TaskNameAttribute : Attribute
    {
        public TaskNameAttribute(string name)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class TaskAttributeAttribute : Attribute
    {
        public TaskAttributeAttribute(string name)
        {
        }

        public bool Required { get; set; }
    }
}
