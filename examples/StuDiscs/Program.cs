// Does NAnt's part for <stuDiscs kioskid="N"/>: NAnt, the host that loads the task, cannot be had here.
using System;
using Brarito.NAnt.StuDiscs.Tasks;

namespace StuDiscs
{
    public class Program
    {
        public static void Main(string[] args)
        {
            StuDiscsTask task = new StuDiscsTask();
            // Throws when no argument is given or it is not a whole number.
            task.KioskId = Convert.ToInt64(args[0]);
            task.Execute();
        }
    }
}
