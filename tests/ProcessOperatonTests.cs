/*
 * Checks ProcessOperaton's static helpers directly: the reply-number table, and that RegisterClass
 * adds the Control key and the CodeBase value that UnregisterClass then removes.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace SOLNOTO.BioPlugIn.Tests
{
    public class ProcessOperatonTests
    {
        /// <summary>
        /// 33794 has no entry and 33799 maps to "", yet both return "".
        /// </summary>
        [Theory]
        [InlineData(33788, "E")]
        [InlineData(33789, "I")]
        [InlineData(33790, "V")]
        [InlineData(33791, "C")]
        [InlineData(33792, "D")]
        [InlineData(33793, "SS")]
        [InlineData(33795, "RSN")]
        [InlineData(33796, "CNFN")]
        [InlineData(33797, "CHKID")]
        [InlineData(33798, "CACHE")]
        [InlineData(33794, "")]
        [InlineData(33799, "")]
        public void GetActionFromMessage_MapsReplyNumbers(int number, string action)
        {
            Message m = Message.Create(IntPtr.Zero, number, IntPtr.Zero, IntPtr.Zero);
            Assert.Equal(action, ProcessOperaton.GetActionFromMessage(ref m));
        }

        [Fact]
        public void RegisterClass_AddsControlAndCodeBase_UnregisterClassRemovesThem()
        {
            Session.InstallClient();
            string key = @"CLSID\{2E95E51D-678E-4955-ABED-FB85D6369ABF}";
            // InprocServer32 must exist beforehand because RegisterClass only opens it. The key
            // passed carries the HKEY_CLASSES_ROOT prefix that RegisterClass strips.
            Registry.ClassesRoot.CreateSubKey(key + @"\InprocServer32").Close();

            ProcessOperaton.RegisterClass(@"HKEY_CLASSES_ROOT\" + key);
            Assert.NotNull(Registry.ClassesRoot.OpenSubKey(key + @"\Control"));
            Assert.Equal(typeof(ProcessOperaton).Assembly.CodeBase, Registry.ClassesRoot.OpenSubKey(key + @"\InprocServer32").GetValue("CodeBase"));

            ProcessOperaton.UnregisterClass(@"HKEY_CLASSES_ROOT\" + key);
            Assert.Null(Registry.ClassesRoot.OpenSubKey(key + @"\Control"));
            // After unregistering, InprocServer32 itself remains and only CodeBase is gone.
            Assert.Null(Registry.ClassesRoot.OpenSubKey(key + @"\InprocServer32").GetValue("CodeBase"));
        }
    }
}
