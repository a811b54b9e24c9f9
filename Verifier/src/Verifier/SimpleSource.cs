/*
 * Configures a TextSource whose four files (source emails, good, bad and log) live in a Simple
 * folder under Folders.Data. The constructor creates the folder and writes any missing file as
 * empty, so later reads and appends find every file present.
 */
using System;
using System.IO;
using Common;

namespace Verifier
{
    public class SimpleSource : TextSource
    {
        public SimpleSource()
        {
            string tempfolder = Folders.Data + "\\Simple";
            if(!Directory.Exists(tempfolder))
            {
                Directory.CreateDirectory(tempfolder);
            }

            this.FileNameSource = Folders.Data + "\\Simple\\Emails.txt";
            this.FileNameGood = Folders.Data + "\\Simple\\Good.txt";
            this.FileNameBad = Folders.Data + "\\Simple\\Bad.txt";
            this.FileNameLog = Folders.Data + "\\Simple\\Log.txt";

            // Only missing files are created. Existing files keep their content, so earlier lists
            // and results survive a restart.
            if(!File.Exists(FileNameSource))
            {
                TextFile.SaveToFile(FileNameSource, String.Empty);
            }
            if(!File.Exists(FileNameGood))
            {
                TextFile.SaveToFile(FileNameGood, String.Empty);
            }
            if(!File.Exists(FileNameBad))
            {
                TextFile.SaveToFile(FileNameBad, String.Empty);
            }
            if(!File.Exists(FileNameLog))
            {
                TextFile.SaveToFile(FileNameLog, String.Empty);
            }
        }
    }
}
