/*
 * Each refused call must produce a message box and send no request. The image and registry tests
 * restore their files and values afterwards, and the last tests check which requests leave a
 * stopped engine stopped.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace SOLNOTO.BioPlugIn.Tests
{
    /// <summary>
    /// The rules that the jobs rest on: argument checks, the default image, saving the image, the
    /// client checks, and when a request starts the engine.
    /// </summary>
    public class RuleTests : Session
    {
        /// <summary>
        /// The refused arguments are empty ones and numbers containing "|", the character that
        /// separates action and number in event results such as "E|1001". ChangeID is checked on
        /// each of its two numbers.
        /// </summary>
        [Theory]
        [InlineData("RegisterPrint 1|2")]
        [InlineData("RegisterPrint ")]
        [InlineData("RegisterSinglePrint 1|2")]
        [InlineData("RegisterSinglePrint ")]
        [InlineData("RegisterPrintShort 1|2")]
        [InlineData("RegisterPrintShort ")]
        [InlineData("RegisterSinglePrintShort 1|2")]
        [InlineData("RegisterSinglePrintShort ")]
        [InlineData("RegisterSinglePrintU 1|2")]
        [InlineData("RegisterSinglePrintU ")]
        [InlineData("RegisterSinglePrintShortU 1|2")]
        [InlineData("RegisterSinglePrintShortU ")]
        [InlineData("IsRegistered 1|2")]
        [InlineData("IsRegistered ")]
        [InlineData("ChangeID 1|2 3")]
        [InlineData("ChangeID 1 2|3")]
        [InlineData("ChangeID  3")]
        [InlineData("ChangeID 1 ")]
        [InlineData("VerifyPrint ")]
        [InlineData("VerifyQuick ")]
        [InlineData("VerifySinglePrint ")]
        [InlineData("VerifyQuickU ")]
        [InlineData("UpdatePrint ")]
        [InlineData("UpdatePrintShort ")]
        [InlineData("UpdateSinglePrint ")]
        [InlineData("UpdateSinglePrintShort ")]
        [InlineData("UpdateSinglePrintU ")]
        [InlineData("UpdateSinglePrintShortU ")]
        [InlineData("DeletePrint ")]
        [InlineData("SetLocationID ")]
        [InlineData("SetEngineType ")]
        [InlineData("SetServerInfo  80")]
        [InlineData("SetServerInfo localhost 0")]
        [InlineData("SetServerInfo localhost 65536")]
        public void WrongArgument_ShowsAMessageBoxAndSendsNothing(string call)
        {
            Refused(call);
        }

        [Theory]
        [InlineData("FV", "_defaultImageFV")]
        [InlineData("PV", "_defaultImagePV")]
        public void EngineTypeReply_SwitchesToItsDefaultImage(string engine, string image)
        {
            // The engine-type reply alone swaps the background to that engine's default image
            // field.
            Expect("SetEngineType " + engine, "OnConfiguration: " + engine);
            Assert.Same(Field(image), Control.BackgroundImage);
        }

        [Theory]
        [InlineData(0, "Jpeg")]
        [InlineData(1, "Png")]
        [InlineData(2, "Gif")]
        [InlineData(3, "Tiff")]
        [InlineData(4, "Bmp")]
        [InlineData(9, "Bmp")]
        public void SaveAsImage_WritesTheFormatScaledByResolution(int format, string formatName)
        {
            string file = Path.GetTempFileName();
            File.Delete(file);
            Enrol();
            // Before SetImageDisplayMode is called, a capture leaves nothing to save, so no file
            // is written even after enrolment.
            Call("SaveAsImage " + file + " " + format + " 192");
            Assert.False(File.Exists(file));

            Call("SetImageDisplayMode");
            Expect("VerifyPrint 1001", "OnScan: V|1001", "OnVerification: MATCH|1001");
            Call("SaveAsImage " + file + " " + format + " 192");
            using (Image saved = Image.FromFile(file))
            {
                // At resolution 192, the 200 by 240 FP capture is saved at 400 by 480, twice its
                // size.
                Assert.Equal(new Size(400, 480), saved.Size);
                Assert.Equal(formatName, new ImageFormatConverter().ConvertToString(saved.RawFormat));
            }
            File.Delete(file);
        }

        [Fact]
        public void IsClientInstalled_IsFalseWhenClientININamesNoClientIniOrIsMissing()
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\solnoto");
            // The current values are kept and written back in finally, so later tests still see
            // the client as installed.
            object dir = key.GetValue("ClientInstallDir"), ini = key.GetValue("ClientINI");
            string[] installed = new string[3];
            try
            {
                // Three cases are checked: ClientINI naming a file that does not exist, ClientINI
                // removed, and the whole key removed.
                key.SetValue("ClientINI", "/nowhere/client.txt");
                installed[0] = Call("IsClientInstalled");
                key.DeleteValue("ClientINI");
                installed[1] = Call("IsClientInstalled");
                key.Close();
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\solnoto");
                installed[2] = Call("IsClientInstalled");
            }
            finally
            {
                key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\solnoto");
                key.SetValue("ClientInstallDir", dir);
                key.SetValue("ClientINI", ini);
                key.Close();
            }
            Assert.Equal(new[] { "IsClientInstalled: False", "IsClientInstalled: False", "IsClientInstalled: False" }, installed);
        }

        [Theory]
        [InlineData("CancelRegistrationRequest")]
        [InlineData("StopActiveIdentification")]
        public void CancelAndStop_DoNotStartTheEngine(string call)
        {
            // After StopEngine, neither the cancel nor the stop of active identification shows a
            // message box, and the engine stays stopped. This matches DoProcess's check on CE and
            // on IS with -1.
            StopEngine();
            Call(call);
            Pump(() => MessageBoxes > 0);
            Assert.Equal(0, MessageBoxes);
            Assert.Equal("IsClientRunning: False", Call("IsClientRunning"));
        }
    }
}
