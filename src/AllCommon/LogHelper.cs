namespace AllCommon
{
    using System;
    using System.IO;
    using System.Text;

    public static class LogHelper
    {
        private static readonly object locker = new object();

        public static void WriteLog(Type t, string msg)
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(LogHelper).Assembly.Location), "log.txt");
            // The lock serializes appends from the form and every client thread, so lines from one
            // process never interleave.
            lock (locker)
            {
                File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + t.FullName + " " + msg + Environment.NewLine, Encoding.UTF8);
            }
        }
    }
}
