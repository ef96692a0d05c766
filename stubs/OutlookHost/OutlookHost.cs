// Example host, a stand-in for Outlook loading a VSTO add-in (Outlook can't be had here): it builds a stand-in
// Outlook holding a few mails, contacts, tasks, notes and an appointment, loads OutlookAddIn.dll from beside it,
// creates its ThisAddIn and starts it through the VSTO entry point; at its start it writes, in Mono's registry, the keys
// that an Outlook installation and the add-in's installation leave, which the program's start reads.
// Run: MONO_IOMAP=all mono bin/Release/OutlookHost.exe (beside ./run.sh); it runs in an application domain whose configuration is OutlookAddIn.dll.config, as VSTO does.
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookStandIn
{
    public class OutlookHost : IServiceProvider
    {
        public OutlookHost()
        {
            Application = new Outlook.Application("Ann User", "ann@example.com");
            Factory = new OutlookFactory();
            AddSampleItems();
        }

        public Outlook.Application Application { get; private set; }

        public OutlookFactory Factory { get; private set; }

        /// <summary>
        /// The add-in's ThisAddIn once started.
        /// </summary>
        public object AddIn { get; private set; }

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(Outlook.Application) ? Application : null;
        }

        /// <summary>
        /// Loads the add-in assembly, creates its start-up class (the one marked StartupObject) and starts it.
        /// </summary>
        public void Start(string addInPath)
        {
            WriteInstallationKeys(addInPath);
            Assembly addInAssembly = Assembly.LoadFrom(addInPath);
            foreach (Type t in addInAssembly.GetTypes())
            {
                if (t.IsDefined(typeof(StartupObjectAttribute), false))
                {
                    AddIn = Activator.CreateInstance(t, new object[] { Factory, this });
                    break;
                }
            }
            IEntryPoint entryPoint = (IEntryPoint)AddIn;
            entryPoint.Initialize(this);
            entryPoint.InitializeDataBindings();
            entryPoint.FinishInitialization();
        }

        /// <summary>
        /// Outlook's InstallRoot (machine-wide, as Outlook's set-up writes it; only root may write Mono's machine store)
        /// and the add-in's entry under Outlook's Addins for this user (as the add-in's set-up writes it).
        /// </summary>
        private static void WriteInstallationKeys(string addInPath)
        {
            try
            {
                using (RegistryKey installRoot = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Office\14.0\Outlook\InstallRoot"))
                {
                    installRoot.SetValue("Path", Path.GetDirectoryName(addInPath) + Path.DirectorySeparatorChar);
                }
            }
            catch (UnauthorizedAccessException)
            {
                Console.WriteLine("Outlook's machine keys were not written (not root): the program will not find Outlook.");
            }
            using (RegistryKey addIn = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Office\Outlook\Addins\DorneRix.Ralvotro.OutlookAddIn"))
            {
                addIn.SetValue("FriendlyName", "Ralvotro");
                addIn.SetValue("LoadBehavior", 3);
                addIn.SetValue("Manifest", new Uri(addInPath).AbsoluteUri + "|vstolocal");
            }
        }

        /// <summary>
        /// The add-in's ribbon control with this name, e.g. "txtSearch" or "btnSearch".
        /// </summary>
        public RibbonComponent RibbonControl(string name)
        {
            foreach (RibbonBase ribbon in Factory.GetRibbonFactory().Ribbons)
            {
                RibbonComponent control = ribbon.FindControl(name);
                if (control != null)
                {
                    return control;
                }
            }
            return null;
        }

        /// <summary>
        /// Closes Outlook: raises Quit, then shuts the add-in down.
        /// </summary>
        public void Quit()
        {
            Application.Quit();
            ((IEntryPoint)AddIn).OnShutdown();
        }

        public Outlook.MailItem NewMail(string senderName, string senderAddress, string subject, string body)
        {
            Outlook.MailItem mail = (Outlook.MailItem)Application.CreateItem(Outlook.OlItemType.olMailItem);
            mail.SenderName = senderName;
            mail.SenderEmailAddress = senderAddress;
            mail.To = "Ann User";
            mail.Subject = subject;
            mail.Body = body;
            return mail;
        }

        private void AddSampleItems()
        {
            Outlook.MAPIFolder inbox = Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox);
            inbox.AddItem(NewMail("Bob Miller", "bob@example.com", "Quarterly budget review", "Please review the quarterly budget figures before Friday.\r\nThe marketing spend is above plan."));
            inbox.AddItem(NewMail("Carol Jones", "carol@example.com", "Brochure print run", "The printer needs the final brochure artwork by Monday."));
            Outlook.MailItem sent = NewMail("Ann User", "ann@example.com", "Re: Quarterly budget review", "Thanks Bob, I will go through the budget figures tomorrow.");
            sent.To = "Bob Miller";
            Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail).AddItem(sent);

            Outlook.ContactItem bob = (Outlook.ContactItem)Application.CreateItem(Outlook.OlItemType.olContactItem);
            bob.FirstName = "Bob";
            bob.LastName = "Miller";
            bob.CompanyName = "Contoso";
            bob.Email1Address = "bob@example.com";
            bob.Save();
            Outlook.ContactItem carol = (Outlook.ContactItem)Application.CreateItem(Outlook.OlItemType.olContactItem);
            carol.FirstName = "Carol";
            carol.LastName = "Jones";
            carol.Email1Address = "carol@example.com";
            carol.Save();

            Outlook.TaskItem task = (Outlook.TaskItem)Application.CreateItem(Outlook.OlItemType.olTaskItem);
            task.Subject = "Prepare budget slides";
            task.Body = "Slides for the quarterly budget review.";
            task.Save();

            Outlook.NoteItem note = (Outlook.NoteItem)Application.CreateItem(Outlook.OlItemType.olNoteItem);
            note.Subject = "Printer phone number";
            note.Body = "Printer phone number 555 0100, ask for the brochure proofs.";
            note.Save();

            Outlook.AppointmentItem meeting = (Outlook.AppointmentItem)Application.CreateItem(Outlook.OlItemType.olAppointmentItem);
            meeting.Subject = "Budget meeting";
            meeting.Body = "Quarterly budget meeting with Bob.";
            meeting.Organizer = "Ann User";
            meeting.Save();
        }

        public static int Main(string[] args)
        {
            string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string addInPath = Path.Combine(dir, "OutlookAddIn.dll");
            if (AppDomain.CurrentDomain.IsDefaultAppDomain())
            {
                AppDomainSetup setup = new AppDomainSetup();
                setup.ApplicationBase = dir;
                setup.ConfigurationFile = addInPath + ".config";
                AppDomain addInDomain = AppDomain.CreateDomain("OutlookAddIn", null, setup);
                return addInDomain.ExecuteAssembly(Assembly.GetExecutingAssembly().Location, args);
            }
            OutlookHost host = new OutlookHost();
            host.Start(addInPath);
            Console.WriteLine("Outlook stand-in is running with the add-in. Press Enter to close it.");
            Console.ReadLine();
            host.Quit();
            return 0;
        }
    }
}
