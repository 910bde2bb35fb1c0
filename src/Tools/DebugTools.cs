/*
 * Appends debug text to a file in the working directory from background tasks, so callers do not
 * wait on file I/O. WriteLine prefixes the local long time in square brackets with no following
 * space, and Write appends the text unchanged. Each call takes a shared lock, opens the file in
 * append mode, writes, flushes and closes it again.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace NORRILIA.Tools
{
    class DebugTools
    {
        private static readonly Lazy<DebugTools> Lazy = new Lazy<DebugTools>();
        private readonly StreamWriter _sw;
        /// <summary>
        /// Static, so both methods and every task serialize on the same lock.
        /// </summary>
        private static readonly object _lock = new object();

        private static DebugTools Instance
        {
            get { return Lazy.Value; }
        }

        public static void WriteLine(object line)
        {
            // Concurrent tasks run in no set order, so lines may be written out of order; the lock
            // keeps them from colliding on opening the file.
            Task.Factory.StartNew(() =>
            {
                Instance.PrivateWriteLn(line);
            });
            
        }
        public static void Write(object line)
        {
            // Like WriteLine, runs on a pool task with no ordering guarantee against other calls.
            Task.Factory.StartNew(() =>
            {
                Instance.PrivateWrite(line);
            });

        }

        private void PrivateWriteLn(object line)
        {
            // FileMode.Append creates the file if it does not exist and places writes at its end.
            lock (_lock)
            using (StreamWriter fs = new StreamWriter(new FileStream("MP007SpyData.txt", FileMode.Append)))
            {
                // The result has the form "[time]text", with the object's ToString output directly
                // after the bracket.
                fs.WriteLine("[" + DateTime.Now.ToLongTimeString() + "]" + line);
                fs.Flush();
            }
                
            

        }
        private void PrivateWrite(object line)
        {
            lock (_lock)
            using (StreamWriter fs = new StreamWriter(new FileStream("MP007SpyData.txt", FileMode.Append)))
            {
                fs.Write(line);
                fs.Flush();
            }
        }
    }
}
