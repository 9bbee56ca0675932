/*
 * Drives the public jobs of BioPlugInControl through the Session base, using call strings in
 * Program's "Method arg ..." form and checking event lines in its "EventName: Result" form. Most
 * jobs pair a request, shown as an action code in OnScan, with a final result event. Jobs that
 * match or change an enrolled number call Enrol first. Other tests read private fields, the saved
 * image and the process's own mappings, or stop the engine to see it started again.
 */
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Xunit;

namespace SOLNOTO.BioPlugIn.Tests
{
    /// <summary>
    /// One test a job of the control, each through the control on a Form with the engine stand-in
    /// running.
    /// </summary>
    public class JobTests : Session
    {
        [Fact]
        public void Hosting_AsksTheEngineTypeAndKeepsItsDefaultImage()
        {
            // "GET 0" among the requests, together with the set flag, shows that the engine type
            // was asked for when the control was hosted. The FP default image stays shown.
            Assert.Contains("GET 0", Requests);
            Assert.Equal(true, Field("_backgroundSetComplete"));
            Assert.Same(Field("_defaultImageFP"), Control.BackgroundImage);
        }

        [Theory]
        [InlineData("RegisterPrint", "E")]
        [InlineData("RegisterSinglePrint", "ES")]
        [InlineData("RegisterPrintShort", "EL")]
        [InlineData("RegisterSinglePrintShort", "ESL")]
        [InlineData("RegisterSinglePrintU", "ESU")]
        [InlineData("RegisterSinglePrintShortU", "ESLU")]
        public void Enrol_RaisesOnScanThenOnRegistration(string method, string action)
        {
            // Each register method's action code comes back as OnScan's Result together with the
            // number. For example, RegisterSinglePrint 1001 gives "ES|1001", followed by
            // OnRegistration "OK|1001".
            Expect(method + " 1001", "OnScan: " + action + "|1001", "OnRegistration: OK|1001");
        }

        [Fact]
        public void IsRegistered_RaisesOnRegistration()
        {
            // No Enrol precedes this test, and the reply is NOTFOUND for 1001.
            Expect("IsRegistered 1001", "OnRegistration: NOTFOUND|1001");
        }

        [Theory]
        [InlineData("VerifyPrint", "V")]
        [InlineData("VerifyQuick", "VQ")]
        [InlineData("VerifySinglePrint", "VS")]
        [InlineData("VerifyQuickU", "VQU")]
        public void Verify_RaisesOnScanThenOnVerification(string method, string action)
        {
            Enrol();
            Expect(method + " 1001", "OnScan: " + action + "|1001", "OnVerification: MATCH|1001");
        }

        /// <summary>
        /// Identify takes no number, so its OnScan Result is "I| " with a space after the bar. The
        /// quick and active forms carry their argument 7, and each one finds the enrolled 1001.
        /// </summary>
        [Theory]
        [InlineData("Identify", "I| ")]
        [InlineData("IdentifyQuick 7", "IQ|7")]
        [InlineData("StartActiveIdentification 7", "IS|7")]
        public void Identify_RaisesOnScanThenOnIdentification(string call, string prompt)
        {
            Enrol();
            Expect(call, "OnScan: " + prompt, "OnIdentification: 1001");
        }

        [Fact]
        public void StopActiveIdentification_SendsIsMinusOne()
        {
            // This is the one IS request for which DoProcess never starts the engine.
            Sends("StopActiveIdentification", "IS -1");
        }

        [Theory]
        [InlineData("UpdatePrint", "U")]
        [InlineData("UpdatePrintShort", "UL")]
        [InlineData("UpdateSinglePrint", "US")]
        [InlineData("UpdateSinglePrintShort", "USL")]
        [InlineData("UpdateSinglePrintU", "USU")]
        [InlineData("UpdateSinglePrintShortU", "USLU")]
        public void Update_RaisesOnScanThenOnRegistration(string method, string action)
        {
            Enrol();
            Expect(method + " 1001", "OnScan: " + action + "|1001", "OnRegistration: OK|1001");
        }

        [Fact]
        public void DeletePrint_RaisesOnDelete()
        {
            Enrol();
            Expect("DeletePrint 1001", "OnDelete: OK|1001");
        }

        [Fact]
        public void ChangeID_RaisesOnChange()
        {
            Enrol();
            // ChangeID's reply names the new number, 1002, and not the old one.
            Expect("ChangeID 1001 1002", "OnChange: OK|1002");
        }

        [Theory]
        [InlineData("GetScannerStatus", "OnScannerStatus: READY")]
        [InlineData("GetScannerCount", "OnConfiguration: 1")]
        [InlineData("GetScannerList", "OnConfiguration: Scanner stand-in")]
        public void Scanner_RaisesItsEvent(string call, string reply)
        {
            Expect(call, reply);
        }

        /// <summary>
        /// "SetNoMatchFoundValue " splits into the method name and one empty argument, which is
        /// then reported as "!!NULL!!". SetServerInfo joins the host and the port with a colon.
        /// </summary>
        [Theory]
        [InlineData("SetServerInfo localhost 8080", "GetServerInfo", "localhost:8080")]
        [InlineData("SetLocationID 7", "GetLocationID", "7")]
        [InlineData("SetNoMatchFoundValue none", "GetNoMatchFoundValue", "none")]
        [InlineData("SetNoMatchFoundValue ", "GetNoMatchFoundValue", "!!NULL!!")]
        [InlineData("SetEngineType PV", "GetEngineType", "PV")]
        public void Setting_IsSetThenGot(string set, string get, string value)
        {
            Expect(set, "OnConfiguration: " + value);
            Expect(get, "OnConfiguration: " + value);
        }

        [Fact]
        public void SetDefaultFingerAndSuppressErrorMessages_ReachTheEngine()
        {
            // The two finger arguments come back joined by a comma.
            Expect("SetDefaultFinger 2 7", "OnConfiguration: 2,7");
            Sends("SuppressErrorMessages", "MSGOFF 0");
        }

        [Fact]
        public void GetAvailableEngines_RaisesOnConfiguration()
        {
            Expect("GetAvailableEngines", "OnConfiguration: FP,FV,PV");
        }

        [Fact]
        public void RefreshCache_RaisesOnCache()
        {
            Enrol();
            Expect("RefreshCache", "OnCache: 1");
        }

        [Theory]
        [InlineData("FP", 200, 240)]
        [InlineData("PV", 160, 120)]
        public void CapturedImage_IsShownAndSaved(string engine, int width, int height)
        {
            string file = Path.GetTempFileName();
            Expect("SetEngineType " + engine, "OnConfiguration: " + engine);
            Call("SetImageDisplayMode");
            Enrol();
            Call("SaveAsBitmap " + file);
            // The shown image is 170 by 204 for both engines, while the saved bitmap keeps each
            // engine's own size.
            Assert.Equal(new Size(170, 204), Control.BackgroundImage.Size);
            using (Image saved = Image.FromFile(file))
                Assert.Equal(new Size(width, height), saved.Size);
            File.Delete(file);

            // The image mapping is neither mapped nor held open once the image is read.
            string process = "/proc/" + Process.GetCurrentProcess().Id;
            Assert.DoesNotContain("ActXImageData", File.ReadAllText(process + "/maps"));
            Process handles = Process.Start(new ProcessStartInfo("find", process + "/fd -lname *ActXImageData") { UseShellExecute = false, RedirectStandardOutput = true });
            Assert.Equal("", handles.StandardOutput.ReadToEnd());
        }

        [Fact]
        public void ClientChecks_SeeTheInstalledRunningClient()
        {
            Assert.Equal("IsClientInstalled: True", Call("IsClientInstalled"));
            Assert.Equal("IsClientRunning: True", Call("IsClientRunning"));
        }

        [Fact]
        public void Request_StartsTheEngineWhenItIsNotRunning()
        {
            StopEngine();
            Assert.Equal("IsClientRunning: False", Call("IsClientRunning"));
            // With the engine stopped, the control reports 2 from GetLastError.
            Assert.Equal("GetLastError: 2", Call("GetLastError"));
            Call("GetScannerStatus");
            // Pumps messages until a message box appears and the engine is running again. Exactly
            // one box follows, the notice from DoProcess that the engine is being started.
            Pump(() => MessageBoxes > 0 && Call("IsClientRunning") == "IsClientRunning: True");
            Assert.Equal(1, MessageBoxes);
            Assert.Equal("IsClientRunning: True", Call("IsClientRunning"));
        }

        [Fact]
        public void CancelRegistrationRequest_SendsCE()
        {
            // CE is the cancel for which DoProcess never starts the engine, as
            // RuleTests.CancelAndStop_DoNotStartTheEngine checks.
            Sends("CancelRegistrationRequest", "CE 0");
        }
    }
}
