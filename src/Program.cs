/*
 * Starts the application and routes database opens through retry loops. Main shows a splash
 * screen, initializes the shared Workspace from a registry key under LocalMachine and the
 * executable's path, shows at most one registration prompt, and picks a file to open. It then
 * builds the StartupForm, closes the splash and runs the message loop on that form. OpenFile and
 * OpenMain repeat an open until it succeeds or the user gives up, offering a repair after an
 * integrity failure and asking for a password after a rejected one. OpenFile returns the
 * PageDatabase, while OpenMain opens it through Workspace and then shows a MainForm.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;
using RenriLix.Data;

namespace RenriLix
{
    static class Program
    {
        /// The main entry point for the application.
        [STAThread]
        static void Main(string[] Args)
        {
            // Splash Screen
            SplashScreenForm splashScreen = new SplashScreenForm();
            // Each pass pumps pending window messages and sleeps 2 ms, so over 100 passes the
            // splash gets roughly 200 ms plus message time to paint before the startup work below
            // runs on this thread.
            splashScreen.Show();
            for (int i = 0; i < 100; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(2);
            }

            // Prepare relevant information
            string AppPath = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
            // CreateSubKey opens the key and creates it if it is absent.
            RegistryKey RootKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Virtual Cytadex\\RenriLix");

            // Initialize the global workspace object
            Workspace.Init(RootKey, AppPath);

            // First warn about evaluation expiring or having expired
            if (Workspace.RegistrationStatus == RegistrationStatusEnum.Reader && !Workspace.WarnedEvaluationExpired)
            {
                // Offer opportunity to register
                if (MessageBox.Show("The evaluation period for RenriLix has ended.  RenriLix will work as a reader only.  To register, go to the About box and click Register.  Do you wish to register now?", "Evaluation ended.  Register now?", 
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    RegistrationDlg dlg = new RegistrationDlg(Workspace);
                    dlg.ShowDialog();
                }
                // The three checks form an else-if chain, so at most one prompt appears per start:
                // the expired-reader notice first, then the ending notice, then the first-time
                // offer. The flag is set whatever the answer, so this notice does not appear again
                // while the workspace keeps the flag set.
                Workspace.WarnedEvaluationExpired = true;
            }
            else if (Workspace.RegistrationStatus == RegistrationStatusEnum.Unregistered && Workspace.EvaluationDaysLeft <= 5 && !Workspace.WarnedEvaluationExpiring)
            {
                // Inform users evaluation expiring
                if (MessageBox.Show("The evaluation period for RenriLix will end shortly.  If you choose not to register, RenriLix will thereafter work as a reader only and not allow you to change data.  Do you want to register?",
                    "Evaluation ending.  Register now?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    RegistrationDlg dlg = new RegistrationDlg(Workspace);
                    dlg.ShowDialog();
                }
                // Five or fewer days left triggers this notice: 5 shows it, while 6 falls through
                // to the next check.
                Workspace.WarnedEvaluationExpiring = true;
            } 
            else if (Workspace.RegistrationStatus == RegistrationStatusEnum.Unregistered && !Workspace.OfferedToLetRegister)
            {
                // Offer opportunity to register in eval period
                if (MessageBox.Show("Would you like to register RenriLix?  If not, you will have a period of 25 days to evaluate it with full functionality after which it will function as a Reader only.", "Would you like to Register now?", 
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    RegistrationDlg dlg = new RegistrationDlg(Workspace);
                    dlg.ShowDialog();
                }
                // Reached only by unregistered users with more than 5 days left or already warned
                // of the ending; answering No still sets the flag.
                Workspace.OfferedToLetRegister = true;
            }

            // Startup actions
            string Filename = null;
            // A file named on the command line wins over the remembered last file; with neither,
            // Filename stays null and StartupForm receives null.
            if (Args != null && Args.Length > 0)
            {
                Filename = Args[0];
            }
            else if (Workspace.AutomaticallyOpenLastFile)
            {
                Filename = Workspace.LastFileOpened;
            }
            // The startup form is built while the splash is still up, so its construction happens
            // behind the splash.
            StartupForm startupForm = new StartupForm(Workspace, Filename);

            // Close splash screen
            for (int i = 0; i < 100; i++)
            {
                // A second round of about 200 ms of message pumping runs before the splash is
                // hidden.
                Application.DoEvents();
                System.Threading.Thread.Sleep(2);
            }
            if (splashScreen != null)
            {
                splashScreen.Hide();
                splashScreen.Dispose();
                splashScreen = null;
            }

            // Start the application
            Application.Run(startupForm);
        }

        private static void Main_Closed(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The single application workspace, created when Program's static fields are initialized,
        /// before Main first uses it; both open methods below work through it.
        /// </summary>
        public static readonly AppWorkspace Workspace = new AppWorkspace(false);

        /// <summary>
        /// Forces an immediate garbage collection of all generations.
        /// </summary>
        public static void CheckMemory()
        {
            GC.Collect();
        }

        /// <summary>
        /// Opens Filename as a standalone PageDatabase and returns it, or returns null when the
        /// user declines a prompt or an exception occurs. Password starts as DefaultPassword.
        /// AllowStartupActions is switched off after a failed repair the user chooses to ignore, or
        /// after any rejected password, so those actions run only on an open that needed neither.
        /// </summary>
        public static PageDatabase OpenFile(string Filename, bool AllowStartupActions, string DefaultPassword)
        {
            PageDatabase DB = null;
            try
            {
                GetPasswordDlg dlg = null;
                bool Opened = false;
                string Password = DefaultPassword;
                // Each pass retries the open with the current password and startup flag; a case
                // that neither sets Opened nor returns sends control round again.
                while (!Opened)
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    switch(PageDatabase.OpenAndInitDatabase(Workspace, Filename, Password, AllowStartupActions, out DB))
                    {
                        case OpenDatabaseResult.Success:
                            Opened = true;
                            break;
                        case OpenDatabaseResult.FailedVerify:
                            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                            // The integrity question defaults to Yes (Button1), while the later
                            // open-anyway questions default to No (Button2).
                            if (MessageBox.Show("The file you are opening shows a data integrity problem.  Do you wish to attempt to correct it?", "Possible data problem", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                            {
                                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                                // Repair runs on the database object the failed open handed back
                                // through DB; if it returns normally, the loop simply tries the
                                // open again.
                                try
                                {
                                    // Try to repair
                                    DB.Repair();
                                }
                                catch
                                {
                                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                                    if (MessageBox.Show("The database repair appears to have failed.  Do you still want to attempt to open the file?", "Data problem", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                                    {
                                        return null;
                                    }
                                    else
                                    {
                                        // Choosing to open anyway after a failed repair retries
                                        // the open with startup actions off.
                                        AllowStartupActions = false;
                                    }
                                }
                            }
                            else
                            {
                                return null;
                            }
                            break;
                        // This result comes back from the open itself, so nothing is repaired
                        // here; the user can only open anyway without startup actions or give up.
                        case OpenDatabaseResult.FailedRepair:
                            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                            if (MessageBox.Show("There was an attempt to fix a possible data integity problem and the repair appears to have failed.  Do you still want to attempt to open the file?", "Data problem", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                            {
                                return null;
                            }
                            else
                            {
                                AllowStartupActions = false;
                            }
                            break;
                        case OpenDatabaseResult.BadPassword:
                            // The password dialog is created on the first rejection and reused for
                            // every later retry within this call.
                            if (dlg == null)
                            {
                                dlg = new GetPasswordDlg();
                                dlg.RequireConfirmation = false;
                                dlg.Password = "";
                            }
                            // Until we get the password right we won't allow startup actions
                            AllowStartupActions = false;
                            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                            // Cancel returns null, while OK retries with the typed password: the
                            // first attempt uses DefaultPassword, then each entry in turn until
                            // one is accepted or the user cancels.
                            if (dlg.ShowDialog() != DialogResult.OK)
                            {
                                return null;
                            }
                            Password = dlg.Password;
                            break;
                    }
                }
                return DB;
            }
            catch (Exception ex)
            {
                // An exception escaping the loop disposes whatever database DB holds at that
                // moment, shows its message and returns null; finally resets the cursor on every
                // exit, including the returns inside the loop.
                if (DB != null) {
                    DB.Dispose();
                }
                DB = null;
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                MessageBox.Show(ex.Message, "Error");
                return null;
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Runs the same retry loop as OpenFile, but opens through Workspace.OpenDatabase, starting
        /// with an empty password and startup actions on, and repairs through
        /// Workspace.RepairDatabase by file name. On success a new MainForm is built on the
        /// workspace, shown and returned; null means the user gave up or an exception was reported.
        /// </summary>
        public static MainForm OpenMain(string Filename)
        {
            // Initial values
            MainForm main = null;
            // All open/create File paths should go through this code
            try
            {
                GetPasswordDlg dlg = null;
                bool Opened = false;
                string Password = "";
                // Cleared after a failed repair the user chooses to ignore, or after any rejected
                // password, and never set back during this call.
                bool DoStartupActions = true;
                // Try to open an existing file
                while (!Opened)
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    switch (Workspace.OpenDatabase(Filename, Password, DoStartupActions))
                    {
                        case OpenDatabaseResult.Success:
                            Opened = true;
                            break;
                        case OpenDatabaseResult.FailedVerify:
                            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                            if (MessageBox.Show("The file you are opening shows a data integrity problem.  Do you wish to attempt to correct it?", "Possible data problem", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                            {
                                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                                try
                                {
                                    // When the repair returns normally, the loop reopens with the
                                    // same password and startup setting.
                                    Workspace.RepairDatabase(Filename);
                                }
                                catch
                                {
                                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                                    if (MessageBox.Show("The database repair appears to have failed.  Do you still want to attempt to open the file?", "Data problem", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                                    {
                                        return null;
                                    }
                                    else
                                    {
                                        DoStartupActions = false;
                                    }
                                }
                            }
                            else
                            {
                                return null;
                            }
                            break;
                        case OpenDatabaseResult.FailedRepair:
                            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                            if (MessageBox.Show("There was an attempt to fix a possible data integity problem and the repair appears to have failed.  Do you still want to attempt to open the file?", "Data problem", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                            {
                                return null;
                            }
                            else
                            {
                                DoStartupActions = false;
                            }
                            break;
                        case OpenDatabaseResult.BadPassword:
                            if (dlg == null)
                            {
                                dlg = new GetPasswordDlg();
                                dlg.RequireConfirmation = false;
                                dlg.Password = "";
                            }
                            // Until we get the password right we won't allow startup actions
                            DoStartupActions = false;
                            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                            if (dlg.ShowDialog() != DialogResult.OK)
                            {
                                return null;
                            }
                            Password = dlg.Password;
                            break;
                    }
                }
                // Switch the main form to use the new database
                main = new MainForm(Workspace);
                // The form is built only once the open has succeeded; an exception from Show or
                // the collection below lands in the catch.
                main.Show();
                GC.Collect();
                return main;
            }
            catch (Exception ex)
            {
                // main is non-null here only when the exception came from Show or GC.Collect after
                // construction, and that form is disposed.
                if (main != null)
                {
                    main.Dispose();
                }
                main = null;
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                MessageBox.Show(ex.Message, "Error");
                return null;
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

    }
}
