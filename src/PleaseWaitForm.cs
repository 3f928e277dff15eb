/*
 * Topmost message window without a control box, shown without blocking while a long step runs.
 * showFeedback stores the owner, sets the text, shows the window and repaints it at once;
 * hideFeedback hides it and repaints the stored owner.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace USBTransfer {
	/// <summary>Summary description for PleaseWaitForm.</summary>

	public class PleaseWaitForm : System.Windows.Forms.Form {
		private System.Windows.Forms.Form ownerForm;
		private System.Windows.Forms.Label feedbackLabel;
		/// <summary>Required designer variable.</summary>
		private System.ComponentModel.Container components = null;

		public PleaseWaitForm() {
			//Required for Windows Form Designer support
			InitializeComponent();
		}

		public void showFeedback(string feedbackText, Form owner) {
			ownerForm = owner;
			feedbackLabel.Text = feedbackText;
			Show();
			// Refresh paints the window immediately, since the caller's ongoing work may keep the
			// message loop from painting it.
			Refresh();
		}

		public void hideFeedback() {
			Hide();
			// Still null if hideFeedback runs before any showFeedback.
			if(ownerForm != null) {
				ownerForm.Refresh();
			}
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PleaseWaitForm));
			this.feedbackLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			//
			// feedbackLabel
			//
			this.feedbackLabel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(78)), ((System.Byte)(152)));
			this.feedbackLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.feedbackLabel.ForeColor = System.Drawing.Color.Yellow;
			this.feedbackLabel.Location = new System.Drawing.Point(4, 4);
			this.feedbackLabel.Name = "feedbackLabel";
			this.feedbackLabel.Size = new System.Drawing.Size(324, 52);
			this.feedbackLabel.TabIndex = 0;
			this.feedbackLabel.Text = "Please wait...";
			this.feedbackLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// PleaseWaitForm
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(8, 17);
			this.ClientSize = new System.Drawing.Size(334, 60);
			this.ControlBox = false;
			this.Controls.Add(this.feedbackLabel);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PleaseWaitForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Prototyping Board Manager";
			this.TopMost = true;
			this.ResumeLayout(false);
		}
		#endregion

	} 	// class

} // namespace
