/*
 * Dialog that lets the user pick a sector by a zero-based visible number and erase it through the
 * owner form. The visible number is shifted by the owner's PB_userFirstSector to get the real
 * sector index, both for the erase call and for showing that sector's start and end addresses.
 * prepare sets the spinner range from the owner's sector table and fills the address boxes, so it
 * belongs before the dialog is shown.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace USBTransfer {
	/// <summary>Summary description for EraseSectors.</summary>

	public class EraseSectorsForm : System.Windows.Forms.Form {
		RppMainForm owner;
		private System.Windows.Forms.Label hex1L;
		private System.Windows.Forms.Label hex2L;
		private System.Windows.Forms.Label eaL;
		private System.Windows.Forms.Label saL;
		private System.Windows.Forms.Panel colorP;
		private System.Windows.Forms.Label sectorNumberL;
		public System.Windows.Forms.NumericUpDown sectorNumberNUD;
		private System.Windows.Forms.Button eraseB;
		private System.Windows.Forms.Button finishB;
		private System.Windows.Forms.TextBox saTB;
		private System.Windows.Forms.TextBox eaTB;
		/// <summary>Required designer variable.</summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Modal helper for the owner form; prepare must run before showing so the spinner range
		/// matches the board's sector table.
		/// </summary>
		public EraseSectorsForm(RppMainForm ownerForm) {
			//Required for Windows Form Designer support
			InitializeComponent();
			owner = ownerForm;

			// Binds the Escape key to the Finish button.
			CancelButton = finishB;
		}

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose(bool disposing) {
			if(disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>Required method for Designer support - do not modify
		/// the contents of this method with the code editor.</summary>
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EraseSectorsForm));
			this.hex1L = new System.Windows.Forms.Label();
			this.eraseB = new System.Windows.Forms.Button();
			this.hex2L = new System.Windows.Forms.Label();
			this.eaL = new System.Windows.Forms.Label();
			this.saL = new System.Windows.Forms.Label();
			this.finishB = new System.Windows.Forms.Button();
			this.colorP = new System.Windows.Forms.Panel();
			this.sectorNumberNUD = new System.Windows.Forms.NumericUpDown();
			this.eaTB = new System.Windows.Forms.TextBox();
			this.sectorNumberL = new System.Windows.Forms.Label();
			this.saTB = new System.Windows.Forms.TextBox();
			this.colorP.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sectorNumberNUD)).BeginInit();
			this.SuspendLayout();
			//
			// hex1L
			//
			this.hex1L.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(78)), ((System.Byte)(152)));
			this.hex1L.Font = new System.Drawing.Font("Courier New", 12F);
			this.hex1L.ForeColor = System.Drawing.SystemColors.Control;
			this.hex1L.Location = new System.Drawing.Point(108, 56);
			this.hex1L.Name = "hex1L";
			this.hex1L.Size = new System.Drawing.Size(28, 23);
			this.hex1L.TabIndex = 80;
			this.hex1L.Text = "0x";
			//
			// eraseB
			//
			this.eraseB.Location = new System.Drawing.Point(124, 124);
			this.eraseB.Name = "eraseB";
			this.eraseB.Size = new System.Drawing.Size(84, 28);
			this.eraseB.TabIndex = 2;
			this.eraseB.Text = "Erase";
			this.eraseB.Click += new System.EventHandler(this.eraseB_Click);
			//
			// hex2L
			//
			this.hex2L.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(78)), ((System.Byte)(152)));
			this.hex2L.Font = new System.Drawing.Font("Courier New", 12F);
			this.hex2L.ForeColor = System.Drawing.SystemColors.Control;
			this.hex2L.Location = new System.Drawing.Point(108, 92);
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
			this.eaL.Location = new System.Drawing.Point(12, 88);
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
			this.saL.Location = new System.Drawing.Point(12, 52);
			this.saL.Name = "saL";
			this.saL.Size = new System.Drawing.Size(92, 28);
			this.saL.TabIndex = 88;
			this.saL.Text = "Starting address:";
			this.saL.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// finishB
			//
			this.finishB.Location = new System.Drawing.Point(16, 124);
			this.finishB.Name = "finishB";
			this.finishB.Size = new System.Drawing.Size(84, 28);
			this.finishB.TabIndex = 89;
			this.finishB.Text = "Finish";
			//
			// colorP
			//
			this.colorP.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(78)), ((System.Byte)(152)));
			this.colorP.Controls.Add(this.sectorNumberNUD);
			this.colorP.Controls.Add(this.eaTB);
			this.colorP.Controls.Add(this.sectorNumberL);
			this.colorP.Controls.Add(this.saTB);
			this.colorP.Location = new System.Drawing.Point(4, 4);
			this.colorP.Name = "colorP";
			this.colorP.Size = new System.Drawing.Size(216, 160);
			this.colorP.TabIndex = 84;
			//
			// sectorNumberNUD
			//
			this.sectorNumberNUD.Cursor = System.Windows.Forms.Cursors.Default;
			this.sectorNumberNUD.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.sectorNumberNUD.Location = new System.Drawing.Point(148, 12);
			this.sectorNumberNUD.Maximum = new System.Decimal(new int[] {
																		1000,
																		0,
																		0,
																		0});
			this.sectorNumberNUD.Name = "sectorNumberNUD";
			this.sectorNumberNUD.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.sectorNumberNUD.Size = new System.Drawing.Size(56, 26);
			this.sectorNumberNUD.TabIndex = 90;
			this.sectorNumberNUD.Tag = "";
			this.sectorNumberNUD.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			this.sectorNumberNUD.ValueChanged += new System.EventHandler(this.sectorNumberNUD_ValueChanged);
			//
			// eaTB
			//
			this.eaTB.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(78)), ((System.Byte)(152)));
			this.eaTB.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.eaTB.Font = new System.Drawing.Font("Courier New", 12F);
			this.eaTB.ForeColor = System.Drawing.Color.White;
			this.eaTB.Location = new System.Drawing.Point(132, 84);
			this.eaTB.Name = "eaTB";
			this.eaTB.ReadOnly = true;
			this.eaTB.Size = new System.Drawing.Size(72, 26);
			this.eaTB.TabIndex = 91;
			this.eaTB.TabStop = false;
			this.eaTB.Text = "0";
			this.eaTB.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			//
			// sectorNumberL
			//
			this.sectorNumberL.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(78)), ((System.Byte)(152)));
			this.sectorNumberL.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.sectorNumberL.ForeColor = System.Drawing.SystemColors.ControlLight;
			this.sectorNumberL.Location = new System.Drawing.Point(8, 12);
			this.sectorNumberL.Name = "sectorNumberL";
			this.sectorNumberL.Size = new System.Drawing.Size(92, 28);
			this.sectorNumberL.TabIndex = 90;
			this.sectorNumberL.Text = "Sector number:";
			this.sectorNumberL.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// saTB
			//
			this.saTB.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(78)), ((System.Byte)(152)));
			this.saTB.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.saTB.Font = new System.Drawing.Font("Courier New", 12F);
			this.saTB.ForeColor = System.Drawing.Color.White;
			this.saTB.Location = new System.Drawing.Point(132, 48);
			this.saTB.Name = "saTB";
			this.saTB.ReadOnly = true;
			this.saTB.Size = new System.Drawing.Size(72, 26);
			this.saTB.TabIndex = 90;
			this.saTB.TabStop = false;
			this.saTB.Text = "0";
			this.saTB.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			//
			// EraseSectorsForm
			//
			this.AccessibleDescription = "";
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(226, 168);
			this.Controls.Add(this.finishB);
			this.Controls.Add(this.saL);
			this.Controls.Add(this.eaL);
			this.Controls.Add(this.hex2L);
			this.Controls.Add(this.hex1L);
			this.Controls.Add(this.eraseB);
			this.Controls.Add(this.colorP);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EraseSectorsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Erase sectors...";
			this.colorP.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.sectorNumberNUD)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private void sectorNumberNUD_ValueChanged(object sender, System.EventArgs e) {
			updateAddresses();
		}

		private void eraseB_Click(object sender, System.EventArgs e) {
			// sector index from visible value:
			if(owner.ERASE_SECTOR((int)sectorNumberNUD.Value + (int)owner.PB_userFirstSector)) {
				// Shown only when the erase succeeds; the message uses the visible sector number,
				// not the real index.
				MessageBox.Show("Sector " + sectorNumberNUD.Value + " erasing complete.", "Information");
			}
		}

		public bool prepare() {
			sectorNumberNUD.Minimum = 0;
			// Example: with 20 sector start addresses and PB_userFirstSector 4, the spinner runs 0
			// to 15, which maps to real sectors 4 to 19.
			sectorNumberNUD.Maximum = owner.PB_sectorsSAs.Length - owner.PB_userFirstSector - 1;
			updateAddresses();
			return true;
		}

		// private functions
		// ------------------------------------
		private bool updateAddresses() {
			// sector Index from it's visible number:
			saTB.Text = Convert.ToString(owner.startingAddress((int)sectorNumberNUD.Value + (int)owner.PB_userFirstSector) - owner.PB_userDataSA, 16);
			eaTB.Text = Convert.ToString(owner.endingAddress((int)sectorNumberNUD.Value + (int)owner.PB_userFirstSector) - owner.PB_userDataSA, 16);
			return true;
		}

	} 	// class

} // namespace
