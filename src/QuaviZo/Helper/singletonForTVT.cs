using System;
using System.IO;
using QuaviZo.sources;

namespace QuaviZo.Helper {
    /// <summary>
    /// Process-wide state behind helper's constructor: loaded once, under _syncLock, by the
    /// first helper of the process (init true afterwards).
    /// </summary>
    public class singletonForTVT {
        private static singletonForTVT instance = null;
        public static readonly object _syncLock = new object();
        public bool init = false;
        public TVTOptions myTVTOptions = null;
        public masterTVTClass TVT = null;
        public string TVToolsDir = "";
        public string VideosDir = "";
        public logFile log = new logFile();

        public static singletonForTVT Instance {
            get {
                lock (_syncLock) {
                    if (instance == null) instance = new singletonForTVT();
                    return instance;
                }
            }
        }

        /// <summary>
        /// Debug log shared by the helpers: one timestamped line per call, appended to the file.
        /// </summary>
        public class logFile {
            public void WriteLine(string filename, string mes) {
                lock (this) {
                    using (StreamWriter sw = File.AppendText(filename)) {
                        sw.WriteLine(DateTime.Now.ToString() + ":" + mes);
                    }
                }
            }
        }
    }
}
