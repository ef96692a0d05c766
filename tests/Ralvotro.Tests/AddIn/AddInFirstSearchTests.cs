// The add-in's first ribbon search after the program's start, and after a restart of the program while the
// add-in keeps running, reaches the program. A namespace of its own, so the add-in runs in a process of its own
// (test.sh) where no earlier call has made or failed its channel to the program.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Office.Tools.Ribbon;
using Ralvotro.Tests.AddIn;
using Xunit;

namespace Ralvotro.Tests.AddInFirstSearch
{
    public class AddInFirstSearchTests : IClassFixture<AddInFixture>
    {
        private readonly AddInFixture f;

        public AddInFirstSearchTests(AddInFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void RibbonSearchStartsTheProgramWithTheQueryThenSendsItToItAlsoAfterARestart()
        {
            var email = (RibbonCheckBox)f.Host.RibbonControl("chkEmail");
            if (!email.Checked) AddInTests.WithDialogsClosed(email.PerformClick);
            for (int start = 0; start < 2; start++)
            {
                // Entering the text searches, as committing it in Outlook's ribbon box does. Not running, the program is
                // started with the query (Ralvotro.exe beside the add-in).
                Assert.Empty(AddInTests.WithDialogsClosed(() => ((RibbonEditBox)f.Host.RibbonControl("txtSearch")).PerformTextChange("budget")));
                Process program = AddInTests.WaitForProgramStartedHere();
                Assert.NotNull(program);
                try
                {
                    Assert.Contains("/InitialSearch\0budget -email\0/NEWLOC", File.ReadAllText("/proc/" + program.Id + "/cmdline"));
                    // Running now, the program gets the query through its query service once that is up (its port listens
                    // and its window follows): the first search after each start reaches it.
                    Assert.True(SpinWait.SpinUntil(() => { try { new System.Net.Sockets.TcpClient("127.0.0.1", 8731).Close(); return true; } catch (System.Net.Sockets.SocketException) { Thread.Sleep(1000); return false; } }, TimeSpan.FromSeconds(120)));
                    Thread.Sleep(10000);
                    Assert.Empty(AddInTests.WithDialogsClosed(((RibbonButton)f.Host.RibbonControl("btnSearch")).PerformClick));
                }
                finally
                {
                    program.Kill();
                    program.WaitForExit();
                }
            }
        }
    }
}
