/*
 * Shows a two-pane byte terminal: bytes received from the owner form and bytes typed and sent
 * through it. Each history is kept twice, as ASCII text and as spaced hex, so the radio buttons
 * only choose which string to display and never re-render old bytes. Incoming data enters through
 * receiveIncomingBytes. Outgoing text is parsed by byteArrayFromString, passed to owner.SEND_BYTES
 * and then appended to the sent history. Loading the form starts a thread running
 * owner.pollingForTerminal, and closing the form aborts it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace USBTransfer
{
	public class TerminalForm : System.Windows.Forms.Form
	{
		private RppMainForm owner;
		private System.Threading.Thread pollingThread;

		/// <summary>
		/// TO_SEND holds parsed bytes only during a send; sendB_Click resets it to an empty array
		/// once the bytes have been recorded.
		/// </summary>
		private byte[]	RECEIVED = new byte[0],
						SENT = new byte[0],
						TO_SEND = new byte[0];
		/// <summary>
		/// Every append goes to both the ASCII and the hex string, so switching modes still shows
		/// the full history.
		/// </summary>
		private string	RECEIVED_ASCII="",
						RECEIVED_HEXADECIMAL="",
						SENT_ASCII="",
						SENT_HEXADECIMAL="";

		private int MAX_NO_OF_BYTES_TO_SEND = 22;
		private System.Windows.Forms.TextBox toSendTB;
		private System.Windows.Forms.Panel colorP;
		private System.Windows.Forms.TextBox receivedTB;
		private System.Windows.Forms.TextBox sentTB;
		private System.Windows.Forms.Label receivedL;
		private System.Windows.Forms.Label sentL;
		private System.Windows.Forms.Label toSendL;
		private System.Windows.Forms.Button sendB;
		private System.Windows.Forms.Button closeB;
		private System.Windows.Forms.RadioButton hexadecimalRB;
		private System.Windows.Forms.RadioButton asciiRB;
		private System.Windows.Forms.Panel separator2;
		private System.Windows.Forms.Panel separator1;
		private System.Windows.Forms.Button clearB;
		private System.ComponentModel.Container components = null;

		public TerminalForm(RppMainForm ownerForm)
		{
			InitializeComponent();
			owner = ownerForm;

			updateTextBoxes();
		}

		#region Windows Form Designer generated code
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TerminalForm));
			this.receivedTB = new System.Windows.Forms.TextBox();
			this.sentTB = new System.Windows.Forms.TextBox();
			this.toSendTB = new System.Windows.Forms.TextBox();
			this.colorP = new System.Windows.Forms.Panel();
			this.clearB = new System.Windows.Forms.Button();
			this.separator2 = new System.Windows.Forms.Panel();
			this.asciiRB = new System.Windows.Forms.RadioButton();
			this.hexadecimalRB = new System.Windows.Forms.RadioButton();
			this.closeB = new System.Windows.Forms.Button();
			this.sendB = new System.Windows.Forms.Button();
			this.toSendL = new System.Windows.Forms.Label();
			this.receivedL = new System.Windows.Forms.Label();
			this.sentL = new System.Windows.Forms.Label();
			this.separator1 = new System.Windows.Forms.Panel();
			this.colorP.SuspendLayout();
			this.SuspendLayout();
			// 
			// receivedTB
			// 
			this.receivedTB.AccessibleDescription = "";
			this.receivedTB.AccessibleName = "";
			this.receivedTB.BackColor = System.Drawing.Color.Black;
			this.receivedTB.Font = new System.Drawing.Font("Courier New", 10F);
			this.receivedTB.ForeColor = System.Drawing.Color.AntiqueWhite;
			this.receivedTB.Location = new System.Drawing.Point(16, 36);
			this.receivedTB.Multiline = true;
			this.receivedTB.Name = "receivedTB";
			this.receivedTB.ReadOnly = true;
			this.receivedTB.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.receivedTB.Size = new System.Drawing.Size(552, 168);
			this.receivedTB.TabIndex = 30;
			this.receivedTB.TabStop = false;
			this.receivedTB.Text = "";
			this.receivedTB.DoubleClick += new System.EventHandler(this.receivedTB_DoubleClick);
			// 
			// sentTB
			// 
			this.sentTB.BackColor = System.Drawing.Color.Black;
			this.sentTB.Font = new System.Drawing.Font("Courier New", 10F);
			this.sentTB.ForeColor = System.Drawing.Color.AntiqueWhite;
			this.sentTB.Location = new System.Drawing.Point(12, 252);
			this.sentTB.Multiline = true;
			this.sentTB.Name = "sentTB";
			this.sentTB.ReadOnly = true;
			this.sentTB.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.sentTB.Size = new System.Drawing.Size(552, 152);
			this.sentTB.TabIndex = 70;
			this.sentTB.TabStop = false;
			this.sentTB.Text = "";
			this.sentTB.DoubleClick += new System.EventHandler(this.sentTB_DoubleClick);
			// 
			// toSendTB
			// 
			this.toSendTB.BackColor = System.Drawing.Color.Black;
			this.toSendTB.Font = new System.Drawing.Font("Courier New", 12F);
			this.toSendTB.ForeColor = System.Drawing.Color.AntiqueWhite;
			this.toSendTB.Location = new System.Drawing.Point(12, 444);
			this.toSendTB.MaxLength = 45;
			this.toSendTB.Name = "toSendTB";
			this.toSendTB.Size = new System.Drawing.Size(460, 26);
			this.toSendTB.TabIndex = 10;
			this.toSendTB.Text = "";
			// 
			// colorP
			// 
			this.colorP.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(78)), ((System.Byte)(152)));
			this.colorP.Controls.Add(this.clearB);
			this.colorP.Controls.Add(this.separator2);
			this.colorP.Controls.Add(this.asciiRB);
			this.colorP.Controls.Add(this.hexadecimalRB);
			this.colorP.Controls.Add(this.closeB);
			this.colorP.Controls.Add(this.sendB);
			this.colorP.Controls.Add(this.toSendTB);
			this.colorP.Controls.Add(this.sentTB);
			this.colorP.Controls.Add(this.toSendL);
			this.colorP.Location = new System.Drawing.Point(4, 4);
			this.colorP.Name = "colorP";
			this.colorP.Size = new System.Drawing.Size(576, 556);
			this.colorP.TabIndex = 85;
			// 
			// clearB
			// 
			this.clearB.BackColor = System.Drawing.SystemColors.Control;
			this.clearB.Location = new System.Drawing.Point(224, 512);
			this.clearB.Name = "clearB";
			this.clearB.Size = new System.Drawing.Size(112, 28);
			this.clearB.TabIndex = 40;
			this.clearB.Text = "Clear text boxes";
			this.clearB.Click += new System.EventHandler(this.clearB_Click);
			// 
			// separator2
			// 
			this.separator2.BackColor = System.Drawing.SystemColors.Control;
			this.separator2.Location = new System.Drawing.Point(0, 488);
			this.separator2.Name = "separator2";
			this.separator2.Size = new System.Drawing.Size(576, 4);
			this.separator2.TabIndex = 96;
			// 
			// asciiRB
			// 
			this.asciiRB.Cursor = System.Windows.Forms.Cursors.Hand;
			this.asciiRB.ForeColor = System.Drawing.SystemColors.ControlLight;
			this.asciiRB.Location = new System.Drawing.Point(16, 524);
			this.asciiRB.Name = "asciiRB";
			this.asciiRB.Size = new System.Drawing.Size(92, 24);
			this.asciiRB.TabIndex = 60;
			this.asciiRB.TabStop = true;
			this.asciiRB.Text = "ASCII";
			this.asciiRB.CheckedChanged += new System.EventHandler(this.asciiRB_CheckedChanged);
			// 
			// hexadecimalRB
			// 
			this.hexadecimalRB.Checked = true;
			this.hexadecimalRB.Cursor = System.Windows.Forms.Cursors.Hand;
			this.hexadecimalRB.ForeColor = System.Drawing.SystemColors.ControlLight;
			this.hexadecimalRB.Location = new System.Drawing.Point(16, 500);
			this.hexadecimalRB.Name = "hexadecimalRB";
			this.hexadecimalRB.Size = new System.Drawing.Size(92, 24);
			this.hexadecimalRB.TabIndex = 50;
			this.hexadecimalRB.TabStop = true;
			this.hexadecimalRB.Text = "Hexadecimal";
			this.hexadecimalRB.CheckedChanged += new System.EventHandler(this.hexadecimalRB_CheckedChanged);
			// 
			// closeB
			// 
			this.closeB.BackColor = System.Drawing.SystemColors.Control;
			this.closeB.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.closeB.Location = new System.Drawing.Point(480, 512);
			this.closeB.Name = "closeB";
			this.closeB.Size = new System.Drawing.Size(84, 28);
			this.closeB.TabIndex = 80;
			this.closeB.Text = "Close";
			// 
			// sendB
			// 
			this.sendB.BackColor = System.Drawing.SystemColors.Control;
			this.sendB.Location = new System.Drawing.Point(480, 444);
			this.sendB.Name = "sendB";
			this.sendB.Size = new System.Drawing.Size(84, 28);
			this.sendB.TabIndex = 20;
			this.sendB.Text = "Send";
			this.sendB.Click += new System.EventHandler(this.sendB_Click);
			// 
			// toSendL
			// 
			this.toSendL.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(78)), ((System.Byte)(152)));
			this.toSendL.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.toSendL.ForeColor = System.Drawing.SystemColors.ControlLight;
			this.toSendL.Location = new System.Drawing.Point(16, 416);
			this.toSendL.Name = "toSendL";
			this.toSendL.Size = new System.Drawing.Size(68, 28);
			this.toSendL.TabIndex = 91;
			this.toSendL.Text = "To send:";
			this.toSendL.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// receivedL
			// 
			this.receivedL.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(78)), ((System.Byte)(152)));
			this.receivedL.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.receivedL.ForeColor = System.Drawing.SystemColors.ControlLight;
			this.receivedL.Location = new System.Drawing.Point(20, 8);
			this.receivedL.Name = "receivedL";
			this.receivedL.Size = new System.Drawing.Size(68, 28);
			this.receivedL.TabIndex = 90;
			this.receivedL.Text = "Received:";
			this.receivedL.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// sentL
			// 
			this.sentL.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(78)), ((System.Byte)(152)));
			this.sentL.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.sentL.ForeColor = System.Drawing.SystemColors.ControlLight;
			this.sentL.Location = new System.Drawing.Point(20, 228);
			this.sentL.Name = "sentL";
			this.sentL.Size = new System.Drawing.Size(68, 28);
			this.sentL.TabIndex = 89;
			this.sentL.Text = "Sent:";
			this.sentL.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// separator1
			// 
			this.separator1.BackColor = System.Drawing.SystemColors.Control;
			this.separator1.Location = new System.Drawing.Point(3, 220);
			this.separator1.Name = "separator1";
			this.separator1.Size = new System.Drawing.Size(577, 4);
			this.separator1.TabIndex = 97;
			// 
			// TerminalForm
			// 
			this.AcceptButton = this.sendB;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.closeB;
			this.ClientSize = new System.Drawing.Size(582, 564);
			this.Controls.Add(this.separator1);
			this.Controls.Add(this.receivedL);
			this.Controls.Add(this.sentL);
			this.Controls.Add(this.receivedTB);
			this.Controls.Add(this.colorP);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "TerminalForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Prototyping Board Manager - Terminal Window";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.TerminalForm_Closing);
			this.Load += new System.EventHandler(this.TerminalForm_Load);
			this.colorP.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		
		/// <summary>
		/// Returns oldArray followed by newArray; note the argument order, e.g. new {3} and old
		/// {1,2} give {1,2,3}.
		/// </summary>
		public byte[] insertBytes(byte[] newArray, byte[] oldArray)
		{
			byte[] TMP = new byte[oldArray.Length + newArray.Length];
			oldArray.CopyTo(TMP, 0);
			newArray.CopyTo(TMP, oldArray.Length);
			return TMP;
		}

		/// <summary>
		/// Hex mode writes each byte as two lowercase digits plus a space, e.g. {0x0A, 0xFF} gives
		/// "0a ff ", while ASCII mode turns each byte into the char with the same code.
		/// </summary>
		public string bytesToString(byte[] ba, bool asciiMode)
		{
			string S = "";
			if(asciiMode)
				for(int i=0; i < ba.Length; i++)
					S += Convert.ToChar(ba[i]);
			else
				for(int i=0; i < ba.Length; i++)
					S += ( (ba[i] < 0x10) ? "0" : "") + Convert.ToString(ba[i], 16) + " ";
			return S;
		}

		public void updateTextBox(TextBox TB, byte[] byteArray, bool asciiMode)
		{
			TB.Text = "";
			// Three characters per byte matches the hex width of two digits and a space.
			TB.MaxLength = byteArray.Length * 3;
			for(int i=0; i < byteArray.Length; i++)
			{
				if(asciiMode)
					TB.Text += Convert.ToChar(byteArray[i]);
				else
					TB.Text += ( (byteArray[i] < 0x10) ? "0" : "") + Convert.ToString(byteArray[i], 16) + " ";
			}
		}
		/// <summary>
		/// Builds the text in strings and assigns it once; the flush at i % 40 == 0 happens after
		/// bytes 0, 40, 80 and so on, and the trailing append catches the rest, so the result
		/// equals plain concatenation.
		/// </summary>
		public void updateTextBox2(TextBox TB, byte[] byteArray, bool asciiMode)
		{
			string S = "", tmp = "";
			TB.MaxLength = byteArray.Length * 3;
			for(int i=0; i < byteArray.Length; i++)
			{
				if(asciiMode)
					tmp += Convert.ToChar(byteArray[i]);
				else
					tmp += ( (byteArray[i] < 0x10) ? "0" : "") + Convert.ToString(byteArray[i], 16) + " ";
				if(i % 40 == 0)
				{
					S += tmp;
					tmp = "";
				}
			}
			S += tmp;
			TB.Text = S;
		}

		public void disableControls()
		{
			asciiRB.Enabled = false;
			hexadecimalRB.Enabled = false;
			clearB.Enabled = false;
		}
		
		public void enableControls()
		{
			asciiRB.Enabled = true;
			hexadecimalRB.Enabled = true;
			clearB.Enabled = true;
			toSendTB.Focus();
		}
		
		public void receiveIncomingBytes(byte[] incomingBytes)
		{
			// Mode and clear controls are off while both history strings are appended and redrawn,
			// then input focus returns to the send box.
			disableControls();
			RECEIVED_ASCII += bytesToString(incomingBytes, true);
			RECEIVED_HEXADECIMAL += bytesToString(incomingBytes, false);
			updateTextBoxes();
			enableControls();
		}

		private void sendB_Click(object sender, EventArgs e)
		{
			try
			{
					// A parse failure surfaces as FormatException before anything is sent, so the
					// history stays unchanged; other failures, such as from SEND_BYTES, go to
					// owner.handleException.
					TO_SEND = byteArrayFromString(toSendTB.Text, asciiRB.Checked);
					owner.SEND_BYTES(TO_SEND, TO_SEND.Length);						// send and stash
					SENT_ASCII += bytesToString(TO_SEND, true);
					SENT_HEXADECIMAL += bytesToString(TO_SEND, false);
					TO_SEND = new byte[0];

					updateTextBoxes();
					toSendTB.Focus();
					toSendTB.SelectAll();		// select all crap for easier replacement
			}catch(FormatException)
			{
				MessageBox.Show("Unable to parse submitted string.\nPlease submit valid values for chosen mode.", "Error");
			}
			catch(Exception ex)
			{
				owner.handleException(ex);
			}
		}

		/// <summary>
		/// Changing the radio choice raises CheckedChanged on both buttons, so a switch redraws
		/// twice with the same result.
		/// </summary>
		private void hexadecimalRB_CheckedChanged(object sender, EventArgs e)
		{
			updateTextBoxes();
		}

		/// <summary>
		/// The mode comes from asciiRB.Checked. In hex mode, input like "0a,ff  1" splits into
		/// tokens, skips empty ones and parses each in base 16, giving {0x0A, 0xFF, 0x01}. A token
		/// such as "100" overflows a byte, and any such error is rethrown as FormatException.
		/// </summary>
		private byte[] byteArrayFromString(string sourceString, bool asciiMode)
		{
			try
			{
				byte[] tmp;

				if(asciiRB.Checked)		// ASCII mode
				{
					tmp = new byte[sourceString.Length];
					for (int i=0; i<tmp.Length; i++)
						tmp[i] = Convert.ToByte(sourceString[i]);
				}
				else					// hex mode
				{
					char[] delimiters = new char[] {' ', ',', ';', '-', '/', '.', ':', '\\', '|', '_', '(', ')'};
					// The count limit is one more than the string length, which never caps the split,
					// so every token is produced.
					string[] textualByteValues = sourceString.Split(delimiters, sourceString.Length + 1);
					// Sized for every token, empty ones included; n counts the parsed bytes, and
					// only those n are copied into the exact-size result.
					byte[] tmp2 = new byte[textualByteValues.Length];
					int  n= 0;

					for(int i=0; i < textualByteValues.Length; i++)
					{
						if(textualByteValues[i].Length > 0)	// double delimiters are treated as one
							tmp2[n++] = Convert.ToByte(textualByteValues[i], 16);
					}

					tmp = new byte[n];
					for (int i=0; i<tmp.Length; i++)
						tmp[i] = tmp2[i];
				}

				return tmp;
			}
			catch(Exception)
			{
				throw new FormatException();
			}
		}

		public void switchPolling(bool on)
		{	}

		private void updateAllTextBoxes()
		{
			updateTextBox2(receivedTB, RECEIVED, asciiRB.Checked);
			updateTextBox2(sentTB, SENT, asciiRB.Checked);
			updateTextBox2(toSendTB, TO_SEND, asciiRB.Checked);
		}

		private void updateTextBoxes()
		{
			// Hex is the default because hexadecimalRB starts checked.
			if(asciiRB.Checked)
			{
				sentTB.MaxLength = SENT_ASCII.Length;
				receivedTB.MaxLength = RECEIVED_ASCII.Length;

				sentTB.Text = SENT_ASCII;
				receivedTB.Text = RECEIVED_ASCII;
			}
			else // hexadecimal mode
			{
				sentTB.MaxLength = SENT_HEXADECIMAL.Length;
				receivedTB.MaxLength = RECEIVED_HEXADECIMAL.Length;

				sentTB.Text = SENT_HEXADECIMAL;
				receivedTB.Text = RECEIVED_HEXADECIMAL;
			}
		}

		private void TerminalForm_Load(object sender, EventArgs e)
		{
			// The thread lives from Load until Closing aborts it.
			pollingThread = new System.Threading.Thread(new System.Threading.ThreadStart(owner.pollingForTerminal));
			pollingThread.Start();
		}

		private void TerminalForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			pollingThread.Abort();	// stop polling before closing
		}

		private void clearB_Click(object sender, EventArgs e)
		{
			// Clears both renderings of both histories and the input box; TO_SEND is already empty
			// between sends.
			SENT_ASCII = SENT_HEXADECIMAL = RECEIVED_ASCII = RECEIVED_HEXADECIMAL = "";
			toSendTB.Text = "";
			updateTextBoxes();
		}

		private void asciiRB_CheckedChanged(object sender, EventArgs e)
		{
			updateTextBoxes();
		}

		private void receivedTB_DoubleClick(object sender, EventArgs e)
		{
			// Double-clicking selects the whole history for copying.
			receivedTB.SelectAll();
		}

		private void sentTB_DoubleClick(object sender, EventArgs e)
		{
			sentTB.SelectAll();
		}
	}
}
