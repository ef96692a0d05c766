// Stand-in for Evernote's command-line utility ENScript.exe, which can't be had. Only the command the engine's
// Evernote scan runs (EverNoteScanner) is served:
//   ENScript exportNotes /q <query> /f <file>
// It writes to <file> the notes of the stand-in notebook, the folder "Evernote Notebook" in the user's local
// application data (%LOCALAPPDATA% on Windows, ~/.local/share under Mono): one text file (*.txt) a note, the title
// from the file name, the content from the text, the created and updated dates from the file. The export holds only
// what the scan reads: <note> elements with <title>, <content>, <created> and <updated> (yyyyMMddTHHmmssZ, UTC).
// The query keeps the notes whose title or text holds every word of it (after "any:": any word); "any:" alone keeps
// every note. Exit code 0 when written, 1 on a wrong command line.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace ENScriptStandIn
{
    public static class ENScript
    {
        public static readonly string NotebookPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evernote Notebook");

        public static int Main(string[] args)
        {
            int q = Array.IndexOf(args, "/q"), f = Array.IndexOf(args, "/f");
            if (args.Length == 0 || args[0] != "exportNotes" || q < 0 || q + 1 >= args.Length || f < 0 || f + 1 >= args.Length)
            {
                Console.Error.WriteLine("usage: ENScript exportNotes /q <query> /f <file>");
                return 1;
            }
            string query = args[q + 1];
            bool any = query.StartsWith("any:", StringComparison.OrdinalIgnoreCase);
            string[] words = (any ? query.Substring(4) : query).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            XmlWriterSettings settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (XmlWriter writer = XmlWriter.Create(args[f + 1], settings))
            {
                writer.WriteStartElement("en-export");
                string[] notes = Directory.Exists(NotebookPath) ? Directory.GetFiles(NotebookPath, "*.txt") : new string[0];
                foreach (string note in notes.OrderBy(n => n, StringComparer.Ordinal))
                {
                    string title = Path.GetFileNameWithoutExtension(note), text = File.ReadAllText(note);
                    Func<string, bool> holds = w => (title + " " + text).IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0;
                    if (words.Length > 0 && !(any ? words.Any(holds) : words.All(holds)))
                        continue;
                    writer.WriteStartElement("note");
                    writer.WriteElementString("title", title);
                    writer.WriteElementString("content", text);
                    writer.WriteElementString("created", File.GetCreationTimeUtc(note).ToString("yyyyMMdd'T'HHmmss'Z'"));
                    writer.WriteElementString("updated", File.GetLastWriteTimeUtc(note).ToString("yyyyMMdd'T'HHmmss'Z'"));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            return 0;
        }
    }
}
