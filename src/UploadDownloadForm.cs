/*
 * Dialog that takes hex start and end addresses in the user range and either downloads that span
 * from the board into a file or uploads the owner's open file from the start address. Spinner
 * values are offsets from the owner's PB_userDataSA, which is added back before each READ, UPLOAD
 * or SAFE_UPLOAD call. The owner sets limits and initial values through setNUDsConstraints and
 * setNUDsValues, and the ValueChanged handlers keep the end consistent with the start.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace USBTransfer {
	/// <summary>Summary description for UploadDownload.</summary>

	public enum TransferVariant {
		UPLOAD,
		DOWNLOAD
	}

	public class UploadDownloadForm : System.Windows.Forms.Form {
		RppMainForm owner;
		/// <summary>
		/// Fixed at construction; chooses which spinner rules apply and which branch proceedB_Click
		/// runs.
		/// </summary>
		TransferVariant transferVariant;
		private System.Windows.Forms.CheckBox par_useRealAddrCB;
		private System.Windows.Forms.Panel colorP;
		private System.Windows.Forms.Label hex1L;
		private System.Windows.Forms.Button proceedB;
		private System.Windows.Forms.Label hex2L;
		private System.Windows.Forms.Label eaL;
		private System.Windows.Forms.Label saL;
		private System.Windows.Forms.Button cancelB;
		public System.Windows.Forms.NumericUpDown saNUD;
		public System.Windows.Forms.NumericUpDown eaNUD;
		/// <summary>Required designer variable.</summary>
		private System.ComponentModel.Container components = null;

		public UploadDownloadForm(RppMainForm ownerForm, TransferVariant variant) {
			//Required for Windows Form Designer support

			InitializeComponent();
			owner = ownerForm;
			transferVariant = variant;

			if(transferVariant == TransferVariant.DOWNLOAD) {
				eaNUD.Enabled = true;
			} else {
				eaNUD.Enabled = false;
			}

			proceedB.Text = transferVariant == TransferVariant.DOWNLOAD ? "Download" : "Upload";

			CancelButton = cancelB;
		}

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose( bool disposing ) {
			if(disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>Required method for Designer support - do not modify
		/// the contents of this method with the code editor.</summary>
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UploadDownloadForm));
			this.par_useRealAddrCB = new System.Windows.Forms.CheckBox();
			this.hex1L = new System.Windows.Forms.Label();
			this.proceedB = new System.Windows.Forms.Button();
			this.colorP = new System.Windows.Forms.Panel();
			this.hex2L = new System.Windows.Forms.Label();
			this.eaL = new System.Windows.Forms.Label();
			this.saL = new System.Windows.Forms.Label();
			this.cancelB = new System.Windows.Forms.Button();
			this.saNUD = new System.Windows.Forms.NumericUpDown();
			this.eaNUD = new System.Windows.Forms.NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this.saNUD)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.eaNUD)).BeginInit();
			this.SuspendLayout();
			//
			// par_useRealAddrCB
			//
			this.par_useRealAddrCB.Location = new System.Drawing.Point(0, 0);
			this.par_useRealAddrCB.Name = "par_useRealAddrCB";
			this.par_useRealAddrCB.TabIndex = 0;
			//
			// hex1L
			//
			this.hex1L.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(78)), ((System.Byte)(152)));
			this.hex1L.Font = new System.Drawing.Font("Courier New", 12F);
			this.hex1L.ForeColor = System.Drawing.SystemColors.Control;
			this.hex1L.Location = new System.Drawing.Point(112, 20);
			this.hex1L.Name = "hex1L";
			this.hex1L.Size = new System.Drawing.Size(28, 23);
			this.hex1L.TabIndex = 80;
			this.hex1L.Text = "0x";
			//
			// proceedB
			//
			this.proceedB.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.proceedB.Location = new System.Drawing.Point(140, 88);
			this.proceedB.Name = "proceedB";
			this.proceedB.Size = new System.Drawing.Size(84, 28);
			this.proceedB.TabIndex = 2;
			this.proceedB.Text = "Proceed";
			this.proceedB.Click += new System.EventHandler(this.proceedB_Click);
			//
			// colorP
			//
			this.colorP.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(78)), ((System.Byte)(152)));
			this.colorP.Location = new System.Drawing.Point(4, 4);
			this.colorP.Name = "colorP";
			this.colorP.Size = new System.Drawing.Size(232, 120);
			this.colorP.TabIndex = 84;
			//
			// hex2L
			//
			this.hex2L.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(78)), ((System.Byte)(152)));
			this.hex2L.Font = new System.Drawing.Font("Courier New", 12F);
			this.hex2L.ForeColor = System.Drawing.SystemColors.Control;
			this.hex2L.Location = new System.Drawing.Point(112, 56);
			this.hex2L.Name = "hex2L";
			this.hex2L.Size = new System.Drawing.Size(28, 23);
			this.hex2L.TabIndex = 86;
			this.hex2L.Text = "0x";
			//
			// eaL
			//
			this.eaL.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(78)), ((System.Byte)(152)));
			this.eaL.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.eaL.ForeColor = System.Drawing.SystemColors.ControlLight;
			this.eaL.Location = new System.Drawing.Point(12, 52);
			this.eaL.Name = "eaL";
			this.eaL.Size = new System.Drawing.Size(92, 28);
			this.eaL.TabIndex = 87;
			this.eaL.Text = "Ending address:";
			this.eaL.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// saL
			//
			this.saL.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(78)), ((System.Byte)(152)));
			this.saL.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.saL.ForeColor = System.Drawing.SystemColors.ControlLight;
			this.saL.Location = new System.Drawing.Point(12, 16);
			this.saL.Name = "saL";
			this.saL.Size = new System.Drawing.Size(92, 28);
			this.saL.TabIndex = 88;
			this.saL.Text = "Starting address:";
			this.saL.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// cancelB
			//
			this.cancelB.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelB.Location = new System.Drawing.Point(16, 88);
			this.cancelB.Name = "cancelB";
			this.cancelB.Size = new System.Drawing.Size(84, 28);
			this.cancelB.TabIndex = 89;
			this.cancelB.Text = "Cancel";
			//
			// saNUD
			//
			this.saNUD.Cursor = System.Windows.Forms.Cursors.Default;
			this.saNUD.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.saNUD.Hexadecimal = true;
			this.saNUD.Location = new System.Drawing.Point(140, 16);
			this.saNUD.Name = "saNUD";
			this.saNUD.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.saNUD.Size = new System.Drawing.Size(84, 26);
			this.saNUD.TabIndex = 0;
			this.saNUD.Tag = "";
			this.saNUD.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			this.saNUD.ValueChanged += new System.EventHandler(this.saNUD_ValueChanged);
			this.saNUD.Leave += new System.EventHandler(this.saNUD_ValueChanged);
			//
			// eaNUD
			//
			this.eaNUD.Cursor = System.Windows.Forms.Cursors.Default;
			this.eaNUD.Enabled = false;
			this.eaNUD.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.eaNUD.Hexadecimal = true;
			this.eaNUD.Location = new System.Drawing.Point(140, 52);
			this.eaNUD.Maximum = new System.Decimal(new int[] {
																  100000,
																  0,
																  0,
																  0});
			this.eaNUD.Name = "eaNUD";
			this.eaNUD.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.eaNUD.Size = new System.Drawing.Size(84, 26);
			this.eaNUD.TabIndex = 1;
			this.eaNUD.Tag = "";
			this.eaNUD.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			this.eaNUD.ValueChanged += new System.EventHandler(this.eaNUD_ValueChanged);
			this.eaNUD.Leave += new System.EventHandler(this.eaNUD_ValueChanged);
			//
			// UploadDownloadForm
			//
			this.AcceptButton = this.proceedB;
			this.AccessibleDescription = "";
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelB;
			this.ClientSize = new System.Drawing.Size(242, 128);
			this.Controls.Add(this.cancelB);
			this.Controls.Add(this.saL);
			this.Controls.Add(this.eaL);
			this.Controls.Add(this.hex2L);
			this.Controls.Add(this.eaNUD);
			this.Controls.Add(this.hex1L);
			this.Controls.Add(this.proceedB);
			this.Controls.Add(this.saNUD);
			this.Controls.Add(this.colorP);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UploadDownloadForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Transfer details";
			((System.ComponentModel.ISupportInitialize)(this.saNUD)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.eaNUD)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private void saNUD_ValueChanged(object sender, System.EventArgs e) {

			if(transferVariant == TransferVariant.UPLOAD) {
				// The upload end is derived from the file size: start 0x100 with a 0x40-byte file
				// gives end 0x13F.
				eaNUD.Value = saNUD.Value + owner.fileToUpload.Length - 1;
			}

			// Download keeps start not above end by raising the end; eaNUD_ValueChanged mirrors
			// this by lowering the start.
			if((transferVariant == TransferVariant.DOWNLOAD) && (saNUD.Value > eaNUD.Value)) {
				eaNUD.Value = saNUD.Value;
			}
		}

		private void proceedB_Click(object sender, System.EventArgs e) {

			if(transferVariant == TransferVariant.DOWNLOAD) {
				// The range is inclusive: start 0x10 to end 0x1F reads 16 bytes.
				uint bufferSize = (uint)(eaNUD.Value - saNUD.Value + 1);
				byte[] buffer = new byte[bufferSize];

				// If READ fails, nothing is saved and no message is shown here.
				if(owner.READ((uint)saNUD.Value + owner.PB_userDataSA, (uint)eaNUD.Value + owner.PB_userDataSA, buffer)) {

					owner.saveFileDialog1.Filter = RppMainForm.ALL_FILES_FILTER;
					owner.saveFileDialog1.Title = "Save as...";
					if(owner.saveFileDialog1.ShowDialog() == DialogResult.OK) {

						System.IO.Stream destStream = owner.saveFileDialog1.OpenFile();
						try {
							// The finally block closes the stream even when Write throws.
							destStream.Write(buffer, 0, buffer.Length);
						} finally {
							destStream.Close();
							destStream.Dispose();
						}

						MessageBox.Show("Data download complete.", "Information");
					}
				}
			}

			if(transferVariant == TransferVariant.UPLOAD) {

				// gets the file into the buffer
				byte[] buffer = new byte[owner.fileToUpload.Length];
				// The owner's stream is closed and disposed right after this read, so a new file
				// must be opened before another upload.
				owner.fileToUpload.Read(buffer, 0, buffer.Length);
				// closes it
				owner.fileToUpload.Close();
				owner.fileToUpload.Dispose();

				bool operationSuccess;
				bool rewriteSectors = false;

				if(transferVariant == TransferVariant.UPLOAD) {
					// Yes chooses SAFE_UPLOAD and No chooses plain UPLOAD; both get the buffer,
					// its length and the real start address.
					if(MessageBox.Show("In order to upload the file, the targetted sectors will first be erased.\n\nDo you wish to backup, from these sectors, the areas that won't be occupied by this file and rewrite it in the end?\n(The operation will take longer, if you choose yes)", "Warning", MessageBoxButtons.YesNo) == DialogResult.Yes) {
						rewriteSectors = true;
					}
				}

				if(rewriteSectors) {
					operationSuccess = owner.SAFE_UPLOAD(buffer, buffer.Length, (uint)saNUD.Value + owner.PB_userDataSA);
				} else {
					operationSuccess = owner.UPLOAD(buffer, buffer.Length, (uint)saNUD.Value + owner.PB_userDataSA, false);
				}

				if(operationSuccess) {
					MessageBox.Show("File upload complete.", "Information");
				}
			}
		}

		/// <summary>
		/// Call before setNUDsValues, because NumericUpDown throws when Value is set outside
		/// Minimum to Maximum.
		/// </summary>
		public void setNUDsConstraints(uint saMin, uint saMax, uint eaMin, uint eaMax) {
			saNUD.Minimum = saMin;
			saNUD.Maximum = saMax;
			eaNUD.Minimum = eaMin;
			eaNUD.Maximum = eaMax;
		}

		public void setNUDsValues(uint sa, uint ea) {
			saNUD.Value = sa;
			eaNUD.Value = ea;
		}

		private void eaNUD_ValueChanged(object sender, System.EventArgs e) {
			if((transferVariant == TransferVariant.DOWNLOAD) && (saNUD.Value > eaNUD.Value)) {
				saNUD.Value = eaNUD.Value;
			}
		}

	} 	// class

} // namespace
