/*
 * Sends the control's requests to the biometric engine, maps the engine's reply message numbers
 * back to action codes, and adds and removes the registry entries that let the control be hosted
 * through COM. DoProcess first probes the engine's named mapping. When the mapping is absent, and
 * the request is neither a cancel nor the stop of active identification, it launches the engine
 * from the install folder named in the registry. It then packs the action with the control's
 * window handle, and the registration number, into two global atoms and broadcasts them with the
 * given message number. PropertyChangeEventArgs and its subclasses carry a property name and a
 * Result to the control's events.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;
using Microsoft.Win32;
using SOLNOTO.BioPlugIn;

namespace SOLNOTO.BioPlugIn
{
    public class ProcessOperaton
    {
        /// <summary>
        /// Every exception, whether from the registry read or from the native calls, reaches the
        /// caller unchanged.
        /// </summary>
        public static void DoProcess(BioPlugInControl bpcThis, int S_OK, string m_action, string registrationNo, String errorMessage, int HWND_BROADCAST, uint uidSentMessage)
        {
            try
            {
                Microsoft.Win32.RegistryKey key;

                IntPtr hIdentifyMWnd = IntPtr.Zero;
                string strRegData = string.Empty;

                //Assign value to hEngineMapping to get the handle.
                IntPtr hEngineMapping = ImportedDLL.OpenFileMapping(AppConstants.FILE_MAP_READ, false, AppConstants.EngineMappingName);

                // The engine is never started for IS with -1 (StopActiveIdentification) or for CE
                // (CancelRegistrationRequest). For example, IS with number 7 passes this check,
                // but IS with -1 does not.
                if (m_action != "IS" || registrationNo != "-1")
                {
                    if ((m_action == "CE") != true)
                    {
                        // A zero handle means the mapping could not be opened, and that is taken
                        // here to mean the engine is not running.
                        if (hEngineMapping == IntPtr.Zero)
                        {
                            //Start the client
                            String sClientInstallDir;
                            StartUpInfo si = new StartUpInfo();
                            ProcessInformation pi = new ProcessInformation();

                            // Win32 reads cb to learn the structure's size, so it must be set
                            // before the call.
                            si.cb = Marshal.SizeOf(si);
                            si.dwFlags = 0x00000001;
                            si.wShowWindow = 6;


                            // If the subkey or the ClientInstallDir value is missing, a null is
                            // dereferenced on the next line and the exception reaches the caller.
                            key = Registry.LocalMachine.OpenSubKey(AppConstants.LocalMachineSubkey);

                            sClientInstallDir = key.GetValue("ClientInstallDir").ToString();
                            key.Close();
                            // The executable name is appended with no separator, so
                            // ClientInstallDir must end with one. A folder value ending in a
                            // backslash yields the path of the executable in that folder.
                            String sapp = sClientInstallDir;
                            sapp += ("SolnotoPlugIn.exe");

                            // The call passes no command line, no inherited handles and no
                            // creation flags. A null current directory makes the new process use
                            // the caller's directory.
                            bool ret = ImportedDLL.CreateProcess(sapp, null, IntPtr.Zero, IntPtr.Zero, false, 0, IntPtr.Zero,
                  null, ref si, out pi);

                            // On failure only a message box is shown, and the request below is
                            // still broadcast.
                            if (ret == false)
                            {
                                MessageBox.Show("Failed to start the Biometric engine.\nPlease check with your system administrator.",
                                "Starting Biometric Client.", MessageBoxButtons.OK);
                            }
                            else
                            {
                                // The process and thread handles are not needed after the launch,
                                // so they are closed at once. Closing them does not stop the
                                // engine.
                                ImportedDLL.CloseHandle(pi.hProcess);
                                ImportedDLL.CloseHandle(pi.hThread);
                                MessageBox.Show("Biometric engine is being started.\nPlease click on the \"OK\" button to proceed.",
                                    "Starting Biometric Client.", MessageBoxButtons.OK);
                            }
                        }
                        else
                        {
                            // The mapping was opened only to test for the engine, so its handle is
                            // released straight away.
                            ImportedDLL.CloseHandle(hEngineMapping);
                        }
                    }
                }


                //Handle pointer
                hIdentifyMWnd = bpcThis.Handle;

                // The registration number travels as its own atom in lParam.
                IntPtr atom = ImportedDLL.GlobalAddAtom(registrationNo);
                strRegData = m_action;
                strRegData += "[>REQID<]";//Delimiter
                // For example, action V and handle 4660 give "V[>REQID<]4660". This string goes as
                // an atom in wParam, carrying the control's window handle to the receiver.
                strRegData += hIdentifyMWnd.ToInt64().ToString();

                IntPtr strAtom = ImportedDLL.GlobalAddAtom(strRegData);
                errorMessage = "";

                ImportedDLL.SendNotifyMessage((IntPtr)HWND_BROADCAST, uidSentMessage, strAtom, atom);

            }
            catch
            {
                throw;

            }
        }

        /// <summary>
        /// Maps a reply message number to its action code; numbers not listed, and the numbers
        /// 33799 to 33802 that are mapped to "", both yield "", so callers cannot tell them apart.
        /// </summary>
        public static string GetActionFromMessage( ref Message m)
        {
            // The table is rebuilt on each call. Lookup uses m.Msg alone, so wParam and lParam
            // play no part.
            Dictionary<int, string> msgToAction = new Dictionary<int, string>();

            msgToAction.Add(33788, "E");
            msgToAction.Add(33789, "I");
            msgToAction.Add(33790, "V");
            msgToAction.Add(33791, "C");
            msgToAction.Add(33792, "D");
            msgToAction.Add(33793, "SS");
            msgToAction.Add(33795, "RSN");
            msgToAction.Add(33796, "CNFN");

            msgToAction.Add(33797, "CHKID");
            msgToAction.Add(33798, "CACHE");
            msgToAction.Add(33799, "");
            msgToAction.Add(33800, "");
            msgToAction.Add(33801, "");
            msgToAction.Add(33802, "");

            if (msgToAction.ContainsKey(m.Msg))
            {
                return msgToAction[m.Msg];
            }

            return "";
            
        }

        /// <summary>
        /// Called during COM registration with the class's key under HKEY_CLASSES_ROOT.
        /// ProcessOperatonTests passes "HKEY_CLASSES_ROOT\CLSID\{...}".
        /// </summary>
        [ComRegisterFunction()]
        public static void RegisterClass(string key)
        {
            // Strip HKEY_CLASSES_ROOT\ off of the incoming key as this is asumed by the register function.
            try
            {
                StringBuilder sKey = new StringBuilder(key);
                sKey.Replace(@"HKEY_CLASSES_ROOT\", "");

            // Open the key and ad a Control SubKey.
                RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(sKey.ToString(), true);
                // CreateSubKey also opens an existing Control key, so registering twice does not
                // fail at this step.
                RegistryKey regSubKey = regKey.CreateSubKey("Control");
                regSubKey.Close();

            // Open the InProcServer32 SubKey and Add the Codebase as an incoming value.
                RegistryKey regSubKey2 = regKey.OpenSubKey("InprocServer32", true);
                // InprocServer32 is opened, not created, so it must already exist. If it is
                // absent, the null dereference is caught below and only shown in a message box.
                regSubKey2.SetValue("CodeBase", Assembly.GetExecutingAssembly().CodeBase);
                regSubKey2.Close();
                regKey.Close();
            }
            catch(Exception e)
            {
                // Failures are shown in a message box and not rethrown, so the caller sees no
                // exception.
                MessageBox.Show(e.Message);
            }


        }

        [ComUnregisterFunction()]
        public static void UnregisterClass(string key )
        {
            // Strip HKEY_CLASSES_ROOT\ off of the incoming key as this is asumed by the unregister function.

            try
            {
                StringBuilder sKey = new StringBuilder(key);
                sKey.Replace(@"HKEY_CLASSES_ROOT\", "");

            // Open HKCR\CLSID\{}\Control and remove the SubKey.
                RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(sKey.ToString(), true);
                // Passing false lets unregistering run even when Control was never added.
                regKey.DeleteSubKey("Control", false);

            // Open HKCR\CLSID\{}\InProcServer32, which had the registry value "CodeBase" added to it,
            // and delete that registry value.
                RegistryKey regSubKey = regKey.OpenSubKey("InprocServer32", true);
                if (regSubKey != null)
                {
                    // Passing false does the same for a CodeBase value that is already gone.
                    regSubKey.DeleteValue("CodeBase", false);
                    regSubKey.Close();
                }
                regKey.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }


        }

    }
    /// <summary>
    /// Result is the value that Program prints after each event name, for example "OK|1001" in
    /// "OnRegistration: OK|1001". Both properties can be set only from within this assembly.
    /// </summary>
    public class PropertyChangeEventArgs : EventArgs
    {
        public PropertyChangeEventArgs(string propertyName, Object newValue)
        {
            this.PropertyName = propertyName;
            this.Result = newValue;
        }

        public string PropertyName
        { get; internal set; }

        public object Result
        { get; internal set; }
    }

    public class OnScanEventArgs : PropertyChangeEventArgs
    {
        public OnScanEventArgs(string propertyName, Object newValue) :
            base(propertyName, newValue) { }
    }

    public class OnVerificationEventArgs : PropertyChangeEventArgs
    {
        public OnVerificationEventArgs(string propertyName, Object newValue) :
            base(propertyName, newValue) { }
    }
}
