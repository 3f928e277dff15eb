/*
 * A Windows Forms main window that manages an FPGA prototyping board over a USB link reached
 * through native functions in AID.dll. Board specifications come from a PBS text file, which
 * loadPBSpecs parses into the public PB_* fields; the dialogs built in the constructor get a
 * reference to this form. Most menu operations run in the same order: connect() opens the device
 * and loads the specs, the operation runs, then disconnect() closes the device; an exception goes
 * to handleException, which ends the application. Flash operations use a request/confirm exchange:
 * a 7-byte request (opcode plus 24-bit start and end addresses), a one-byte pre-confirmation, the
 * data phase, then a one-byte post-confirmation. Uploads erase every sector the target range
 * touches before writing, and SAFE_UPLOAD first reads back the untouched parts of those sectors so
 * they are rewritten.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO ;

namespace USBTransfer
{
	public class RppMainForm : System.Windows.Forms.Form
	{
		#region Variable Declarations
		/// <summary>
		/// Milliseconds that RECEIVE_BYTES waits once for a late reply before giving up. It is also
		/// the margin ERASE adds to the board's maximum erase time.
		/// </summary>
		const int MAX_COMMUNICATION_DELAY = 200;
		/// <summary>
		/// Pause in milliseconds between the disconnect and the reconnect that waitOnRxBuffer
		/// performs when FT_GetStatus reports a nonzero status.
		/// </summary>
		const int DELAY_FOR_RECONNECT = 1000; 
		/// <summary>
		/// Sleep step in milliseconds for waitOnRxBuffer. Its time budget is counted in these
		/// steps, so ERASE and the terminal loop poll about twenty times a second.
		/// </summary>
		const int POLLING_INTERVAL = 50;
		/// <summary>
		/// Public so the dialogs holding this form can reach the chosen stream.
		/// menuUploadFile_Click keeps fileToUpload open while its modal dialog runs and closes it
		/// afterwards.
		/// </summary>
		public System.IO.Stream fileToUpload, bitstreamToUpload;
		private Label dragNDropL;
		/// <summary>
		/// selectBitstream puts these names into the open-file dialog as the preselected file, one
		/// for each bitstream variant.
		/// </summary>
		string userBitstreamFilename, defaultBitstreamFilename, alternativeBitstreamFilename, uploadFilename;
		uint uploadStartAddr;
		string downloadFilename;
		uint downloadStartAddr;
		uint downloadSize;
		/// <summary>
		/// Index used by selectBitstreamSA for any variant other than DEFAULT and USER. It must be
		/// below PB_altBitstreamsSAs.Length, or the array access throws.
		/// </summary>
		public uint alternativeBitstreamNumber;
		UploadDownloadForm uploadFileForm, downloadDataForm;
		UploadAlternativeBitstreamsForm uploadAlternativeBitstreamsForm;
		EraseSectorsForm eraseSectorsForm;
		TerminalForm terminalForm;
		/// <summary>
		/// Shared wait window. SEND_BYTES and ERASE show it around blocking device calls, and
		/// disconnect hides it.
		/// </summary>
		public PleaseWaitForm waitForm;
		/// <summary>
		/// Becomes true only when loadPBSpecs finds every mandatory item. loadPBSpecs clears it
		/// first, so after a failed reload it is false even though the PB_* fields may still hold
		/// older values.
		/// </summary>
		public bool PBSpecsAreLoaded;

///////////////////FUNCOES DA DLL////////////////////////////
		[System.Runtime.InteropServices.DllImport("AID.dll")]
        static extern uint FT_ListDevices();
		/// <summary>
		/// connect treats any return value other than 0 from FT_Open as a failed open and offers a
		/// retry.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("AID.dll")]
		static extern uint FT_Open();
		[System.Runtime.InteropServices.DllImport("AID.dll")]
		static extern uint FT_Close();
	
		/// <summary>
		/// The byte array is marshalled as a pointer to its first element, together with a byte
		/// count taken from the caller, not from the array.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("AID.dll")]
		static extern uint FT_Write([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)]byte[] p_data, ulong size);
		
		/// <summary>
		/// Callers read the first argument as the number of bytes waiting to be read. Only
		/// waitOnRxBuffer checks the return value, and it treats a nonzero value as a lost device.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("AID.dll")]
		static extern uint FT_GetStatus(ref ulong rxsize, ref ulong txsize);

		[System.Runtime.InteropServices.DllImport("AID.dll")]
        static extern uint FT_SetBitMode(byte mask, byte enable);
		
		/// <summary>
		/// RECEIVE_BYTES uses the returned value as the number of bytes actually copied into the
		/// array.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("AID.dll")]
        static extern uint FT_Read([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)]byte[] p_data, ulong size);
		
		[System.Runtime.InteropServices.DllImport("AID.dll")]
        static extern uint FT_EE_Read(ref ushort vid, ref ushort pid, ref ushort power);

		[System.Runtime.InteropServices.DllImport("AID.dll")]
		static extern uint FT_EE_Program(ushort power);
		
		[System.Runtime.InteropServices.DllImport("AID.dll")]
		static extern uint FT_EE_ProgramToDefault();
/////////////////////////FIM DAS FUNCOES DA DLL////////////////////////////////////

		// Interface components.
		private System.Windows.Forms.TextBox tbx_VID;
		private System.Windows.Forms.TextBox tbx_PID;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox tbx_Power;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		public System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.MenuItem menuBitstreams;
		private System.Windows.Forms.MenuItem menuUploadUserBitstream;
		private System.Windows.Forms.MenuItem menuUploadDefaultBitstream;
		private System.Windows.Forms.MenuItem menuData;
		private System.Windows.Forms.MenuItem menuUploadFile;
		private System.Windows.Forms.MenuItem menuDownloadData;
		private System.Windows.Forms.MenuItem menuEraseSectors;
		private System.Windows.Forms.MenuItem menuHelp;
		private System.Windows.Forms.MenuItem menuUserManual;
		private System.Windows.Forms.MenuItem menuAbout;
		private System.Windows.Forms.MenuItem menuBoard;
		private System.Windows.Forms.MenuItem menuProperties;
		private System.Windows.Forms.MainMenu menuMain;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.MenuItem menuTerminalWindow;
		private System.ComponentModel.Container components;
		private System.Windows.Forms.CheckBox ignorePBCB;
		private System.Windows.Forms.Button teminalWindowShortcutButton;
		private System.Windows.Forms.Button uploadUserBitstreamShortcutButton;
		private System.Windows.Forms.Button testesButton;
		private System.Windows.Forms.MenuItem menuEnglish;
		private System.Windows.Forms.MenuItem menuPortuguese;
		private System.Windows.Forms.MenuItem menuTools;
		private System.Windows.Forms.MenuItem menuInstall;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuUploadAlternativeBitstreams;

		// Prototyping board associated specifications.
		public uint PB_id;
		public string PB_name;
		public string PB_FPGA;
		/// <summary>
		/// ERASE reads this value as milliseconds: it waits this long plus MAX_COMMUNICATION_DELAY
		/// for the erase to finish.
		/// </summary>
		public uint PB_maxEraseTime;
		/// <summary>
		/// The exact byte count a bitstream must have, measured from its FF FF FF FF leader to the
		/// end of the file.
		/// </summary>
		public uint PB_bitstreamSize;
		public uint PB_bitstreamHeaderSize;
		/// <summary>
		/// In bytes; the highest real address is PB_flashSize-1, which endingAddress returns for
		/// the last sector.
		/// </summary>
		public uint PB_flashSize;
		public uint PB_userFlashSize;
		/// <summary>
		/// The starting addresses below are parsed from hexadecimal lines in the PBS file.
		/// </summary>
		public uint PB_defaultBitstreamSA;
		public uint PB_userBitstreamSA;
		public uint PB_maxNoOfAltBitstreams;
		/// <summary>
		/// Sized by MAX_NUMBER_OF_ALTERNATIVE_BITSTREAMS before its entries are filled in.
		/// </summary>
		public uint[] PB_altBitstreamsSAs;
		/// <summary>
		/// The user data area runs from here to PB_flashSize-1. The upload and download dialogs get
		/// their bounds as offsets from this address.
		/// </summary>
		public uint PB_userDataSA;
		/// <summary>
		/// noOfSectorWithAddress scans from the last entry down, so it finds the right sector only
		/// if these addresses are in ascending order.
		/// </summary>
		public uint[] PB_sectorsSAs;
		/// <summary>
		/// Index of the sector whose starting address equals PB_userDataSA; loadPBSpecs rejects a
		/// file that has no such sector.
		/// </summary>
		public uint PB_userFirstSector;

		// Support files locations.
		private string PBM_DIRECTORY; // Filled in the constructor.
		/// <summary>
		/// These filter strings are joined with '|' to build the filter lists of the file dialogs.
		/// </summary>
		public const string BITSTREAM_FILTER = "Bitstream file(*.bit)|*.bit";
		public const string PBS_FILES_FILTER = "Prototyping Board Specs file(*.pbs)|*.pbs";
		public const string ALL_FILES_FILTER = "All files (*.*)|*.*";
		/// <summary>
		/// Appended straight to PBM_DIRECTORY. For example, PBIdToPBSFilePath(2) yields StartupPath
		/// + "//PBS_files\\Board2.pbs".
		/// </summary>
		private const string PBS_FILES_DIRECTORY = "//PBS_files"; // Complementary to PBM_DIRECTORY.
		/// <summary>
		/// Unlike the other paths, getPBSpecsFilename opens PB_INDEX_FILE_PATH as written, so it
		/// resolves against the current directory rather than PBM_DIRECTORY.
		/// </summary>
		private const string LAST_TIME_VALUES_FILE_PATH = "ltvalues.pnv"; // Complementary to PBM_DIRECTORY.
		private const string PB_INDEX_FILE_PATH = "pbindex.pnv"; // Complementary to PBM_DIRECTORY.
		private const string ENGLISH_USER_MANUAL_PATH = "//PBM_user_manual_EN.pdf"; // Complementary to PBM_DIRECTORY.
		private const string PORTUGUESE_USER_MANUAL_PATH = "//PBM_user_manual_PT.pdf"; // Complementary to PBM_DIRECTORY.

		#endregion

		#region Construction, Destruction, Initialization and Load
		/// <summary>
		/// Each dialog is created once here with a reference to this form and reused by every later
		/// operation; Dispose releases them.
		/// </summary>
		public RppMainForm()
		{
			//
			// Required for Windows Form Designer support
			//

			InitializeComponent();

			// Elaborating other forms.
			uploadFileForm = new UploadDownloadForm(this,TransferVariant.UPLOAD);
			downloadDataForm = new UploadDownloadForm(this,TransferVariant.DOWNLOAD);
			uploadAlternativeBitstreamsForm = new UploadAlternativeBitstreamsForm(this);
			eraseSectorsForm = new EraseSectorsForm(this);
			terminalForm = new TerminalForm(this);
			waitForm = new PleaseWaitForm();

			// PBM_DIRECTORY must be set before PBIdToPBSFilePath is called below, because every
			// spec path starts with it.
			PBM_DIRECTORY = Application.StartupPath ;

			// Board unknown at startup.
			PBSpecsAreLoaded = false;

			// Loads the spec file for board id 1, since getPBId always returns 1. Until that file is
			// installed, the board stays unknown and connect offers to install it.
			if (File.Exists(PBIdToPBSFilePath(getPBId()))) loadPBSpecs(PBIdToPBSFilePath(getPBId()));
		}

		


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The dialogs created in the constructor are not part of components, so they are
			// disposed here explicitly, and only when disposing is true.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// The dialogs made in the constructor.
				uploadFileForm.Dispose();
				downloadDataForm.Dispose();
				uploadAlternativeBitstreamsForm.Dispose();
				eraseSectorsForm.Dispose();
				terminalForm.Dispose();
				waitForm.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RppMainForm));
			this.tbx_VID = new System.Windows.Forms.TextBox();
			this.tbx_PID = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.tbx_Power = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.menuMain = new System.Windows.Forms.MainMenu();
			this.menuBoard = new System.Windows.Forms.MenuItem();
			this.menuProperties = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuInstall = new System.Windows.Forms.MenuItem();
			this.menuBitstreams = new System.Windows.Forms.MenuItem();
			this.menuUploadUserBitstream = new System.Windows.Forms.MenuItem();
			this.menuUploadAlternativeBitstreams = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuUploadDefaultBitstream = new System.Windows.Forms.MenuItem();
			this.menuData = new System.Windows.Forms.MenuItem();
			this.menuUploadFile = new System.Windows.Forms.MenuItem();
			this.menuDownloadData = new System.Windows.Forms.MenuItem();
			this.menuTools = new System.Windows.Forms.MenuItem();
			this.menuTerminalWindow = new System.Windows.Forms.MenuItem();
			this.menuEraseSectors = new System.Windows.Forms.MenuItem();
			this.menuHelp = new System.Windows.Forms.MenuItem();
			this.menuUserManual = new System.Windows.Forms.MenuItem();
			this.menuEnglish = new System.Windows.Forms.MenuItem();
			this.menuPortuguese = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuAbout = new System.Windows.Forms.MenuItem();
			this.dragNDropL = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.ignorePBCB = new System.Windows.Forms.CheckBox();
			this.teminalWindowShortcutButton = new System.Windows.Forms.Button();
			this.uploadUserBitstreamShortcutButton = new System.Windows.Forms.Button();
			this.testesButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// tbx_VID
			// 
			this.tbx_VID.Location = new System.Drawing.Point(60, 180);
			this.tbx_VID.Name = "tbx_VID";
			this.tbx_VID.TabIndex = 18;
			this.tbx_VID.Text = "";
			// 
			// tbx_PID
			// 
			this.tbx_PID.Location = new System.Drawing.Point(60, 204);
			this.tbx_PID.Name = "tbx_PID";
			this.tbx_PID.TabIndex = 19;
			this.tbx_PID.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 184);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(40, 16);
			this.label2.TabIndex = 20;
			this.label2.Text = "VID";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 208);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(40, 16);
			this.label3.TabIndex = 21;
			this.label3.Text = "PID";
			// 
			// tbx_Power
			// 
			this.tbx_Power.Location = new System.Drawing.Point(60, 228);
			this.tbx_Power.Name = "tbx_Power";
			this.tbx_Power.TabIndex = 23;
			this.tbx_Power.Text = "";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 232);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(40, 16);
			this.label4.TabIndex = 24;
			this.label4.Text = "Power";
			// 
			// menuMain
			// 
			this.menuMain.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuBoard,
																					 this.menuBitstreams,
																					 this.menuData,
																					 this.menuTools,
																					 this.menuHelp});
			// 
			// menuBoard
			// 
			this.menuBoard.Index = 0;
			this.menuBoard.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuProperties,
																					  this.menuItem1,
																					  this.menuInstall});
			this.menuBoard.Text = "Board";
			// 
			// menuProperties
			// 
			this.menuProperties.Index = 0;
			this.menuProperties.Text = "Properties";
			this.menuProperties.Click += new System.EventHandler(this.menuProperties_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 1;
			this.menuItem1.Text = "-";
			// 
			// menuInstall
			// 
			this.menuInstall.Index = 2;
			this.menuInstall.Text = "New board...";
			this.menuInstall.Click += new System.EventHandler(this.menuPBoards_Click);
			// 
			// menuBitstreams
			// 
			this.menuBitstreams.Index = 1;
			this.menuBitstreams.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.menuUploadUserBitstream,
																							this.menuUploadAlternativeBitstreams,
																							this.menuItem2,
																							this.menuUploadDefaultBitstream});
			this.menuBitstreams.Text = "Bitstreams";
			// 
			// menuUploadUserBitstream
			// 
			this.menuUploadUserBitstream.Index = 0;
			this.menuUploadUserBitstream.Text = "Upload user bitstream...";
			this.menuUploadUserBitstream.Click += new System.EventHandler(this.menuUploadUserBitstream_Click);
			// 
			// menuUploadAlternativeBitstreams
			// 
			this.menuUploadAlternativeBitstreams.Index = 1;
			this.menuUploadAlternativeBitstreams.Text = "Upload alternative bitstreams...";
			this.menuUploadAlternativeBitstreams.Click += new System.EventHandler(this.menuUploadAlternativeBitstreams_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 2;
			this.menuItem2.Text = "-";
			// 
			// menuUploadDefaultBitstream
			// 
			this.menuUploadDefaultBitstream.Index = 3;
			this.menuUploadDefaultBitstream.Text = "Upload default bitstream...";
			this.menuUploadDefaultBitstream.Click += new System.EventHandler(this.menuUploadDefaultBitstream_Click);
			// 
			// menuData
			// 
			this.menuData.Index = 2;
			this.menuData.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuUploadFile,
																					 this.menuDownloadData});
			this.menuData.Text = "Data";
			// 
			// menuUploadFile
			// 
			this.menuUploadFile.Index = 0;
			this.menuUploadFile.Text = "Upload file...";
			this.menuUploadFile.Click += new System.EventHandler(this.menuUploadFile_Click);
			// 
			// menuDownloadData
			// 
			this.menuDownloadData.Index = 1;
			this.menuDownloadData.Text = "Download data...";
			this.menuDownloadData.Click += new System.EventHandler(this.menuDownloadData_Click);
			// 
			// menuTools
			// 
			this.menuTools.Index = 3;
			this.menuTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuTerminalWindow,
																					  this.menuEraseSectors});
			this.menuTools.Text = "Tools";
			// 
			// menuTerminalWindow
			// 
			this.menuTerminalWindow.Index = 0;
			this.menuTerminalWindow.Text = "Terminal window";
			this.menuTerminalWindow.Click += new System.EventHandler(this.menuTerminalWindow_Click);
			// 
			// menuEraseSectors
			// 
			this.menuEraseSectors.Index = 1;
			this.menuEraseSectors.Text = "Erase sectors...";
			this.menuEraseSectors.Click += new System.EventHandler(this.menuEraseSectors_Click);
			// 
			// menuHelp
			// 
			this.menuHelp.Index = 4;
			this.menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuUserManual,
																					 this.menuItem3,
																					 this.menuAbout});
			this.menuHelp.Text = "Help";
			// 
			// menuUserManual
			// 
			this.menuUserManual.Index = 0;
			this.menuUserManual.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.menuEnglish,
																							this.menuPortuguese});
			this.menuUserManual.Text = "User manual";
			this.menuUserManual.Click += new System.EventHandler(this.menuUserManual_Click);
			// 
			// menuEnglish
			// 
			this.menuEnglish.Index = 0;
			this.menuEnglish.Text = "English";
			this.menuEnglish.Click += new System.EventHandler(this.menuEnglish_Click);
			// 
			// menuPortuguese
			// 
			this.menuPortuguese.Index = 1;
			this.menuPortuguese.Text = "Portuguese";
			this.menuPortuguese.Click += new System.EventHandler(this.menuPortuguese_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 1;
			this.menuItem3.Text = "-";
			// 
			// menuAbout
			// 
			this.menuAbout.Index = 2;
			this.menuAbout.Text = "About PBM...";
			this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
			// 
			// dragNDropL
			// 
			this.dragNDropL.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(78)), ((System.Byte)(152)));
			this.dragNDropL.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.dragNDropL.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.dragNDropL.Location = new System.Drawing.Point(4, 4);
			this.dragNDropL.Name = "dragNDropL";
			this.dragNDropL.Size = new System.Drawing.Size(276, 88);
			this.dragNDropL.TabIndex = 67;
			this.dragNDropL.Text = "Click here to &upload an user bitstream";
			this.dragNDropL.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.dragNDropL.Click += new System.EventHandler(this.dragNDropL_Click);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(288, 8);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(64, 40);
			this.button1.TabIndex = 77;
			this.button1.Text = "enviar";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// ignorePBCB
			// 
			this.ignorePBCB.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(78)), ((System.Byte)(152)));
			this.ignorePBCB.Cursor = System.Windows.Forms.Cursors.Hand;
			this.ignorePBCB.ForeColor = System.Drawing.SystemColors.ControlLight;
			this.ignorePBCB.Location = new System.Drawing.Point(140, 116);
			this.ignorePBCB.Name = "ignorePBCB";
			this.ignorePBCB.Size = new System.Drawing.Size(128, 24);
			this.ignorePBCB.TabIndex = 87;
			this.ignorePBCB.Text = "bypass PB detection";
			// 
			// teminalWindowShortcutButton
			// 
			this.teminalWindowShortcutButton.Location = new System.Drawing.Point(180, 196);
			this.teminalWindowShortcutButton.Name = "teminalWindowShortcutButton";
			this.teminalWindowShortcutButton.Size = new System.Drawing.Size(128, 28);
			this.teminalWindowShortcutButton.TabIndex = 88;
			this.teminalWindowShortcutButton.Text = "Terminal Window";
			this.teminalWindowShortcutButton.Click += new System.EventHandler(this.teminalWindowShortcutButton_Click);
			// 
			// uploadUserBitstreamShortcutButton
			// 
			this.uploadUserBitstreamShortcutButton.Location = new System.Drawing.Point(180, 168);
			this.uploadUserBitstreamShortcutButton.Name = "uploadUserBitstreamShortcutButton";
			this.uploadUserBitstreamShortcutButton.Size = new System.Drawing.Size(128, 28);
			this.uploadUserBitstreamShortcutButton.TabIndex = 89;
			this.uploadUserBitstreamShortcutButton.Text = "Upload User Bitstream";
			this.uploadUserBitstreamShortcutButton.Click += new System.EventHandler(this.uploadUserBitstreamShortcutButton_Click);
			// 
			// testesButton
			// 
			this.testesButton.Location = new System.Drawing.Point(292, 48);
			this.testesButton.Name = "testesButton";
			this.testesButton.Size = new System.Drawing.Size(64, 40);
			this.testesButton.TabIndex = 90;
			this.testesButton.Text = "receber";
			this.testesButton.Click += new System.EventHandler(this.testesButton_Click);
			// 
			// RppMainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(284, 95);
			this.Controls.Add(this.testesButton);
			this.Controls.Add(this.uploadUserBitstreamShortcutButton);
			this.Controls.Add(this.teminalWindowShortcutButton);
			this.Controls.Add(this.ignorePBCB);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.tbx_Power);
			this.Controls.Add(this.tbx_PID);
			this.Controls.Add(this.tbx_VID);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.dragNDropL);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Menu = this.menuMain;
			this.Name = "RppMainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Tag = "";
			this.Text = "Prototyping Board Manager";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Runs the message loop until the main window closes.
			Application.Run(new RppMainForm());
		}

		#endregion

		/// <summary>
		/// Always returns 1, so every spec path derived from the board id points to Board1.pbs.
		/// </summary>
		private uint getPBId() {
		
			return 1;
		}

		#region GUI Operations
		/// <summary>
		/// Asks for a PBS file and validates it with loadPBSpecs, which also replaces the PB_*
		/// fields in memory. It then copies the file to Board&lt;PB_id&gt;.pbs, overwriting any
		/// earlier copy. Returns false if the user cancels. Any exception goes to handleException,
		/// which exits the application.
		/// </summary>
		private bool installPbsFile() {

			try {
				
				// Information message box
				MessageBox.Show("In order to install the new board, you must specify the location of the correspondent PBS file.\n\nClick to continue...","Information");
			
				// 'Select the PBS file...' dialog box.
				openFileDialog1.Filter=PBS_FILES_FILTER+"|"+ALL_FILES_FILTER;
				openFileDialog1.InitialDirectory=System.IO.Directory.GetCurrentDirectory();
				openFileDialog1.Title="Select the Prototyping Board Specs file...";
				
				// Load and test the files specs. 
				bool PBINSTALLED=false;
				// The loop repeats for an invalid file (loadPBSpecs shows its own error) and for a
				// file that is already the installed copy. Cancelling the dialog is the only way
				// to leave early.
				while(!PBINSTALLED)
					{
					// 'Select the PBS file...' dialog box.
					openFileDialog1.InitialDirectory=System.IO.Directory.GetCurrentDirectory();
					if (openFileDialog1.ShowDialog() != DialogResult.OK) 
						{	// Don't install it.
						return false;
						}
					// Test the file specs.
					if (loadPBSpecs(openFileDialog1.FileName)) // Try to load it into memory.
						{ 
						// PB_id is the id just read from the chosen file, so this compares the
						// chosen file with that board's install location. Full paths are compared
						// so the same file reached through different relative paths still matches.
						if (Path.GetFullPath(openFileDialog1.FileName) != Path.GetFullPath(PBIdToPBSFilePath(PB_id))) 
							{ // The PBS file is not installed yet.
							PBINSTALLED=true;
							}
						else 
							{
							MessageBox.Show("The following file is already installed:\n\n"+openFileDialog1.FileName+"\n\nPlease choose an external PBS file to install.","Error");
							}
						}
					}
				
				
				
				
				
			// Copy it to the PBS_files directory
			File.Copy(openFileDialog1.FileName,PBIdToPBSFilePath(PB_id),true);
			
			// Ask to show the specs.
			if (MessageBox.Show("\""+PB_name+"\" successfully installed.\n\nDisplay the prototyping board specifications?","Done",MessageBoxButtons.YesNo)==DialogResult.Yes) 
				{
				showPBSpecs();
				}
			return true;
			
			} catch (Exception e) {
				handleException(e);
				return false;
			}
		}
		

		#endregion

		#region Operation logic

		/// <summary>
		/// The index file alternates an id line with a file-name line. With lines "1", "a.pbs",
		/// "2", "b.pbs" and id 2, the method reads "1", skips "a.pbs", matches "2" and returns
		/// PBM_DIRECTORY+"b.pbs". A non-numeric id line makes uint.Parse throw.
		/// </summary>
		private string getPBSpecsFilename(uint prototyping_board_id) 
		{
			StreamReader rd=new StreamReader(PB_INDEX_FILE_PATH);
			try {
				string str;
				while ((str=rd.ReadLine())!=null) {
					if (uint.Parse(str)==prototyping_board_id) {
						// The name is appended with no separator, so the stored file name must
						// begin with its own path separator.
						return PBM_DIRECTORY+rd.ReadLine();
					}
					// Skips the file-name line that belongs to an id that did not match.
					rd.ReadLine();
				}
			} finally {
				rd.Close();
			}

			// If it gets here, the requested prototyping board has not been installed (no specs file found for it).
			MessageBox.Show("The prototyping board (ID="+prototyping_board_id+") has not been installed.","Error");
			// The exception carries no message; the caller must catch it after the error box has
			// been shown.
			throw new Exception();
		}

		private string PBIdToPBSFilePath(uint id) {
			// Example: id 3 gives StartupPath + "//PBS_files\\Board3.pbs".
			return PBM_DIRECTORY+PBS_FILES_DIRECTORY+"\\Board"+Convert.ToString(id)+".pbs" ;
		}

		/// <summary>
		/// The PBS format is a key line followed by its value line or lines. Each recognised key
		/// consumes the lines after it, so a value line is never itself tested as a key. A
		/// malformed number throws out of the method after the finally block closes the reader, and
		/// PBSpecsAreLoaded stays false.
		/// </summary>
		private bool loadPBSpecs(string pb_specs_filename) {
			// One flag per mandatory item. item[11] is set only when some sector starting address
			// equals the user data address.
			bool[] item = new bool[14]; // Don't forget to update this if a new prototyping board spec item needs to be mandatory.
			// The item default state is false which is checked at runtime. 

			PBSpecsAreLoaded=false; // Don't display the PB specs, so the load can be tested.

			StreamReader rd=new StreamReader(pb_specs_filename);
			try {
				string str;
				while ((str=rd.ReadLine())!=null) {
					if (str.CompareTo("PROTOTYPING_BOARD_ID")==0) {
						PB_id=uint.Parse(rd.ReadLine());
						item[13]=true;
					}
					if (str.CompareTo("PROTOTYPING_BOARD_NAME")==0) {
						PB_name=rd.ReadLine();
						item[0]=true;
					}
					if (str.CompareTo("FPGA_DESCRIPTION")==0) {
						PB_FPGA=rd.ReadLine();
						item[1]=true;
					}
					if (str.CompareTo("FLASH_SIZE")==0) {
						PB_flashSize=uint.Parse(rd.ReadLine());
						item[2]=true;
					}
					if (str.CompareTo("MAX_ERASE_TIME")==0) {
						PB_maxEraseTime=uint.Parse(rd.ReadLine());
						item[3]=true;
					}
					if (str.CompareTo("BITSTREAM_SIZE")==0) {
						PB_bitstreamSize=uint.Parse(rd.ReadLine());
						item[4]=true;
					}
					if (str.CompareTo("DEFAULT_BITSTREAM_STARTING_ADDRESS")==0) {
						// Addresses are plain hex digits. NumberStyles.HexNumber does not accept a
						// "0x" prefix, so a prefixed value makes uint.Parse throw.
						PB_defaultBitstreamSA=uint.Parse(rd.ReadLine(),System.Globalization.NumberStyles.HexNumber);
						item[5]=true;
					}
					if (str.CompareTo("USER_BITSTREAM_STARTING_ADDRESS")==0) {
						PB_userBitstreamSA=uint.Parse(rd.ReadLine(),System.Globalization.NumberStyles.HexNumber);
						item[6]=true;
					}
					if (str.CompareTo("USER_DATA_STARTING_ADDRESS")==0) {
						PB_userDataSA=uint.Parse(rd.ReadLine(),System.Globalization.NumberStyles.HexNumber);
						item[7]=true;
					}
					if (str.CompareTo("MAX_NUMBER_OF_ALTERNATIVE_BITSTREAMS")==0) {
						PB_maxNoOfAltBitstreams=uint.Parse(rd.ReadLine());
						// The array is sized here, so this key must come before
						// ALTERNATIVE_BITSTREAMS_STARTING_ADDRESSES. Otherwise item[8] is still
						// false, the address lines are scanned as keys, and item[9] never gets
						// set.
						PB_altBitstreamsSAs=new uint[PB_maxNoOfAltBitstreams];
						item[8]=true;
					}
					if (str.CompareTo("ALTERNATIVE_BITSTREAMS_STARTING_ADDRESSES")==0 && item[8]) {
						// Reads exactly PB_maxNoOfAltBitstreams lines, one hex address per line.
						for (int i=0;i<PB_altBitstreamsSAs.Length;i++) {
							PB_altBitstreamsSAs[i]=uint.Parse(rd.ReadLine(),System.Globalization.NumberStyles.HexNumber);
						}
						item[9]=true;
					}
					if (str.CompareTo("NUMBER_OF_SECTORS")==0) {
						// The same ordering rule applies: NUMBER_OF_SECTORS must come before
						// SECTORS_STARTING_ADDRESSES.
						PB_sectorsSAs=new uint[uint.Parse(rd.ReadLine())];
						item[10]=true;
					}
					if (str.CompareTo("SECTORS_STARTING_ADDRESSES")==0 && item[10]) {
						for (int i=0;i<PB_sectorsSAs.Length;i++) {
							PB_sectorsSAs[i]=uint.Parse(rd.ReadLine(),System.Globalization.NumberStyles.HexNumber);
							// Compares against PB_userDataSA as it stands at this point, so
							// USER_DATA_STARTING_ADDRESS must appear earlier in the file for
							// item[11] to be set.
							if (PB_sectorsSAs[i]==PB_userDataSA) {
								PB_userFirstSector=(uint)i;
								item[11]=true; 
							}
						}
						item[12]=true;
					}
				}
			} finally {
				rd.Close();
				rd.Dispose();
			}
			// One missing flag rejects the whole file, but fields assigned earlier in this load
			// keep their new values. Only PBSpecsAreLoaded shows whether the load succeeded.
			for (int i = 0; i < item.Length; i++)
				if (!item[i]) {
					MessageBox.Show("The following file is not a valid PBS file: \n\n"+ pb_specs_filename,"Error");
					return false;
				}
			PBSpecsAreLoaded=true;
			return true;
		}

		/// <summary>
		/// Repeats until exactly one device is listed or the user cancels. With one device it
		/// reloads the installed specs, if present, and returns the result of confirmSynchro.
		/// Otherwise it returns false.
		/// </summary>
		private bool detectBoard() {
			uint res;
			string msg="";

			// Connection on init.
			do
			{
				// res is unsigned, so the "less than 1" branch is taken only for 0; any count
				// above 1 gets the "leave only 1 attached" message.
				res=FT_ListDevices();

				if (res==1)
				{ // OK: a board was detected.
					// Load the specs table into memory, once the board is installed.
					if (File.Exists(PBIdToPBSFilePath(getPBId()))) loadPBSpecs(PBIdToPBSFilePath(getPBId()));

					// Check for synchronization.
					return confirmSynchro();
				}
				else if (res<1)
				{
					msg="No device detected.\nPlease attach one and then click 'Retry' to proceed.";
				}
				else if (res>1)
				{
					msg=res.ToString()+" devices detected.\nPlease leave attached only 1 and then click 'Retry' to proceed.";
				}
			}
			while (MessageBox.Show(msg,"Error",MessageBoxButtons.RetryCancel).CompareTo(DialogResult.Retry)==0);

			return false; // User clicked cancel.
		}

		/// <summary>
		/// Returns true once the device is open, its status queues are empty and the specs are
		/// loaded. With the bypass box checked, no device is opened and the result is simply
		/// whether Board1.pbs loads. Each failure path after FT_Open closes the device before
		/// returning false.
		/// </summary>
		public bool connect()
		{
	
			// Closing first means the open below starts from a closed device, even if an earlier
			// operation left it open.
			FT_Close();
			if (ignorePBCB.Checked)
			{
				return loadPBSpecs(PBIdToPBSFilePath(1));
			}

			uint res;
			do 
			{ // Until connectected.
				
				uint nm;
	
				// Checks the exist of the conform device.
				nm = FT_ListDevices();
				// Waits, with Retry/Cancel prompts, until exactly one device is listed. Cancel
				// returns false before any open is attempted.
				while (nm != 1) 
				{
					if (MessageBox.Show((nm<1) ? "No prototyping board detected.\nPlease, attach one to continue." : "Alternative devices connected. Make sure only one device is attached to continue.","Unable to connect",MessageBoxButtons.RetryCancel) !=DialogResult.Retry)
					{
						return false; //click in the cancel	
					}
          
					nm = FT_ListDevices();
				}
			
				// Connects to the device.
				res = FT_Open();
				// A failed open is closed again, and Retry restarts from the device count check.
				if(res!=0)
				{//no confirm...
					FT_Close();
					if (MessageBox.Show("Unable to connect with the prototyping board.\nPlease, reset the board to retry.","Unable to connect",MessageBoxButtons.RetryCancel) !=DialogResult.Retry)
					{
						return false; //click in the cancel
					}
				
				}
			
			} while(res!=0) ;//click in the retry

			ulong rx=0, tx=0;

			// Bytes already waiting in either direction right after opening are treated as an
			// unresponsive board, and the connection is dropped.
			FT_GetStatus(ref rx,ref tx);
			if(rx!=0 || tx !=0)
			{ 
				FT_Close();
				MessageBox.Show("The prototyping board is not responding as expected.\nPlease, reset the board and then try again.","Error");
				return false;
			}
  

		

			string pbs_filename=PBIdToPBSFilePath(getPBId());
			// Check for a PBS file.
			if (!File.Exists(pbs_filename)) {
				if (MessageBox.Show("The connected prototyping board has not been installed yet.\n\nDo you wish to install it now?","New board",MessageBoxButtons.OKCancel)!=DialogResult.OK) {
					FT_Close();
					return false;
				}
				else {
					// installPbsFile copies the chosen file to Board<PB_id>.pbs, while this reload
					// reads the fixed Board1 path. The two match only when the installed file
					// declares id 1.
					if (!installPbsFile()) { FT_Close(); return false; }
					if (!loadPBSpecs(pbs_filename)) {
						FT_Close();
						MessageBox.Show("You'll need to reinstall the PBS file via the "+menuBoard.Text+" menu in order to use this board.","Information");
						return false;
					}
				}		
			} else {
				if (!loadPBSpecs(pbs_filename)) {
					FT_Close();
					MessageBox.Show("You'll need to reinstall the PBS file via the "+menuBoard.Text+" menu in order to use this board.","Information");
					return false;
				}
			}
			
		
			
			return true;
		}

		/// <summary>
		/// The wait window is hidden first, so one left open by an interrupted send or erase does
		/// not stay on screen.
		/// </summary>
		public void disconnect()
		{
			waitForm.hideFeedback();
			FT_Close();
		}
		
		/// <summary>
		/// Fails if no device is listed. Otherwise it sends a one-byte read at uploadStartAddr
		/// through readFromPB and reports a false result as lost synchronization.
		/// </summary>
		private bool confirmSynchro() {
			ulong txdata = 0, rxdata = 0;

			// Confirm butt nothing changed related to device communication interface.
			if (FT_ListDevices() < 1) {
				MessageBox.Show("No prototyping board detectedand choose '' from the '"+menuBoard.Text+"' menu.\n\n"
					+"  * An incompatible default bitstream eventually uploaded (in menuExpertMode?) would cause this error to persist.",
					"Error");
				return false;
			}
			//check status
			FT_GetStatus(ref txdata,ref rxdata);
			if (false == readFromPB(new byte[1],uploadStartAddr)) {
				MessageBox.Show("The "+PB_name+" board is unsynchronized.\nReset the board and choose '' from the '"+menuBoard.Text+"' menu.\n\n"
					+"  * An incompatible default bitstream eventually uploaded (in menuExpertMode?) would cause this error to persist.",
					"Error");
				return false;
			}
			//ok		
			return true;
		}
		
		private bool loadLastTimeValues() {
			//(RESERVED)
			MessageBox.Show("Load Last Time Values\nEsta funcao ainda n foi definida!");
			return true;
		}

		/// <summary>
		/// Loads Board1.pbs and shows its name, flash size and bitstream size.
		/// </summary>
		private void experimentsButton_Click(object sender, System.EventArgs e)
		{
			loadPBSpecs(PBIdToPBSFilePath(1));
			MessageBox.Show(PB_name+"\n"+PB_flashSize.ToString()+"\n"+PB_bitstreamSize.ToString()+"\n");
		}

		private bool writeToPB(byte[] data, uint flashAddress)
 		{
			sendMsg(MSG.WRITE_OP);
			
			// Send the address section to write.
			sendRealAddress(flashAddress);
			sendRealAddress(flashAddress+(uint)data.Length-1);
				
			// Receive OK. Can't proceed?
			MSG msg=MSG.OK;
			if (msg==MSG.JUMPER_ERROR)	
				MessageBox.Show("Operation denied by the "+PB_name+".\nThe targetted sectors are write-protected.\nA jumper must be used in order to override this protection.");
			return false;
		}

		private bool readFromPB(byte[] data, uint flashAddress)
		{ 
			// Sends the opcode and then the inclusive start and end addresses as two separate
			// 3-byte groups. Then it reads data.Length bytes directly with FT_Read, without going
			// through RECEIVE_BYTES.
			sendMsg(MSG.READ_OP);

			// Send the address section to read.
			sendRealAddress(flashAddress);
			// The end address is inclusive. A one-byte read at 0x10 sends 0x000010 twice.
			sendRealAddress(flashAddress+(uint)data.Length-1);

			// Receive the data.
			FT_Read(data,(uint)data.Length);

			MSG msg=MSG.OK;
			if (msg!=MSG.OK) return false;
  				
			return true;
		}

		/// <summary>
		/// sendMsg and sendOP below are identical: each sends a single opcode byte through
		/// SEND_BYTES.
		/// </summary>
		private void sendMsg(MSG msg)
		{
			byte[] b={(byte)msg}; 
			SEND_BYTES(b,1);
		}

		private void sendOP(MSG op) 
		{ // A wrapper for a called of SEND_BYTES method.
			byte[] opByte={(byte)op}; 
			SEND_BYTES(opByte,1);
		}
		
		private void sendRealAddress(uint fa)
		{//send an address [3 bytes]

			// Sends a 24-bit big-endian address; bits above 23 are dropped. For example,
			// 0x12345678 goes out as 34 56 78.
			byte[] addrBytes={(byte)(fa >> 16), (byte)(fa >> 8), (byte)fa}; 
			SEND_BYTES(addrBytes,3);
		}

		#endregion
		
		// The next three methods are related to bitstream upload.
		private byte[] selectBitstream(BitstreamVariant variant) {

			// Bitstream file selection.
			openFileDialog1.InitialDirectory=System.IO.Directory.GetCurrentDirectory();
			openFileDialog1.Filter=BITSTREAM_FILTER+"|"+ALL_FILES_FILTER;
			// Any variant other than DEFAULT and USER is treated as an alternative bitstream.
			switch (variant) {
				case BitstreamVariant.DEFAULT: 
					openFileDialog1.FileName=defaultBitstreamFilename;
					openFileDialog1.Title="Select default bitstream file...";
					break;
				case BitstreamVariant.USER:
					openFileDialog1.FileName=userBitstreamFilename;
					openFileDialog1.Title="Select user bitstream file...";
					break;
				default:
					openFileDialog1.FileName=alternativeBitstreamFilename;
					openFileDialog1.Title="Select alternative bitstream file...";
					break;
			}
			
			// Valid .bit check. Search for four times FF in a row
			System.IO.Stream thefile;
			// Repeats until a file passes both checks. Cancelling the dialog returns null.
			while (true) {
				
				openFileDialog1.InitialDirectory=System.IO.Directory.GetCurrentDirectory();
				if (openFileDialog1.ShowDialog() != DialogResult.OK) return null;
				thefile=openFileDialog1.OpenFile() ;
				{ // Search for the beginning of the bitstream into file.
					// Counts down consecutive 0xFF bytes and resets on any other byte. With 00 FF
					// FF 00 FF FF FF FF 30, the scan stops right after the fourth FF of the second
					// run. A file ending before four FFs in a row leaves the counter above 0 and
					// is rejected.
					int numOfSequentialFoundFFs=4;
					while (thefile.Position<thefile.Length && numOfSequentialFoundFFs>0) {
						byte[] test={0};
						thefile.Read(test,0,1);
						if (test[0] == 255) 
							numOfSequentialFoundFFs--;
						else numOfSequentialFoundFFs=4;						
					}
					if (numOfSequentialFoundFFs!=0) {
						MessageBox.Show("The selected file is not a valid bitstream file.\nPlease choose another one.","Error");
						thefile.Close();
						continue;
					}
					// Position-4 is the offset where the leader begins, so this is the number of
					// bytes from the leader to the end of the file. With the leader at offset 100,
					// the file must be exactly 100+PB_bitstreamSize bytes long.
					if (thefile.Length-(thefile.Position-4)!=PB_bitstreamSize) { 
						MessageBox.Show("The size of the selected file does not match the size for this prototyping board's FPGA.\nPlease choose another one.","Error");
						thefile.Close();
						continue;
					}
					else break;
				}
			} // End of valid .bit check.

			// Read the bitstream from the selected file.
			thefile.Position-=4; // Bring back the '0xFFFFFFFF' leader.
			// The leader is included, so the returned array starts with FF FF FF FF and holds
			// exactly PB_bitstreamSize bytes.
			byte[] b=new byte[PB_bitstreamSize];
			thefile.Read(b,0,b.Length);
			thefile.Close();
			return b;
		}

		private uint selectBitstreamSA(BitstreamVariant bsVariant) {
			switch (bsVariant) {
				case BitstreamVariant.DEFAULT: return PB_defaultBitstreamSA;
				case BitstreamVariant.USER: return PB_userBitstreamSA;
				// Used for every alternative variant; alternativeBitstreamNumber must be set
				// before the call.
				default: return PB_altBitstreamsSAs[alternativeBitstreamNumber];
			}
		}

		/// <summary>
		/// Connects, lets the user pick a bitstream, then erases the target sectors and writes the
		/// bitstream at the variant's starting address. On the normal path it disconnects whether
		/// the upload succeeded, failed or was cancelled. An exception disconnects and then exits
		/// the application through handleException.
		/// </summary>
		public void uploadBitstream(BitstreamVariant bsVariant) {

			try {
				if (connect()) { // Try to establish an initial synchronization.
					byte[] bitstreamContent=selectBitstream(bsVariant);
					if (bitstreamContent!=null) {
						// Bitstreams are written with swap=true, which selects WRITE_SWAP_OP instead of
						// WRITE_OP.
						if (UPLOAD(bitstreamContent,bitstreamContent.Length,selectBitstreamSA(bsVariant),true)) {
							MessageBox.Show("Bitstream upload complete.","Information");
						}
					}
					disconnect();
				}
			} catch (Exception e) {
				disconnect(); // Unresolved situation.
				handleException(e);
			}

		}

		private void uploadFile() {
			openFileDialog1.InitialDirectory=System.IO.Directory.GetCurrentDirectory();
			openFileDialog1.Filter=ALL_FILES_FILTER;
			openFileDialog1.FileName=uploadFilename;
			openFileDialog1.ShowDialog();
			fileToUpload=openFileDialog1.OpenFile();
			uploadFileForm.eaNUD.Value=uploadFileForm.saNUD.Value+fileToUpload.Length;
			uploadFileForm.ShowDialog();
		}

		// Event handlers
		private void RppMainForm_Load(object sender, System.EventArgs e)
		{
			// If failed, the connection initialization will be blocked = The application principal interface is not deployer.
			detectBoard(); 

			// Runs whatever detectBoard returned.
			loadLastTimeValues();
		}

		private void RppMainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
    	}

		private void showParameterSet(ParametersVariant variant){
		}
								
		private void button1_Click(object sender, System.EventArgs e)
		{
		}
		#region Menu Events Handling
		private void handleUnavailableFunctionality()
		{
			MessageBox.Show("Sorry, this functionality is not available in this software version.","Functionality not available");
		}

		private void menuUploadUserBitstream_Click(object sender, System.EventArgs e)
		{
    		uploadBitstream(BitstreamVariant.USER);
		}

		private void menuUploadDefaultBitstream_Click(object sender, System.EventArgs e)
		{
			// Only a Yes answer proceeds. The upload then targets PB_defaultBitstreamSA.
			if (MessageBox.Show("This operation overwrites the default bitstream currently in the the prototyping board's flash protected area.\nIf you proceed, this application will most certainly no longer be able to communicate with the board.\nFor more information about the default bitstream, please refer to the manual.\n\nAre you sure you want to replace the default bitstream?","Warning",MessageBoxButtons.YesNo)==DialogResult.Yes) {
				uploadBitstream(BitstreamVariant.DEFAULT);
			}
		}

		private void menuUploadAlternativeBitstreams_Click(object sender, System.EventArgs e)
		{
			try {
				if (connect()) {
						// The dialog opens only if prepare() returns true. Either way the device
						// is disconnected afterwards.
						if (uploadAlternativeBitstreamsForm.prepare()) {
							openFileDialog1.InitialDirectory=System.IO.Directory.GetCurrentDirectory();
							uploadAlternativeBitstreamsForm.ShowDialog();
						}
					disconnect();
				}
			} catch (Exception exception) {
				disconnect(); // Unresolved situation.
				handleException(exception);
			}
		}


		private void menuReDetect_Click(object sender, System.EventArgs e)
		{
			detectBoard();
		}

		/// <summary>
		/// Keeps asking until the chosen file has at least 1 byte and no more than
		/// PB_flashSize-PB_userDataSA bytes, or until the user cancels, which disconnects and
		/// returns.
		/// </summary>
		private void menuUploadFile_Click(object sender, System.EventArgs e)
		{
			try {
				if (connect()) { // Try to establish an initial synchronization.
					openFileDialog1.InitialDirectory=System.IO.Directory.GetCurrentDirectory();
					openFileDialog1.Filter=ALL_FILES_FILTER;
					openFileDialog1.Title="Select file to upload...";
					bool fileSelectionOk=false;
					while (!fileSelectionOk) {
						openFileDialog1.InitialDirectory=System.IO.Directory.GetCurrentDirectory();
						if (openFileDialog1.ShowDialog() != DialogResult.OK) {
							disconnect();
							return;
						}
						fileToUpload=openFileDialog1.OpenFile();
						if (fileToUpload.Length>PB_flashSize-PB_userDataSA)
							MessageBox.Show("The selected file exceeds the flash user data area size.\nPlease select another file to proceed.","Error");
						else if (fileToUpload.Length<1)
							MessageBox.Show("The size of the selected file is null.\nPlease select another file to proceed.","Error");
						else fileSelectionOk=true;
						// Rejected files are closed before the next choice, so only the accepted
						// stream stays open.
						if (!fileSelectionOk)fileToUpload.Close();
					}
					// With a 0x300000-byte user area and a 0x1000-byte file, this passes 0,
					// 0x2FF000, 0xFFF and 0x2FFFFF: the range where the file can start and the
					// range where it can end, both as offsets within the user area.
					uploadFileForm.setNUDsConstraints(0,(uint)(PB_flashSize-PB_userDataSA-fileToUpload.Length),(uint)(fileToUpload.Length-1),(PB_flashSize-PB_userDataSA-1));
					uploadFileForm.ShowDialog();
					// The stream stays open for the whole modal dialog and is closed only after it
					// returns.
					fileToUpload.Close();
					fileToUpload.Dispose();
					disconnect();
				}
			} catch (Exception exception) {
				disconnect(); // Unresolved situation... <!
				handleException(exception);
			}
		}

		private void menuDownloadData_Click(object sender, System.EventArgs e)
		{
			try {
				if (connect()) { // Try to establish an initial synchronization.
					// Both ranges cover the whole user data area as offsets, from 0 to its size
					// minus 1.
					downloadDataForm.setNUDsConstraints(0,(PB_flashSize-PB_userDataSA-1),0,(PB_flashSize-PB_userDataSA-1));
					downloadDataForm.ShowDialog();
					disconnect();
				}
			} catch (Exception exception) {
				disconnect(); // Unresolved situation... <!
				handleException(exception);
			}
		}

		private void menuEraseSectors_Click(object sender, System.EventArgs e)
		{
			try {
				if (connect()) { // Try to establish an initial synchronization.
					// The erase dialog opens only if prepare() returns true. The device is
					// disconnected in both cases.
					if (eraseSectorsForm.prepare()) eraseSectorsForm.ShowDialog();
					disconnect();
				}
			} catch (Exception exception) {
				disconnect(); // Unresolved situation... <!
				handleException(exception);
			}
		}
		private void menuPBoards_Click(object sender, System.EventArgs e)
		{
			// Installing a board needs no connection; the result is ignored here.
			installPbsFile();
		}

		private void menuUserManual_Click(object sender, System.EventArgs e)
		{
			// Executa o manual Local
			System.Diagnostics.Process p = new System.Diagnostics.Process ();
			p.StartInfo.FileName="D:\\PhD\\Reconfigurator\\DOCUMENTATION\\PBM User Manual.rtf";
			p.StartInfo.ErrorDialog=true;
			p.Start();
		}

		private void menuAbout_Click(object sender, System.EventArgs e)
		
		{
			MessageBox.Show("\nPrototyping Board Manager\nv1.0 (beta) 2006\n\nJohn Doe\nPhD student on Electrotechnic Engineering\njdoe@mail.example\n\nSample Department / Sample Institute\nSample University\nPortugal","About PBM");
		}

		private void menuProperties_Click(object sender, System.EventArgs e)
		{
			try {
				
				// connect() reloads the specs from the installed file, so the values shown are the
				// ones on disk at this moment.
				if (connect()) { // Try to establish an initial synchronization.
					showPBSpecs();
					disconnect();
				}
			} catch (Exception exception) {
				disconnect(); // Unresolved situation... <!
				handleException(exception);
			}
		}
		
		/// <summary>
		/// Shows the main values first, with addresses in lowercase hexadecimal from
		/// Convert.ToString(value,16). The sector list appears in a second box only if the user
		/// answers Yes.
		/// </summary>
		private void showPBSpecs() {
			string message="\n Prototyping board name: "+PB_name; 
			message+="\n FPGA: "+PB_FPGA;
			message+="\n\n Flash size: "+PB_flashSize.ToString();
			message+="\n Bitstream size: "+PB_bitstreamSize.ToString();
			message+="\n\n Default bitstream real starting address: 0x"+Convert.ToString(PB_defaultBitstreamSA,16);
			message+="\n User bitstream real starting address: 0x"+Convert.ToString(PB_userBitstreamSA,16);
			message+="\n User data real starting address: 0x"+Convert.ToString(PB_userDataSA,16);
			message+="\n\n\nDisplay sector-related information?";
			
			if (MessageBox.Show(message, "Prototyping board specifications",MessageBoxButtons.YesNo)==DialogResult.Yes) {
				message=" Number of sectors: "+PB_sectorsSAs.Length.ToString();
				
				message+="\n\n Sectors real starting addresses:";
				for (int i=0;i<PB_sectorsSAs.Length;i++) {
					message+="\n    "+i+":\t0x "+Convert.ToString(PB_sectorsSAs[i],16)+"\t";
				}
				MessageBox.Show(message,"Sector information");
			}
		}
		#endregion
		
		private void menuReDetect_Click_1(object sender, System.EventArgs e)
		{
		}

		// Utility methods.
		
		#region For Proper Sector Management

		public int noOfSectorWithAddress(uint realAddress)
		{
			// Returns the highest sector whose start is at or below the address. With starts 0,
			// 0x10000 and 0x20000, address 0x1ABCD gives 1. An address below every start shows an
			// error and falls back to the last sector.
			for (int i=PB_sectorsSAs.Length-1;i>=0;i--)
			{
				if (realAddress>=PB_sectorsSAs[i]) return i;
			}
			// The following shouldn't happen, unless someone tampers with the prototyping board specifications.
			MessageBox.Show("Error determining the sector containing real address 0x"+Convert.ToString(realAddress,16)+".\nThe prototyping board specifications might be corrupt.","Error");
			return PB_sectorsSAs.Length-1;
		}

		public uint startingAddress(int sectorNumber)
		{
			// An invalid number returns PB_flashSize after a message, a value one past the highest
			// real address.
			if (sectorNumber<0 || sectorNumber>=PB_sectorsSAs.Length) {
				MessageBox.Show("Error determining the starting address of sector "+Convert.ToString(sectorNumber)+".\nThe sector number is invalid.","Error");
				return PB_flashSize;
			}
			return PB_sectorsSAs[sectorNumber];
		}

		public uint endingAddress(int sectorNumber)
		{
			if (sectorNumber<0 || sectorNumber>=PB_sectorsSAs.Length) {
				MessageBox.Show("Error determining the ending address of sector "+Convert.ToString(sectorNumber)+".\nThe sector number is invalid.","Error");
				return PB_flashSize;
			}
			// End addresses are inclusive. With starts 0, 0x10000 and 0x20000, sector 1 ends at
			// 0x1FFFF and sector 2 ends at PB_flashSize-1.
			if (sectorNumber==PB_sectorsSAs.Length-1) return PB_flashSize-1;
			return PB_sectorsSAs[sectorNumber+1]-1;
		}

		public bool UPLOAD(byte[] data, int count, uint realSA, bool swap) {
			// Erases every sector from the one holding realSA to the one holding the last byte.
			// Math.Max keeps a count of 0 from moving the end below realSA. With 64 KB sectors,
			// realSA 0x1F000 and count 0x2000 end at 0x20FFF, so sectors 1 and 2 are both erased
			// in full.
			for (int sect=noOfSectorWithAddress(realSA);sect<=noOfSectorWithAddress(realSA+(uint)Math.Max(count-1,0));sect++) {
				if (!ERASE_SECTOR(sect)) return false;
				
			}
			// WRITE sends all of data. Every caller here passes data.Length as count, which keeps
			// the announced end address in line with the bytes sent.
			return WRITE(realSA,realSA+(uint)count-1,data,swap);
		}

		public bool SAFE_UPLOAD(byte[] data, int count, uint realSA) {
			// Test the received parameters.
			if (count<1) {
				MessageBox.Show("Upload size not positive.\nSkipping this task.","Warning");
				return true;
			}

			// Backup sector contents.
			uint ea=realSA+(uint)count-1;
			// With 64 KB sectors, realSA 0x10100 and count 0x200 give ea 0x102FF. The backup
			// covers 0x10000 to 0x1FFFF: 0x100 bytes before the data and 0xFD00 after it, which
			// with the data fill a 0x10000-byte block.
			uint backupSectorStartingAddress=startingAddress(noOfSectorWithAddress(realSA));
			uint backupSectorEndingAddress=endingAddress(noOfSectorWithAddress(ea));

			int beforeCount=(int)(realSA-backupSectorStartingAddress);
			int afterCount=(int)(backupSectorEndingAddress-ea);
			byte[] before=new byte[beforeCount]; 
			byte[] after=new byte[afterCount]; 
			byte[] writeblock=new byte[backupSectorEndingAddress-backupSectorStartingAddress+1];

			// The before-part is read only when it is non-empty, that is, when realSA is not
			// already at a sector start; the same applies to the after-part.
			if (backupSectorStartingAddress!=realSA) {
				if (!READ(backupSectorStartingAddress,realSA-1,before)) return false;
			}
			if (backupSectorEndingAddress!=ea) {
				if (!READ(ea+1,backupSectorEndingAddress,after)) return false;
			}

			// Compose part to overwrite.
			for (int i=0;i<beforeCount;i++) writeblock[i]=before[i];
			// Copies count bytes from data, so data must hold at least count bytes.
			for (int i=0;i<count;i++) writeblock[beforeCount+i]=data[i];
			for (int i=0;i<afterCount;i++) writeblock[beforeCount+count+i]=after[i];

			// Write in flash restoring the sector's contents including updated values.
			return UPLOAD(writeblock,writeblock.Length,backupSectorStartingAddress,false);
		}

		#endregion

		/// <summary>
		/// The form is shown modeless and returned at once, so the caller must update and close it.
		/// </summary>
		public ProgressBarForm showProgressBarForm(int max) {
			ProgressBarForm pb=new ProgressBarForm();
			pb.progressBar1.Minimum=0;
			pb.progressBar1.Maximum=max; 
			pb.progressBar1.Value=0;
			pb.Show();
			return pb;
		}

		#region I/O Operation

		// Communication interface handling system calls ----------------------
		public bool RECEIVE_BYTES(byte[] bytes, int offset, int count) {
			// Check parameters.
			if (bytes.Length<offset+count) {
				MessageBox.Show("Error in function RECEIVE_BYTES:\n\nInvalid arguments:\n - Array length: "+bytes.Length+"\n  - Offset: "+offset+"\n - Count: "+count,"Error");
				return false;
			}

			// Prepare to retrieve all requested bytes.
			int thisOffset=offset; // Recycled in both 'while' cycles to retrieve multi-frame transmissions.
			// Fills bytes[offset..offset+count) in as many passes as needed. Each pass reads what
			// the driver reports as waiting, capped at what is still missing. For example, count
			// 10 with 4 bytes waiting, then 6, takes two passes. If nothing is waiting, it waits
			// MAX_COMMUNICATION_DELAY once and aborts if still nothing has arrived.
			int received=0; 
			ulong txdata=0, rxdata=0;

			// If no bytes were already available, wait for at most "MAX_COMMUNICATION_DELAY" milliseconds and check again.
			while (thisOffset<offset+count) {
				FT_GetStatus(ref rxdata,ref txdata);
				if (rxdata<1) { // Nothing received.
					System.Threading.Thread.Sleep(MAX_COMMUNICATION_DELAY);
					// Check again.
					FT_GetStatus(ref rxdata,ref txdata);
					if (rxdata<1) { // Halt, data was not solicitated.
						// Listing the devices again tells a detached board apart from one that
						// stopped answering; both abort the read with false.
						if (FT_ListDevices()<1) 
							MessageBox.Show("The prototyping board has been detached.\nAborting operation.","Error");
						else MessageBox.Show("The prototyping board has become desynchronized.\nAborting operation.","Error");
						// By the way the function has been handled in upper levels it should be
						// possible to recover from disconnections or synchronization stream problems.
						return false;
					}
				}
				// Determine the number of bytes received.
				byte[] localBytes=new byte[((int)rxdata<offset+count-thisOffset) ? (int)rxdata : offset+count-thisOffset];
				// The write position advances by the count FT_Read returns, not by the size
				// requested.
				received=(int)FT_Read(localBytes,(uint)localBytes.Length);
				
				// Save the part that was received.
				for (int i=0;i<received;i++) {
					bytes[thisOffset+i]=localBytes[i];
				}

				// Is data at this frame enough to complete request? If not, retrieve another frame. 
				thisOffset+=received;
			}
			return true;
		}
				
		public void SEND_BYTES(byte[] bytes, int count) {
			// Check parameters.
			if (bytes.Length<count) {
				// Unlike RECEIVE_BYTES, which returns false on bad arguments, this method throws,
				// so callers need a surrounding try/catch.
				throw new Exception("In SEND_BYTES: Invalid arguments: Array length = "+bytes.Length+", Count = "+count) ;
			}
			waitForm.showFeedback("Please wait while data is being sent...",this);
			FT_Write(bytes,(uint)count);
			waitForm.hideFeedback();		
		}
		#endregion

		#region System operations

		public bool ERASE_SECTOR(int sectorNumber) {
			// For an invalid sector number, startingAddress returns PB_flashSize, and that value
			// is what gets sent as the erase address.
			return ERASE(startingAddress(sectorNumber));
		}

		#endregion

		#region Conveninent multi-byte Read/Write operation wrappers.
		public bool WRITE(uint realSA,uint realEA,byte[] data, bool swap) 
			{
			// The order matters: request, one-byte pre-confirmation, data, one-byte
			// post-confirmation. If the pre-confirmation fails, no data is sent. swap selects
			// WRITE_SWAP_OP instead of WRITE_OP.
			requestOperation(swap ? MSG.WRITE_SWAP_OP : MSG.WRITE_OP,realSA,realEA);
			if (!receivePreConfirmation()) return false;
			SEND_BYTES(data,data.Length);
			return receivePostConfirmation();
		}

		public bool READ(uint realSA,uint realEA,byte[] data) {

			// data.Length should equal realEA-realSA+1, the number of bytes the board is asked to
			// send. SAFE_UPLOAD sizes its buffers that way.
			requestOperation(MSG.READ_OP,realSA,realEA);
			if (!receivePreConfirmation()) return false;
			RECEIVE_BYTES(data,0,data.Length);
			return receivePostConfirmation();
		}

		public bool ERASE(uint realSA) 
		{
			requestOperation(MSG.ERASE_OP,realSA,realSA);
			if (!receivePreConfirmation()) return false; // ERASE_OP request wasn't OK.
			
			// Wait for erase complete.
			waitForm.showFeedback("Please wait while sector is being erased...",this);
			// With a maximum erase time of 3000, the budget is 3200 ms, that is, up to 64 polls of
			// 50 ms. A result below 1 means a timeout (0) or a failed reconnect (-1).
			if (waitOnRxBuffer((int)PB_maxEraseTime+MAX_COMMUNICATION_DELAY,POLLING_INTERVAL)<1) {
				waitForm.hideFeedback();
				return false; // Error erasing memory, probably the board detached.
			}
			waitForm.hideFeedback();
			return receivePostConfirmation();
		}

		private void requestOperation(MSG op, uint sa, uint ea) {
			// Send a request for this operation and wait for PBOARD_OP_OK or a specific error message.
			byte[] request={(byte)op,(byte)(sa >> 16),(byte)(sa >> 8),(byte)sa,(byte)(ea >> 16), (byte)(ea >> 8), (byte)ea};
			SEND_BYTES(request,7); // Byte-alignment always.
		}

		private bool receivePreConfirmation() {
			byte[] status={0};
			if (!RECEIVE_BYTES(status,0,1)) return false;
			// OK allows the data phase to go ahead. A sector address error and a write-protection
			// error get their own messages, and any other byte is reported as a protocol
			// violation.
			switch (status[0]) {
				case (byte)MSG.OK: return true;
				case (byte)MSG.SECTOR_SA_ERROR: 
					MessageBox.Show("No flash sector with the starting address that was sent.","Error");
					return false;
				case (byte)MSG.JUMPER_ERROR: 
					MessageBox.Show("Access denied when trying to write to the protected flash area.","Error"); 
					return false;
				default:
					MessageBox.Show("Communication Protocol Violation Error:\n\nUnexpected reply from prototyping board.","Error");
					return false;
			}
		}

		/// <summary>
		/// Reads exactly one byte after the data phase.
		/// </summary>
		private bool receivePostConfirmation() {
			byte[] confirm={0};
			if (!RECEIVE_BYTES(confirm,0,1)) return false;
			// Only a final MSG.OK byte counts as completion.
			if ((byte)MSG.OK==confirm[0]) return true;
			MessageBox.Show("Communication Protocol Violation Error:\n\nNo final confirmation received from the prototyping board.","Error");
			return false;
		}
		#endregion
	
		private void button2_Click(object sender, System.EventArgs e)
		{
		}

		public bool synchronizeAndRetry(SynchroException se) {
			return false;
		}

		public void handleException(Exception e) {
			// Shows the error and then calls Application.Exit, so every catch block that uses this
			// ends the program.
			MessageBox.Show(e.Message+"\nPlease reset the prototyping board and restart the application.","Error");
			Application.Exit();
		}

		private void connectB_Click(object sender, System.EventArgs e)
		{
			if (connect())
			{
				MessageBox.Show("connected");
			}
			else 
				MessageBox.Show("FAIL");
		}

		private void disconnectB_Click(object sender, System.EventArgs e)
		{
			disconnect();
				MessageBox.Show("disconnected");
		}

		#region Terminal Window
		private void menuTerminalWindow_Click(object sender, System.EventArgs e)
		{
			try {
				if (connect()) { // Try to establish an initial synchronization.
					// Enables the terminal controls before the modal dialog opens; the device is
					// disconnected once the dialog closes.
					terminalForm.enableControls();
					terminalForm.ShowDialog();
					disconnect();
				}
			} catch (Exception exception) {
				disconnect(); // Unresolved situation... <!
				handleException(exception);
			}
		}

		/**
		 * Make maxmumTime==0 to specify no maximum time.
		 */
		public int waitOnRxBuffer(int maximumTime, int pollingInterval) 
		{
			// Returns the number of waiting bytes, 0 on timeout, or -1 if a reconnect fails. Time
			// is counted only in polling steps, so the time spent reconnecting is not included. A
			// nonzero status triggers disconnect, a pause and connect(), which can show its own
			// dialogs.
			ulong txdata=0,rxdata=0;
			int count=0;
			uint status=FT_GetStatus(ref rxdata,ref txdata);
			// A maximumTime of 0 means the loop runs until data arrives. Otherwise, with
			// maximumTime 3200 and an interval of 50, it sleeps at most 64 times.
			while ((maximumTime==0 || count<maximumTime) && rxdata<1) {
				if (status!=0) {
					disconnect(); // So the synchronization is lost and will have to be restored.
					System.Threading.Thread.Sleep(DELAY_FOR_RECONNECT);
						if (!connect()) return -1;
				}
				System.Threading.Thread.Sleep(pollingInterval);
				count+=pollingInterval;
				status=FT_GetStatus(ref rxdata,ref txdata);
			}
			return (int)rxdata;
		}

		public void pollingForTerminal() 
		{
			// Blocks the calling thread for as long as it runs. It returns only after a failed
			// reconnect, which also closes the terminal.
			while (true) {
				int readCount=waitOnRxBuffer(0,POLLING_INTERVAL);

				// Test if the board detached.
				if (readCount<0) { 
					terminalForm.Close();
					return;
				}
			
				// Reads exactly the number of bytes that were reported waiting and hands them to
				// the terminal.
				byte[] readData=new byte[readCount]; 
				FT_Read(readData,(ulong)readCount);
			
				terminalForm.receiveIncomingBytes(readData);
			
			}
		}

		public void sendBytesFromString(string stringWithBytes) 
			{
			// Split the string using the following separators: ' ', ',' and ';'.
			byte[] bytesToSend=new byte[23];
			char[] separators = {' ',',',';','-','/'};
			string[] substrings=new string[45];		
			// Split with a limit of 23 returns at most 23 pieces, and the last piece keeps the
			// rest of the string. Input with more than 23 tokens therefore leaves separators in
			// that piece, and Convert.ToByte throws.
			substrings= stringWithBytes.Split(separators, 23);// Array size = 45 := ((2d algarismos + 1 espaço) * 23 limite).
			uint i;
			for (i=0;i<substrings.Length;i++) {
				// Each token is parsed as hex. An empty token, from two separators in a row,
				// becomes 0x0B. For example, "1A  2B" sends 1A 0B 2B.
				if (substrings[i].Length>0) bytesToSend[i]=Convert.ToByte(substrings[i],16);
				else bytesToSend[i]=Convert.ToByte("B",16);
			}
			// i ends up as the number of pieces, so only the filled part of the 23-byte buffer is
			// sent.
			FT_Write(bytesToSend,i);
		}
		#endregion
		#region Shortcut buttons logic
		private void uploadUserBitstreamShortcutButton_Click(object sender, System.EventArgs e)
			{
			// The shortcut buttons and the banner label call the menu handlers directly, so they
			// behave exactly like the menu items.
			menuUploadUserBitstream_Click(null,null);
			}

		private void teminalWindowShortcutButton_Click(object sender, System.EventArgs e)
		{
			menuTerminalWindow_Click(null,null);
		}

		private void dragNDropL_Click(object sender, System.EventArgs e)
		{
			menuUploadUserBitstream_Click(sender,e);
		}

		private void testesButton_Click(object sender, System.EventArgs e)
			{// teste de escrita e leitura.
			try {
				
				if (connect())
					{
					MessageBox.Show("apagar 50 sectores de 64kB","Start");
					for (int i=0;i<50;i++)
						{
						if (false==ERASE_SECTOR(i%10+8)) { disconnect(); return; }
						}
					MessageBox.Show("apagar 50 sectores de 64kB","Stop");
					disconnect();
					}
				byte[] b=new byte[64536];//apaga e escreve
				// The pattern is 0 to 255 repeating, since (byte)i keeps only the low 8 bits of i.
				for (int i=0; i<b.Length;i++) b[i]=(byte)i;
				if (connect())
					{
					MessageBox.Show("escrever 50 sectores de 64kB","Start");
					for (int i=0;i<50;i++)
						{
						if (false==UPLOAD(b,b.Length,PB_sectorsSAs[(i%10)+8],false)) { disconnect(); return; }
						}
					MessageBox.Show("escrever 50 sectores de 64kB","Stop");
					disconnect();
					}
				byte[] b2=new byte[PB_bitstreamSize];
				for (int i=0; i<b2.Length;i++) b2[i]=(byte)i;
				if (connect())
					{
					MessageBox.Show("upload 20 bitstream (207kB, 4sectores)","Start");
					for (int i=0;i<20;i++)
						{
						if (false==UPLOAD(b2,b2.Length,PB_userBitstreamSA,true)) { disconnect(); return; }
						}
					MessageBox.Show("upload 20 bitstream (207kB, 4sectores)","Stop");
					disconnect();
					}
				}
			catch (Exception exception) 
				{
					disconnect(); // Unresolved situation... <!
					handleException(exception);
				}
			}
		#endregion

		#region User manual menu logic
		private void openUserManual(string userManualPath)
			{
			// Any exception from starting the process is caught and reported together with the
			// path. On other platforms, the manual path itself is started as the process file
			// name.
			try {
				System.Diagnostics.Process userManualProcess= new System.Diagnostics.Process();
				// Mono's shell execute does not hand a document to the desktop's opener, so on Unix
				// xdg-open is started with the path.
				bool unix=Environment.OSVersion.Platform==PlatformID.Unix;
				userManualProcess.StartInfo.FileName=unix ? "xdg-open" : userManualPath;
				if (unix) userManualProcess.StartInfo.Arguments="\""+userManualPath+"\"";
				userManualProcess.Start();
			} catch (Exception) {
				MessageBox.Show("Unable to open "+userManualPath+".","Error");
			}
			return;
			}

		private void menuEnglish_Click(object sender, System.EventArgs e)
		{
			// The manual paths begin with "//" and are appended straight to StartupPath.
			openUserManual(PBM_DIRECTORY+ENGLISH_USER_MANUAL_PATH);
		}

		private void menuPortuguese_Click(object sender, System.EventArgs e)
		{
			openUserManual(PBM_DIRECTORY+PORTUGUESE_USER_MANUAL_PATH);
		}
		#endregion
	}
}
