/*
 * Fills itself at construction with sample file-transfer entries that cover not-started, part-done
 * and completed states, for use in tests.
 */
using System.Collections.Generic;

namespace Syriren.V2v.AccessPeer
{
    // just for test
    public class TestFiles : List<FileTransInfo>
    {
        public TestFiles()
            : base()
        {
            // The in-progress case is started at progress 50, with IsCompleted left at
            // FileTransInfo's default.
            FileTransInfo fi = new FileTransInfo("c:\\readme.txt");
            fi.progress = 50;
            fi.IsStarted = true;

            FileTransInfo fi2 = new FileTransInfo("d:\\test");
            fi2.progress = 0;
            fi2.IsStarted = false;

            FileTransInfo fi3 = new FileTransInfo("e:\\hello.exe");
            fi3.progress = 100;
            fi3.IsStarted = true;
            fi3.IsCompleted = true;

            FileTransInfo fi4 = new FileTransInfo("c:\\program file\\Microsoft Internet\\Microsoft Silverlight");
            fi4.progress = 100;
            fi4.IsStarted = true;
            fi4.IsCompleted = true;

            this.Add(fi);
            // The same fi object goes in twice, so Count is 5 with four distinct objects, and
            // changing either slot changes both.
            this.Add(fi);
            this.Add(fi2);
            this.Add(fi3);
            this.Add(fi4);
        }
         
    }
}
