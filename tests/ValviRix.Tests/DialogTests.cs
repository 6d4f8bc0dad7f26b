/*
 * Drives the program's Windows Forms dialogs in process, the way a person would, against a fresh
 * metabase copy in a temporary folder. Each test gets its own Machine through the field
 * initializer, whose constructor points IIS_METABASE and TEMP at that copy before any form is
 * built. Modal windows that a click opens are answered by the timer from Answer, which fills them
 * in and closes them so the click returns. Results are checked both on the form's controls and in
 * the metabase XML.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ValviRix.Tests
{
    /// <summary>
    /// The dialog as a person uses it, against the IIS stand-in.
    /// </summary>
    public class DialogTests
    {
        private readonly Machine machine = new Machine();

        // answers each modal window that opens over the given forms with the action, then closes it
        private static Timer Answer(System.Action<Form> action, params Form[] forms)
        {
            // A Windows Forms timer ticks on the UI thread's message loop, and a modal window's
            // own loop keeps it running, so it can act while PerformClick is blocked.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += (sender, e) =>
            {
                // The open forms are copied to a list first because closing a form changes
                // Application.OpenForms while it is being enumerated.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => !forms.Contains(f)).ToList())
                {
                    action(form);
                    form.Close();
                }
            };
            // The caller disposes the returned timer with using, which stops further ticks once
            // the blocking click has returned.
            timer.Start();
            return timer;
        }

        [Fact]
        public void TheDialogListsTheSitesAndDerivesThePhysicalFolder()
        {
            using (MainForm form = new MainForm())
            {
                form.SetVDirName("/Foo");
                form.Show();
                TextBox realFolder = Machine.Find<TextBox>(form, "txtRealFolder");
                ComboBox websites = Machine.Find<ComboBox>(form, "comboWebsite");

                Assert.Contains("IIS on \"localhost\" is version 7.5.", Machine.Find<TextBox>(form, "TextBoxMessages").Text);
                Assert.Equal(new[] { "  1 - Default Web Site", "  2 - Intranet" }, websites.Items.Cast<string>());
                // Machine rewrites the sample's /tmp/inetpub paths to Root/inetpub, and the folder
                // takes the name set above without its leading slash.
                Assert.Equal(Path.Combine(machine.Root, "inetpub/wwwroot/Foo"), realFolder.Text);

                // a name typed into the box, once the focus leaves it
                TextBox name = Machine.Find<TextBox>(form, "txtVDirName");
                form.ActiveControl = name;
                name.Text = "Bar";
                form.ActiveControl = realFolder;
                Assert.Equal(Path.Combine(machine.Root, "inetpub/wwwroot/Bar"), realFolder.Text);

                // Index 1 is the Intranet site, so the folder moves to that site's root while
                // keeping the name Bar.
                websites.SelectedIndex = 1;
                Assert.Equal(Path.Combine(machine.Root, "inetpub/intranet/Bar"), realFolder.Text);
            }
        }

        [Fact]
        public void NewAppPoolCreatesThePoolAndSelectsIt()
        {
            using (MainForm form = new MainForm())
            {
                form.Show();
                using (Answer(dialog =>
                {
                    Machine.Find<TextBox>(dialog, "txtAppPoolName").Text = "Pool9";
                    Machine.Find<Button>(dialog, "ButtonOK").PerformClick();
                }, form))
                {
                    // This click blocks on the new-pool dialog until the timer has typed Pool9,
                    // pressed OK and closed it.
                    Machine.Find<Button>(form, "buttonCreateAppPool").PerformClick();
                }

                // Exactly one Enable32BitAppOnWin64 entry with the value true is expected on the
                // new pool's key.
                Assert.Equal(new[] { "true" }, Machine.Values(machine.Key("W3SVC/AppPools/Pool9"), "Enable32BitAppOnWin64"));
                Assert.Equal("Pool9 (32-bit)", Machine.Find<ComboBox>(form, "ComboAppPool").SelectedItem.ToString());
            }
        }

        [Fact]
        public void NewAppPoolRefusesAnEmptyOrExistingName()
        {
            AppInfo.ServerName = "localhost";
            using (NewAppPoolForm dialog = new NewAppPoolForm(new AppPoolList("localhost")))
            {
                dialog.Show();
                TextBox name = Machine.Find<TextBox>(dialog, "txtAppPoolName");
                int messages = 0;
                // The dialog itself is excluded, so only the message boxes raised by refused names
                // are counted and closed.
                using (Answer(box => messages++, dialog))
                {
                    // A blank name and a case-changed spelling of the existing Classic32 pool
                    // should each be refused.
                    foreach (string refused in new[] { " ", "classic32" })
                    {
                        name.Text = refused;
                        Machine.Find<Button>(dialog, "ButtonOK").PerformClick();
                    }
                }

                Assert.Equal(2, messages);
                Assert.True(dialog.Visible);
                Assert.Empty(dialog.ListOfSelectedAppPoolNames);
                // The sample's three pools are unchanged, so neither refusal wrote to the
                // metabase.
                Assert.Equal(3, machine.Key("W3SVC/AppPools").Elements("Key").Count());
            }
        }
    }
}
