/*
 * Lets the user choose an alternative bitstream by 1-based number and shows its start and end
 * addresses in hex, as offsets from owner.PB_userDataSA. Each change of the number writes the
 * zero-based index into owner.alternativeBitstreamNumber, which the Upload button relies on when
 * it calls owner.uploadBitstream. Call prepare before showing the form so the selectable range
 * matches owner.PB_altBitstreamsSAs.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace USBTransfer
{
	public class UploadAlternativeBitstreamsForm : System.Windows.Forms.Form
	{
		private RppMainForm owner;

		private System.Windows.Forms.Label hex1L;
		private System.Windows.Forms.Label hex2L;
		private System.Windows.Forms.Label eaL;
		private System.Windows.Forms.Label saL;
		private System.Windows.Forms.Panel colorP;
		private System.Windows.Forms.Button finishB;
		private System.Windows.Forms.TextBox saTB;
		private System.Windows.Forms.TextBox eaTB;
		private System.Windows.Forms.Button uploadB;
		public System.Windows.Forms.NumericUpDown absNumberNUD;
		private System.Windows.Forms.Label absNumberL;

		private System.ComponentModel.Container components = null;

		public UploadAlternativeBitstreamsForm(RppMainForm ownerForm)
		{
			InitializeComponent();

			owner = ownerForm;

			CancelButton = finishB;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UploadAlternativeBitstreamsForm));
			this.hex1L = new System.Windows.Forms.Label();
			this.uploadB = new System.Windows.Forms.Button();
			this.hex2L = new System.Windows.Forms.Label();
			this.eaL = new System.Windows.Forms.Label();
			this.saL = new System.Windows.Forms.Label();
			this.finishB = new System.Windows.Forms.Button();
			this.colorP = new System.Windows.Forms.Panel();
			this.absNumberNUD = new System.Windows.Forms.NumericUpDown();
			this.eaTB = new System.Windows.Forms.TextBox();
			this.absNumberL = new System.Windows.Forms.Label();
			this.saTB = new System.Windows.Forms.TextBox();
			this.colorP.SuspendLayout();
			((System.ComponentModel.ISupportInitialize  )(this.absNumberNUD)).BeginInit();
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
			// uploadB
			// 
			this.uploadB.Location = new System.Drawing.Point(124, 124);
			this.uploadB.Name = "uploadB";
			this.uploadB.Size = new System.Drawing.Size(84, 28);
			this.uploadB.TabIndex = 2;
			this.uploadB.Text = "Upload";
			this.uploadB.Click += new System.EventHandler(this.uploadB_Click);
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
			this.colorP.Controls.Add(this.absNumberNUD);
			this.colorP.Controls.Add(this.eaTB);
			this.colorP.Controls.Add(this.absNumberL);
			this.colorP.Controls.Add(this.saTB);
			this.colorP.Location = new System.Drawing.Point(4, 4);
			this.colorP.Name = "colorP";
			this.colorP.Size = new System.Drawing.Size(216, 160);
			this.colorP.TabIndex = 84;
			// 
			// absNumberNUD
			// 
			this.absNumberNUD.Cursor = System.Windows.Forms.Cursors.Default;
			this.absNumberNUD.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.absNumberNUD.Location = new System.Drawing.Point(160, 12);
			this.absNumberNUD.Maximum = new System.Decimal(new int[] {
																		 1000,
																		 0,
																		 0,
																		 0});
			this.absNumberNUD.Name = "absNumberNUD";
			this.absNumberNUD.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.absNumberNUD.Size = new System.Drawing.Size(44, 26);
			this.absNumberNUD.TabIndex = 90;
			this.absNumberNUD.Tag = "";
			this.absNumberNUD.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			this.absNumberNUD.ValueChanged += new System.EventHandler(this.absNumberNUD_ValueChanged);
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
			// absNumberL
			// 
			this.absNumberL.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(78)), ((System.Byte)(152)));
			this.absNumberL.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.absNumberL.ForeColor = System.Drawing.SystemColors.ControlLight;
			this.absNumberL.Location = new System.Drawing.Point(8, 12);
			this.absNumberL.Name = "absNumberL";
			this.absNumberL.Size = new System.Drawing.Size(152, 28);
			this.absNumberL.TabIndex = 90;
			this.absNumberL.Text = "Alternative bitstream number:";
			this.absNumberL.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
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
			// UploadAlternativeBitstreamsForm
			// 
			this.AccessibleDescription = "";
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(226, 168);
			this.Controls.Add(this.finishB);
			this.Controls.Add(this.saL);
			this.Controls.Add(this.eaL);
			this.Controls.Add(this.hex2L);
			this.Controls.Add(this.hex1L);
			this.Controls.Add(this.uploadB);
			this.Controls.Add(this.colorP);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon  )(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UploadAlternativeBitstreamsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Alternative bitstreams...";
			this.colorP.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize  )(this.absNumberNUD)).EndInit();
			this.ResumeLayout(false);

		}


		private void absNumberNUD_ValueChanged(object sender, EventArgs e)
		{
			updateAddresses();
		}

		private bool updateAddresses()
		{
			// The spinner counts from 1 and the owner's array from 0, so a value of 3 selects
			// index 2.
			owner.alternativeBitstreamNumber = (uint) absNumberNUD.Value - 1;

			saTB.Text = Convert.ToString(owner.PB_altBitstreamsSAs[owner.alternativeBitstreamNumber] - owner.PB_userDataSA, 16);
			// The end is found from the bitstream's last byte offset, which is start offset plus
			// PB_bitstreamSize minus 1 (e.g. 0x1000 + 0x200 - 1 = 0x11FF), passed through
			// owner.noOfSectorWithAddress and owner.endingAddress.
			eaTB.Text = Convert.ToString(owner.endingAddress(owner.noOfSectorWithAddress(owner.PB_altBitstreamsSAs[owner.alternativeBitstreamNumber] - owner.PB_userDataSA + owner.PB_bitstreamSize - 1)), 16);
			return true;
		}
		
		public bool prepare()
		{
			// Limits the spinner to 1 through the number of alternative start addresses, then
			// fills the address boxes for the current value.
			absNumberNUD.Minimum = 1;
			absNumberNUD.Maximum = owner.PB_altBitstreamsSAs.Length;

			updateAddresses();
			return true;
		}

		private void uploadB_Click(object sender, EventArgs e)
		{
			// Uses the index already stored in owner.alternativeBitstreamNumber by
			// updateAddresses.
			owner.uploadBitstream(BitstreamVariant.ALTERNATIVE);
		}
	}
}
