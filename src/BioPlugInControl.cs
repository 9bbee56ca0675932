/*
 * A Windows Forms user control, exposed to COM, that acts as a front end for a separate biometric
 * client process and shows the captured image as its background. Each public request method checks
 * its arguments, then calls ProcessRequest, which passes an action code and a text argument to
 * ProcessOperaton.DoProcess along with the registered message id SentMessage. Replies come back as
 * window messages: WndProc gets the action code, reads the result text from the global atom
 * carried in LParam, stores it in Result and raises the event for that action. After enrolment,
 * verification and identification replies, the captured image is read from a named shared memory
 * block and shown as a 170x204 thumbnail, but only once SetImageDisplayMode has been called. The
 * full-size image is kept for SaveAsBitmap and SaveAsImage. At construction the control asks for
 * the engine type and picks its default background from the configuration reply.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using SOLNOTO.Utils;
using Microsoft.Win32;
using System.Drawing.Imaging;


namespace SOLNOTO.BioPlugIn
{
   /// <summary>
   /// AutoDual makes COM generate a class interface that supports both late binding through
   /// IDispatch and early binding through a vtable, so script hosts and compiled clients can call
   /// the public methods. ProgId and Guid fix the identity under which the control is registered.
   /// </summary>
   [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
   [ProgId("Dendrite.WebForce.MMP.Web.OurActiveX")]
   [Guid("2E95E51D-678E-4955-ABED-FB85D6369ABF")]

    public class BioPlugInControl : UserControl
    {
        /// <summary>
        /// There is one delegate type per event, so COM and .NET subscribers see a typed argument
        /// class for each reply kind; every raiser below passes this as the sender.
        /// </summary>
        public delegate void PropertyChangeHandler(object sender, PropertyChangeEventArgs data);
        public delegate void OnIdentificationHandler(object sender, OnIdentificationEventArgs data);
        public delegate void OnRegistrationHandler(object sender, OnRegistrationEventArgs data);
        public delegate void OnVerificationHandler(object sender, OnVerificationEventArgs data);
        public delegate void OnScannerStatusHandler(object sender, OnScannerStatusEventArgs data);
        public delegate void OnDeleteHandler(object sender, OnDeleteEventArgs data);
        public delegate void OnChangeHandler(object sender, OnChangeEventArgs data);
        public delegate void OnConfigurationHandler(object sender, OnConfigurationEventArgs data);
        public delegate void OnScanHandler(object sender, OnScanEventArgs data);
        public delegate void OnCacheHandler(object sender, OnCacheEventArgs data);
        /// <summary>
        /// Passed unchanged as an argument to every DoProcess call made by ProcessRequest.
        /// </summary>
        string _errorMessage = string.Empty;
        /// <summary>
        /// A local copy of the shared image block, replaced by InitializeBioImage; its iWidth and
        /// iHeight are later used by SaveAsImage to size the saved file.
        /// </summary>
        ActXImageData _activeXImage = new ActXImageData();
        /// <summary>
        /// The mapped view pointer; it is only valid between MapViewOfFile and UnmapViewOfFile
        /// inside InitializeBioImage.
        /// </summary>
        IntPtr _pBuf = IntPtr.Zero;
        /// <summary>
        /// Holds the id registered for the scanner status message name; RegisterWindowMessage
        /// returns the same id in every process for the same string.
        /// </summary>
        List<IntPtr> _windowsMessages = new List<IntPtr>();
        System.ComponentModel.IContainer components;
      /// <summary>
      /// The id from RegisterWindowMessage that ProcessRequest sends with each request, so both
      /// this control and the client process use the same message number.
      /// </summary>
      public UInt32 SentMessage;
      public UInt32 ScanMessage;
      #region Enabling Screening for .Net and C#

      /// <summary>
      /// Standard designer disposal: the components container is released only on an explicit
      /// dispose, not during finalisation.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      private void InitializeComponent()
      {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BioPlugInControl));
         this.SuspendLayout();
         this.AccessibleName = "";
         this.AllowDrop = true;
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.AutoSize = true;
         this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImageFP")));
         this.DoubleBuffered = true;
         this.Name = "BioPlugInCtrl";
         this.Size = new System.Drawing.Size(170,204);
         this.ResumeLayout(false);

         _defaultImageFP = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImageFP")));
         _defaultImageFV = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImageFV")));
         _defaultImagePV = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImagePV")));

      }
      #endregion
      #region "MMP Properties"
      /// <summary>
      /// The three default backgrounds are loaded from resources in InitializeComponent;
      /// ConfigurationFound chooses between them from the engine type reply.
      /// </summary>
      private System.Drawing.Image _defaultImageFP;
      private System.Drawing.Image _defaultImageFV;
      private System.Drawing.Image _defaultImagePV;
      /// <summary>
      /// The full-size captured image behind the thumbnail; SetImageDisplay disposes the previous
      /// one before replacing it, and both save methods read from it.
      /// </summary>
      private System.Drawing.Image _capturedOriginalImage;
      /// <summary>
      /// Set to true by ConfigurationFound once a default background has been chosen; the
      /// constructor falls back to the first default image while this is still false.
      /// </summary>
      private Boolean _backgroundSetComplete = false;
      private string result;
      /// <summary>
      /// Set to true by SetImageDisplayMode; no shown code sets it back, so once switched on,
      /// images stay shown and can be saved.
      /// </summary>
      private bool showImage = false;

      /// <summary>
      /// Holds the text of the most recent reply read by WndProc; callers can also write it, but
      /// WndProc overwrites it on the next reply.
      /// </summary>
      public String Result
      {
         get
         {
            return this.result;
         }
         set
         {
            this.result = value;
         }
      }



      /// <summary>
      /// Private, so COM callers reach it only through SetImageDisplayMode; it gates both image
      /// display and saving.
      /// </summary>
      bool ShowImage
      {
         get
         {
            return this.showImage;
         }
         set
         {
            this.showImage = value;
         }

      }
      #endregion
      #region "MMP Events"
      //Generic Event Raiser for OnPropertyChange notifications
      public event PropertyChangeHandler OnPropertyChange = null;
      /// <summary>
      /// Each raiser ignores its sender argument and passes this instead, so subscribers always see
      /// the control as the source.
      /// </summary>
      protected void PropertyChanged(Object sender, PropertyChangeEventArgs data)
      {
         if (OnPropertyChange != null)
            this.OnPropertyChange(this, data);
      }
      //Generic Event Raiser for OnIdentification notifications
      public event OnIdentificationHandler OnIdentification = null;
      protected void Identified(Object sender, OnIdentificationEventArgs data)
      {
         if (OnIdentification != null)
         {
            this.OnIdentification(this, data);
            // The repaint happens only when at least one handler is attached, because it sits
            // inside the null check.
            this.OnPaint(null);
         }
      }

      //Generic Event Raiser for OnRegistration notifications
      public event OnRegistrationHandler OnRegistration = null;
      protected void Registered(Object sender, OnRegistrationEventArgs data)
      {
         if (OnRegistration != null)
         {
            this.OnRegistration(this, data);
         }
      }
      //Generic Event Raiser for OnVerification notifications
      public event OnVerificationHandler OnVerification = null;
      protected void Verified(Object sender, OnVerificationEventArgs data)
      {
         if (OnVerification != null)
         {
            // Invalidating both before and after the handlers ensures a repaint happens even when
            // a handler changes the background.
            this.Invalidate();
            this.OnVerification(this, data);
            this.Invalidate();
         }
      }
      //Generic Event Raiser for OnScannerStatus notifications
      public event OnScannerStatusHandler OnScannerStatus = null;
      protected void ScannerStatusReceived(Object sender, OnScannerStatusEventArgs data)
      {
         if (OnScannerStatus != null)
            this.OnScannerStatus(this, data);
      }
      //Generic Event Raiser for OnDelete notifications
      public event OnDeleteHandler OnDelete = null;
      protected void Deleted(Object sender, OnDeleteEventArgs data)
      {
         if (OnDelete != null)
            this.OnDelete(this, data);
      }
      //Generic Event Raiser for OnChange notifications
      public event OnChangeHandler OnChange = null;
      protected void Changed(Object sender, OnChangeEventArgs data)
      {
         if (OnChange != null)
            this.OnChange(this, data);
      }
      //Generic Event Raiser for OnConfiguration notifications
      public event OnConfigurationHandler OnConfiguration = null;
      protected void Configured(Object sender, OnConfigurationEventArgs data)
      {
         if (OnConfiguration != null)
            this.OnConfiguration(this, data);
      }
      //Generic Event Raiser for OnScan notifications
      public event OnScanHandler OnScan = null;
      protected void Scaned(Object sender, OnScanEventArgs data)
      {
         if (OnScan != null)
            this.OnScan(this, data);
      }
      //Generic Event Raiser for OnCache notifications
      public event OnCacheHandler OnCache = null;
      protected void Cached(Object sender, OnCacheEventArgs data)
      {
         if (OnCache != null)
            this.OnCache(this, data);
      }
      #endregion

      //Control Constructor
      public BioPlugInControl()
      {
         // Must run first so the resource images exist before the background fallback below uses
         // them.
         InitializeComponent();
         // The registered message id sent with every request; it has to be set before any request,
         // including the engine type request in SetDefaultImage.
         this.SentMessage = ImportedDLL.RegisterWindowMessage("e-Vigilance PlugIN");
         this._windowsMessages.Add(new IntPtr(ImportedDLL.RegisterWindowMessage(AppConstants.ScannerStatusMessage)));
         // Startup failures while asking for the engine type are swallowed so the control can
         // still be created; ProcessRequest already reports its own exceptions in a message box.
         try
         {
            SetDefaultImage();
         }
         catch
         {

         }
         // If no configuration reply has set a background by now, the first default image is used
         // as a placeholder.
         if (!this._backgroundSetComplete)
         {
            this.BackgroundImage = _defaultImageFP;
         }
      }
      /// <summary>
      /// Sends the engine type request ("GET") and attaches ConfigurationFound, so a CNFN reply
      /// that WndProc handles afterwards can switch the default background.
      /// </summary>
      private void SetDefaultImage()
      {
         this.GetEngineType();
         this.OnConfiguration += new OnConfigurationHandler(this.ConfigurationFound);
      }
      //Property Changed Event Handler 
      public void ConfigurationFound(object sender, OnConfigurationEventArgs data)
      {
         // Only "Result" notifications are handled; WndProc always raises configuration events
         // with that property name.
         if (data.PropertyName == "Result")
         {
            string result = (string)data.Result;
            // Tests are checked in order, so a reply containing both "FP" and "FV" selects the FP
            // image; a reply with none of them leaves the background and the completion flag
            // unchanged.
            if (result.Contains("FP"))
            {
               this.BackgroundImage = _defaultImageFP;
               this._backgroundSetComplete = true;
            }
            else if (result.Contains("FV"))
            {
               this.BackgroundImage = _defaultImageFV;
               this._backgroundSetComplete = true;
            }
            else if (result.Contains("PV"))
            {
               this.BackgroundImage = _defaultImagePV;
               this._backgroundSetComplete = true;
            }
         }
      }
      /// <summary>
      /// Every public request ends up here. Any exception from creating the window or from
      /// DoProcess is shown in a message box and not passed to the caller.
      /// </summary>
      private void ProcessRequest(string action, string ID)
      {
         try
         {
            // Forces creation of the window so the control has a handle, and so a WndProc, to
            // receive reply messages even when no request is made before it is first shown.
            if (this.Handle == IntPtr.Zero)
               this.CreateControl();
            // The request goes out with the broadcast handle and the registered message id; the
            // reply arrives later through WndProc, not as a return value.
            SOLNOTO.BioPlugIn.ProcessOperaton.DoProcess(this, 1, action, ID, _errorMessage, AppConstants.HWND_BROADCAST, this.SentMessage);
         }
         catch (Exception ex)
         {
            System.Windows.Forms.MessageBox.Show(ex.Message);
         }
      }


	  public void IsRegistered(string ID)

      {
         // IDs containing "|" are rejected because that character is the separator ChangeID uses
         // to join the old and new ID. A null ID throws here and is not caught.
         if (ID.Contains("|"))
         {
            System.Windows.Forms.MessageBox.Show("Illegal charecter \"|\" detected in ID");
            return;
         }
         if (ID.Length < 1)
         {
            System.Windows.Forms.MessageBox.Show("Incorrect parameters entered");
            return;
         }
         // The CHKID reply is raised through OnRegistration (see WndProc), not through an event of
         // its own.
         ProcessRequest("CHKID", ID);
      }
      public void RegisterPrint(string ID)
      {
         if (ID.Contains("|"))
         {
            System.Windows.Forms.MessageBox.Show("Illegal charecter \"|\" detected in ID");
            return;
         }
         if (ID.Length < 1)
         {
            System.Windows.Forms.MessageBox.Show("Incorrect parameters entered");
            return;
         }
         ProcessRequest("E", ID);
      }
      public void RegisterSinglePrint(string ID)
      {
         if (ID.Contains("|"))
         {
            System.Windows.Forms.MessageBox.Show("Illegal charecter \"|\" detected in ID");
            return;
         }
         if (ID.Length < 1)
         {
            System.Windows.Forms.MessageBox.Show("Incorrect parameters entered");
            return;
         }
         ProcessRequest("ES", ID);
      }

      public void RegisterPrintShort(string ID)
      {
         if (ID.Contains("|"))
         {
            System.Windows.Forms.MessageBox.Show("Illegal charecter \"|\" detected in ID");
            return;
         }
         if (ID.Length < 1)
         {
            System.Windows.Forms.MessageBox.Show("Incorrect parameters entered");
            return;
         }
         ProcessRequest("EL", ID);
      }

      public void RegisterSinglePrintShort(string ID)
      {
         if (ID.Contains("|"))
         {
            System.Windows.Forms.MessageBox.Show("Illegal charecter \"|\" detected in ID");
            return;
         }
         if (ID.Length < 1)
         {
            System.Windows.Forms.MessageBox.Show("Incorrect parameters entered");
            return;
         }
         ProcessRequest("ESL", ID);
      }
      public void RegisterSinglePrintShortU(string ID)
      {
         if (ID.Contains("|"))
         {
            System.Windows.Forms.MessageBox.Show("Illegal charecter \"|\" detected in ID");
            return;
         }
         if (ID.Length < 1)
         {
            System.Windows.Forms.MessageBox.Show("Incorrect parameters entered");
            return;
         }
         ProcessRequest("ESLU", ID);
      }
      public void RegisterSinglePrintU(string ID)
      {
         if (ID.Contains("|"))
         {
            System.Windows.Forms.MessageBox.Show("Illegal charecter \"|\" detected in ID");
            return;
         }
         if (ID.Length < 1)
         {
            System.Windows.Forms.MessageBox.Show("Incorrect parameters entered");
            return;
         }
         ProcessRequest("ESU", ID);
      }
      /// <summary>
      /// Verify, update and delete requests check only for an empty ID, not for the "|" character.
      /// </summary>
      public void VerifyPrint(string ID)
      {
         if (ID.Length < 1)
         {
            System.Windows.Forms.MessageBox.Show("Incorrect parameters entered");
            return;
         }
         ProcessRequest("V", ID);
      }

      public void VerifyQuick(string ID)
      {
         if (ID.Length < 1)
         {
            System.Windows.Forms.MessageBox.Show("Incorrect parameters entered");
            return;
         }
         ProcessRequest("VQ", ID);
      }

      public void VerifySinglePrint(string ID)
      {
         if (ID.Length < 1)
         {
            System.Windows.Forms.MessageBox.Show("Incorrect parameters entered");
            return;
         }
         ProcessRequest("VS", ID);
      }

      public void VerifyQuickU(string ID)
      {
         if (ID.Length < 1)
         {
            System.Windows.Forms.MessageBox.Show("Incorrect parameters entered");
            return;
         }
         ProcessRequest("VQU", ID);
      }
      public void Identify()
      {
         // Identification sends a single space because the request needs an argument even when
         // there is no ID.
         ProcessRequest("I", " ");
      }
      public void IdentifyQuick(string Location)
      {
         ProcessRequest("IQ", Location);
      }
      public void StartActiveIdentification(string Location)
      {
         ProcessRequest("IS", Location);
      }
      public void StopActiveIdentification()
      {
         // Stopping uses the same "IS" action as StartActiveIdentification, with "-1" as the
         // argument in place of a location.
         ProcessRequest("IS", "-1");
      }
      public void DeletePrint(string ID)
      {
         if (ID.Length < 1)
         {
            System.Windows.Forms.MessageBox.Show("Incorrect parameters entered");
            return;
         }
         ProcessRequest("D", ID);
      }


	  public void UpdatePrint(string ID)
      {
         if (ID.Length < 1)
         {
            System.Windows.Forms.MessageBox.Show("Incorrect parameters entered");
            return;
         }
         ProcessRequest("U", ID);
      }

      public void UpdatePrintShort(string ID)
      {
         if (ID.Length < 1)
         {
            System.Windows.Forms.MessageBox.Show("Incorrect parameters entered");
            return;
         }
         ProcessRequest("UL", ID);
      }
      public void UpdateSinglePrint(string ID)
      {
         if (ID.Length < 1)
         {
            System.Windows.Forms.MessageBox.Show("Incorrect parameters entered");
            return;
         }
         ProcessRequest("US", ID);
      }

      public void UpdateSinglePrintShort(string ID)
      {
         if (ID.Length < 1)
         {
            System.Windows.Forms.MessageBox.Show("Incorrect parameters entered");
            return;
         }
         ProcessRequest("USL", ID);
      }
      public void UpdateSinglePrintU(string ID)
      {
         if (ID.Length < 1)
         {
            System.Windows.Forms.MessageBox.Show("Incorrect parameters entered");
            return;
         }
         ProcessRequest("USU", ID);
      }

      public void UpdateSinglePrintShortU(string ID)
      {
         if (ID.Length < 1)
         {
            System.Windows.Forms.MessageBox.Show("Incorrect parameters entered");
            return;
         }
         ProcessRequest("USLU", ID);
      }
      public void ChangeID(string Old_ID, string New_ID)
      {

         if (Old_ID.Contains("|") || New_ID.Contains("|"))
         {
            System.Windows.Forms.MessageBox.Show("Illegal charecter \"|\" detected in ID");
            return;
         }

         if (Old_ID.Length < 1 || New_ID.Length < 1)
         {
            System.Windows.Forms.MessageBox.Show("Incorrect parameters entered");
            return;
         }
         // Both IDs go in one argument joined by "||||", e.g. "A1" and "B2" become "A1||||B2";
         // this is why "|" is refused in either ID above.
         string ID = Old_ID + "||||" + New_ID;
         ProcessRequest("C", ID);
      }
      public void GetServerInfo()
      {
         ProcessRequest("GETIP", "0");
      }
      /// <summary>
      /// Builds a "host:port" argument after checking the range 1 to 65535. A null IP throws on
      /// Length and is caught, giving the same message as an empty address.
      /// </summary>
      public void SetServerInfo(string IP, int Port)
      {
         try
         {
            if (IP.Length < 1)
            {
               System.Windows.Forms.MessageBox.Show("Incorrect server address entered");
               return;
            }
            if (Port < 1 || Port > 65535)
            {
               System.Windows.Forms.MessageBox.Show("Invalid port number entered.");
               return;
            }
            string Address = IP + ":" + Port.ToString();
            ProcessRequest("IP", Address);
         }
         catch
         {
            System.Windows.Forms.MessageBox.Show("Incorrect server address entered");
            return;
         }
      }
      public void GetLocationID()
      {
         ProcessRequest("GETLOC", "0");
      }
      public void SetLocationID(string ID)
      {
         if (ID.Length < 1)
         {
            System.Windows.Forms.MessageBox.Show("Incorrect parameters entered");
            return;
         }
         ProcessRequest("SETLOC", ID);
      }
      public void GetNoMatchFoundValue()
      {

         ProcessRequest("GETNOMATCH", "0");
      }
      public void SetNoMatchFoundValue(string ID)
      {
         if (ID.Length < 1)
         {
            // An empty value is not rejected; it is replaced with the "!!NULL!!" token before it
            // is sent.
            ID = "!!NULL!!";
         }
         ProcessRequest("SETNOMATCH", ID);
      }
      public void RefreshCache()
      {
         ProcessRequest("CACHE", "0");
      }

      public void GetScannerStatus()
      {
         ProcessRequest("SS", "0");
      }
      public void GetScannerCount()
      {
         ProcessRequest("SC", "0");
      }
      public void GetScannerList()
      {
         ProcessRequest("SL", "-1");
      }
	  public void SetImageDisplayMode()
      {
         // Switches on image handling for the rest of the control's life: SetImageDisplay shows
         // captured images only when this flag is on, and both save methods do nothing without it.
         this.ShowImage = true;
      }

      /// <summary>
      /// Saves the full-size captured image using Image.Save without a format argument. Nothing
      /// happens unless display mode is on and an image has been captured.
      /// </summary>
      public void SaveAsBitmap(String strSaveAsFileName)
      {
         if (ShowImage == true && _capturedOriginalImage != null)
         {
            _capturedOriginalImage.Save(strSaveAsFileName);
         }
      }
      /**
       * SaveAsImage: Save the capture image in the respective format to sppecified file name.
       * FileName - Specify the name with which the image need to be saved.
       * FileFormatNo - Specify the image format in which the image need to be saved. Pass any one of the return values from enum ImageFileFormats.
       * resolution - Required resolution/dpi for the image to be save.
       **/
	  public void SaveAsImage(string FileName, short FileFormatNo, short resolution)
      {
         try
         {
            if (ShowImage == true && _capturedOriginalImage != null)
            {
               // Scales the captured size by resolution/96, taking 96 dpi as the base: a 300x400
               // capture at resolution 192 becomes 600x800.
               int resizeHeight = (int)((double)_activeXImage.iHeight * ((double)resolution/96));
               int resizeWidth =  (int)((double)_activeXImage.iWidth * ((double)resolution/96));
               Size saveImageSize = new Size();
               saveImageSize.Height = resizeHeight;
               saveImageSize.Width = resizeWidth;
               // ResizeImage fits the image inside this size while keeping its aspect ratio and
               // stamps the requested dpi. If it returns null, the Save call throws and the catch
               // reports the failure.
               Image saveImage = ResizeImage(_capturedOriginalImage, saveImageSize, resolution);
               ImageFormat saveImgFormat = GetMyImageFormat(FileFormatNo);
               saveImage.Save(FileName, saveImgFormat);
               saveImage.Dispose();
            }
         }
         catch (Exception ex)
         {
            System.Windows.Forms.MessageBox.Show("Image Save Failed:" + ex.Message);
         }
      }


	  public void SuppressErrorMessages()
      {
         ProcessRequest("MSGOFF", "0");
      }

      public void SetDefaultFinger(Int32 intLeftFingerID, Int32 intRightFingerID)
      {
         // The two finger IDs are sent as one comma-separated argument, e.g. 2 and 7 become "2,7".
         string msFingers = intLeftFingerID + "," + intRightFingerID;
         ProcessRequest("SETDF", msFingers);
      }
      public void SetEngineType(String ID)
      {
         if (ID.Length < 1)
         {
            System.Windows.Forms.MessageBox.Show("Incorrect parameters entered");
            return;
         }
         ProcessRequest("ENGINE", ID);
      }

      public void GetEngineType()
      {
         ProcessRequest("GET", "0");
      }

      public void GetAvailableEngines()
      {
         ProcessRequest("GAE", "0");
      }      
      public uint GetLastError()
      {
         return FileMappingNative.GetLastError();
      }
      /// <summary>
      /// Reports the client as installed only if the LocalMachine value named by AppConstants
      /// contains "client.ini" (a case-sensitive match). A missing key returns false, and a missing
      /// value converts to an empty string, which also returns false.
      /// </summary>
      public bool IsClientInstalled()
      {
         RegistryKey key;
         String inipath;
         key = Registry.LocalMachine.OpenSubKey(AppConstants.LocalMachineSubkey);
         if (key == null)
            return false;
         inipath = Convert.ToString(key.GetValue(AppConstants.ClientIniValueName));
         key.Close();
         if (inipath.Contains("client.ini"))
            return true;
         return false;
      }
      /// <summary>
      /// Treats the client as running if the named engine file mapping can be opened for reading.
      /// The handle is closed before returning, so the check holds nothing open.
      /// </summary>
      public bool IsClientRunning()
      {
         IntPtr hMMF = ImportedDLL.OpenFileMapping(ImportedDLL.FILE_MAP_READ, false, AppConstants.EngineMappingName);
         if (hMMF == IntPtr.Zero)
         {
            ImportedDLL.CloseHandle(hMMF);
            return false;
         }
         else
         {
            ImportedDLL.CloseHandle(hMMF);
            return true;
         }
      }
      public void CancelRegistrationRequest()
      {
         ProcessRequest("CE", "0");
      }
      #region "Handleing Windows Messages"
      //Overridden wndProc to intervene windows messages   
      protected override void WndProc(ref Message m)
      {
         try
         {
            const int MAX_NAME = 100;
            // Hit-test messages are answered as transparent and returned before the base handler,
            // so mouse input goes to the window underneath instead of this control.
            if (m.Msg == AppConstants.WM_NCHITTEST)
            {
               m.Result = new IntPtr(AppConstants.HTTRANSPARENT);
               return;
            }
            // The action code recovered from the message selects the reply branch; messages with
            // no matching action skip the switch and go only to the base handler.
            string Action = SOLNOTO.BioPlugIn.ProcessOperaton.GetActionFromMessage(ref m);
            StringBuilder name;
            switch (Action)
            {
               case "SS":
                  name = new StringBuilder(MAX_NAME);
                  // The result text is read from the global atom whose id is in LParam; the
                  // 100-character buffer holds at most 99 characters plus the terminator, so
                  // longer text is cut off.
                  ImportedDLL.GlobalGetAtomName(m.LParam, name, MAX_NAME);
                  this.result = name.ToString();
                  this.ScannerStatusReceived(this, new OnScannerStatusEventArgs("Result", this.result));
                  break;              
               case "E":
                  name = new StringBuilder(MAX_NAME);
                  ImportedDLL.GlobalGetAtomName(m.LParam, name, MAX_NAME);
                  this.result = name.ToString();
                  this.Registered(this, new OnRegistrationEventArgs("Result", this.result));
                  SetImageDisplay();
                  break;
               case "V":
                  name = new StringBuilder(MAX_NAME);
                  ImportedDLL.GlobalGetAtomName(m.LParam, name, MAX_NAME);
                  this.result = name.ToString();
                  this.Verified(this, new OnVerificationEventArgs("Result", this.result));
                  SetImageDisplay();
                  break;
               case "I":
                  name = new StringBuilder(MAX_NAME);
                  ImportedDLL.GlobalGetAtomName(m.LParam, name, MAX_NAME);
                  this.result = name.ToString();
                  this.Identified(this, new OnIdentificationEventArgs("Result", this.result));
                  SetImageDisplay();                 
                  break;
               case "D":
                  name = new StringBuilder(MAX_NAME);
                  ImportedDLL.GlobalGetAtomName(m.LParam, name, MAX_NAME);
                  this.result = name.ToString();
                  this.Deleted(this, new OnDeleteEventArgs("Result", this.result));
                  break;
               case "C":
                  name = new StringBuilder(MAX_NAME);
                  ImportedDLL.GlobalGetAtomName(m.LParam, name, MAX_NAME);
                  this.result = name.ToString();
                  this.Changed(this, new OnChangeEventArgs("Result", this.result));
                  break;
               case "CNFN":
                  name = new StringBuilder(MAX_NAME);
                  ImportedDLL.GlobalGetAtomName(m.LParam, name, MAX_NAME);
                  this.result = name.ToString();
                  this.Configured(this, new OnConfigurationEventArgs("Result", this.result));
                  break;
               case "RSN":
                  name = new StringBuilder(MAX_NAME);
                  ImportedDLL.GlobalGetAtomName(m.LParam, name, MAX_NAME);
                  this.result = name.ToString();
                  this.Scaned(this, new OnScanEventArgs("Result", this.result));
                  break;
               // A CHKID reply is delivered through the registration event, so OnRegistration
               // handlers see both enrolment and ID check results.
               case "CHKID":
                  name = new StringBuilder(MAX_NAME);
                  ImportedDLL.GlobalGetAtomName(m.LParam, name, MAX_NAME);
                  this.result = name.ToString();
                  this.Registered(this, new OnRegistrationEventArgs("Result", this.result));
                  break;
               case "CACHE":
                  name = new StringBuilder(MAX_NAME);
                  ImportedDLL.GlobalGetAtomName(m.LParam, name, MAX_NAME);
                  this.result = name.ToString();
                  this.Cached(this, new OnCacheEventArgs("Result", this.result));
                  break;
            }
            // Every message except hit-testing still reaches the base handler, including the
            // replies handled above. An exception from a handler or image update is shown in a
            // message box and stops the base call for that message.
            base.WndProc(ref m);
         }
         catch (Exception e)
         {
            System.Windows.Forms.MessageBox.Show("WndProc: " + e.Message);
         }
      }
      #endregion

      /// <summary>
      /// Maps the ImageFileFormats number passed to SaveAsImage onto a GDI+ format; any number not
      /// listed falls back to Bmp.
      /// </summary>
      private ImageFormat GetMyImageFormat(short FileFormatNo)
      {
         ImageFormat imgFormat = ImageFormat.Bmp;
         try
         {
            switch (FileFormatNo)
            {
               case (short)ImageFileFormats.ImageFileFormatJPG: imgFormat = ImageFormat.Jpeg;
                  break;
               case (short)ImageFileFormats.ImageFileFormatPng: imgFormat = ImageFormat.Png;
                  break;
               case (short)ImageFileFormats.ImageFileFormatGif: imgFormat = ImageFormat.Gif;
                  break;
               case (short)ImageFileFormats.ImageFileFormatTiff: imgFormat = ImageFormat.Tiff;
                  break;
               case (short)ImageFileFormats.ImageFileFormatBmp: imgFormat = ImageFormat.Bmp;
                  break;
               default: imgFormat = ImageFormat.Bmp;
                  break;
            }
         }
         catch
         {
         }
         return imgFormat;
      }
      /// <summary>
      /// Scales proportionally so the result fits inside the requested size and sets its dpi.
      /// Returns null for a zero-sized source or on any exception.
      /// </summary>
      private Image ResizeImage(Image imgToResize, Size size,short shortResolution)
      {
         try
         {
            int sourceWidth = imgToResize.Width;
            int sourceHeight = imgToResize.Height;
            float nPercent = 0;
            float nPercentW = 0;
            float nPercentH = 0;
            if (sourceHeight < 1 || sourceWidth < 1)
               return null;
            nPercentW = ((float)size.Width / (float)sourceWidth);
            nPercentH = ((float)size.Height / (float)sourceHeight);
            // The smaller ratio wins so neither side goes past the target: source 300x400 with
            // target 600x400 gives ratios 2 and 1, so 1 is used and the result is 300x400.
            if (nPercentH < nPercentW)
               nPercent = nPercentH;
            else
               nPercent = nPercentW;
            int destWidth = (int)(sourceWidth * nPercent);
            int destHeight = (int)(sourceHeight * nPercent);
            System.Drawing.Bitmap b = new Bitmap(destWidth, destHeight);
            // The dpi is only metadata in the saved file; the pixel size was already fixed by
            // destWidth and destHeight.
            b.SetResolution(shortResolution,shortResolution);
            Graphics g = Graphics.FromImage(b);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            // Draw image with new width and height
            g.DrawImage(imgToResize, 0, 0, destWidth, destHeight);
            g.Dispose();
            return b;
         }
         catch
         {
            return null;
         }
      }
      /// <summary>
      /// Reads the shared image block and, when a new image is marked, keeps the full-size copy and
      /// shows a 170x204 thumbnail, which is the control's designed size. The unsafe modifier is
      /// needed for the fixed pointer used with engine type 15.
      /// </summary>
      private unsafe void SetImageDisplay()
      {
         try
         {
            if (this.ShowImage == true)
            {
               if (InitializeBioImage() == true)
               {
                  // A nonzero first byte in either buffer is taken as the sign that image data is
                  // present; otherwise the background is left as it is.
                  if (_activeXImage.pvImageData[0] != 0 || _activeXImage.fpImageData[0] != 0)
                  {
                     System.Drawing.Image myImage = null;
                     // The engine type selects the decoding: type 15 holds raw 24-bit pixels, type
                     // 13 an encoded image stream, type 14 shows the default image, and any other
                     // value sets the background to null.
                     if (_activeXImage.engineType == 15)
                     {
                        // Row stride rounded up to a multiple of 4 bytes, as 24-bit bitmaps
                        // require: width 257 gives 771+3=774, masked down to 772.
                        int pad = (_activeXImage.iWidth * 3 + 3) & ~3;
                        fixed (byte* map = &_activeXImage.fpImageData[0])
                        {
                           // The bitmap built over the pinned array does not own that memory, so
                           // Clone copies the pixels into an independent bitmap before the fixed
                           // block ends and unpins the array.
                           myImage = new Bitmap(_activeXImage.iWidth, _activeXImage.iHeight, pad, System.Drawing.Imaging.PixelFormat.Format24bppRgb, new IntPtr(map)).Clone(new Rectangle(0, 0, _activeXImage.iWidth, _activeXImage.iHeight), System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                           if (_capturedOriginalImage != null)
                              _capturedOriginalImage.Dispose();
                           _capturedOriginalImage = myImage;
                           // The full-size clone was stored above; only the thumbnail is used for
                           // the background.
                           myImage = myImage.GetThumbnailImage(170, 204, null, IntPtr.Zero);
                        }
                     }
                     else if (_activeXImage.engineType == 13)
                     {
                        // The buffer is decoded as a complete image file, so its format comes from
                        // the stream rather than from the width and height fields.
                        System.IO.MemoryStream ms = new System.IO.MemoryStream(_activeXImage.pvImageData);
                        myImage = Image.FromStream(ms);
                        if (_capturedOriginalImage != null)
                           _capturedOriginalImage.Dispose();
                        _capturedOriginalImage = myImage;
                        myImage = myImage.GetThumbnailImage(170, 204, null, IntPtr.Zero);

                     }
                     else if (_activeXImage.engineType == 14)
                     {
                        // The captured original is not changed here, so a later save writes the
                        // previous capture if there is one.
                        myImage = this._defaultImageFV;
                     }
                     this.BackgroundImage = myImage;
                     // The first byte of each buffer in the local copy is cleared after display.
                     _activeXImage.fpImageData[0] = 0;
                     _activeXImage.pvImageData[0] = 0;
                  }
               }
            }
         }
         catch (Exception e)
         {
            System.Windows.Forms.MessageBox.Show("SetImage: " + e.Message);
         }
      }

      /// <summary>
      /// Copies the shared block into _activeXImage and releases the mapping straight away. Returns
      /// false if the mapping or view cannot be opened, or on any exception.
      /// </summary>
      private bool InitializeBioImage()
      {
         try
         {
            // The "Local\\" prefix puts the mapping name in the current session's namespace, so it
            // must be created by a process in the same session.
            string sUniqueName = "Local\\BioPlugin-ActXImageData";
            IntPtr hMap = FileMappingNative.OpenFileMapping(FileMapAccess.FILE_MAP_ALL_ACCESS, false, sUniqueName);
            if (hMap == IntPtr.Zero)
            {
               return false;
            }
            // Fresh arrays are set and the header fields reset before mapping, so the structure
            // has its buffers in place when its marshalled size is measured for the view.
            this._activeXImage.fpImageData = new byte[421792];
            this._activeXImage.pvImageData = new byte[308278];

            this._activeXImage.iHeight = 0;
            this._activeXImage.iWidth = 0;
            this._activeXImage.ImageSize = 0;
            this._activeXImage.iPadding = 0;
            this._activeXImage.engineType = 0;
            // Maps exactly the marshalled size of the structure, starting at offset 0 of the
            // shared block.
            _pBuf = FileMappingNative.MapViewOfFile(hMap, FileMapAccess.FILE_MAP_ALL_ACCESS, 0, 0, (uint)Marshal.SizeOf(this._activeXImage));
            if (_pBuf == IntPtr.Zero)
            {
               FileMappingNative.CloseHandle(hMap);
               return false; // Unable to map view of file
            }
            // PtrToStructure copies the data into managed memory, so the view can be unmapped and
            // the handle closed at once without losing the image.
            _activeXImage = (ActXImageData)Marshal.PtrToStructure(_pBuf, typeof(ActXImageData));
            FileMappingNative.UnmapViewOfFile(_pBuf);
            FileMappingNative.CloseHandle(hMap);
            return true;
         }
         catch
         {
            return false;
         }
      }
      #region "Overriden : OnPaint"
      //Overridden OnPaint to display background image
      protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
      {
         // Painting is left to the base class, which draws the current BackgroundImage.
         base.OnPaint(e);
      }
      #endregion
   }
   
}
