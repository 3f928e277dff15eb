/*
 * Drives each user job through the main window's menus and blue label on the single UI thread of
 * Ui.Run, with a Dialogs queue answering the modal windows in the order they appear: message
 * boxes, file dialogs and the program's own forms. A form's answer can click buttons that open
 * further windows, and the next queued answers handle those. Flash results are checked by reading
 * back through the program's READ once the job is done. Files the tests move aside are put back in
 * finally blocks, and created files are deleted. USER_DATA links the offsets that the forms show
 * to absolute flash addresses.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static USBTransfer.Tests.Dialogs;

namespace USBTransfer.Tests {
	/// <summary>One test for each of the user's jobs, started where the user starts it.</summary>
	public class JobTests {
		/// <summary>
		/// Start of the user data area, as Properties reports it: user first sector 8 times the
		/// 0x10000 sector size (sector 31 starts at 0x1F0000) gives 0x80000. Upload and download
		/// offsets in the forms are added to it.
		/// </summary>
		const uint USER_DATA = 0x80000;

		[Fact]
		public void StartLoadsBoardOneWithoutMessage() {
			Ui.Run(() => {
				using (Dialogs dialogs = new Dialogs()) {
					RppMainForm main = Ui.Start();
					Assert.Equal("Prototyping Board Manager", main.Text);
					Assert.Equal(new[] { "Board", "Bitstreams", "Data", "Tools", "Help" }, main.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
					Assert.Equal("Click here to &upload an user bitstream", ((Label)Field(main, "dragNDropL")).Text);
					Assert.True(main.PBSpecsAreLoaded);
					Assert.Equal("Spartan-3 prototyping board", main.PB_name);
					Assert.Equal(32, main.PB_sectorsSAs.Length);
					Assert.Equal(8u, main.PB_userFirstSector);
					// Gives the Dialogs timer a chance to tick, so a box opened during start-up
					// would be recorded before the check.
					Application.DoEvents();
					Assert.Empty(dialogs.Messages);
				}
			});
			// Before board 1 is installed, the program starts with the board unknown and offers to
			// install it when it is first used.
			string installed = Path.Combine(Board.Dir, "PBS_files", "Board1.pbs");
			Ui.Run(() => {
				// The move runs inside the body, so the window is made while the file is away;
				// finally puts it back even when an assertion fails.
				File.Move(installed, installed + ".aside");
				try {
					using (Dialogs dialogs = new Dialogs(Answer(DialogResult.Cancel))) {
						RppMainForm main = Ui.Start();
						Assert.False(main.PBSpecsAreLoaded);
						// Properties is the first use of the board here, so it brings the install
						// offer, which Cancel declines.
						Menu(main, "menuProperties");
						Assert.StartsWith("The connected prototyping board has not been installed yet.", dialogs.Messages.Single());
					}
				} finally {
					File.Move(installed + ".aside", installed);
				}
			});
		}

		[Fact]
		public void PropertiesShowsSpecsAndSectorTable() {
			Ui.Run(() => {
				// Yes answers the first box, which holds the specs; the second box then holds the
				// sector table, whose last line shows sector 31 at 0x1f0000.
				using (Dialogs dialogs = new Dialogs(Answer(DialogResult.Yes), Answer(DialogResult.OK))) {
					RppMainForm main = Ui.Start();
					Menu(main, "menuProperties");
					Assert.Equal(2, dialogs.Messages.Count);
					Assert.Contains("Prototyping board name: Spartan-3 prototyping board", dialogs.Messages[0]);
					Assert.Contains("FPGA: Xilinx Spartan-3 XC3S400", dialogs.Messages[0]);
					Assert.Contains("Flash size: 2097152", dialogs.Messages[0]);
					Assert.Contains("User data real starting address: 0x80000", dialogs.Messages[0]);
					Assert.Contains("Number of sectors: 32", dialogs.Messages[1]);
					Assert.Contains("31:\t0x 1f0000", dialogs.Messages[1]);
				}
			});
		}

		[Fact]
		public void NewBoardRefusesInstalledCopyThenInstalls() {
			string installed = Path.Combine(Board.Dir, "PBS_files", "Board1.pbs");
			string target = Path.Combine(Board.Dir, "PBS_files", "Board2.pbs");
			string[] lines = File.ReadAllLines(installed);
			// Index 1 is the value under PROTOTYPING_BOARD_ID, as the check on Board1.pbs below
			// shows, and index 3 is the name, so the copy describes a different board.
			lines[1] = "2";
			lines[3] = "Second board";
			string external = Board.TempFile("board2.pbs", System.Text.Encoding.ASCII.GetBytes(string.Join("\n", lines) + "\n"));
			try {
				Ui.Run(() => {
					// Answers in window order: OK on the first box, the installed Board1.pbs in
					// the file dialog, OK on its refusal, the new file in the second file dialog,
					// and No on the box after the success message.
					using (Dialogs dialogs = new Dialogs(Answer(DialogResult.OK), Pick(installed), Answer(DialogResult.OK), Pick(external), Answer(DialogResult.No))) {
						RppMainForm main = Ui.Start();
						Menu(main, "menuInstall");
						Assert.Contains("already installed", dialogs.Messages[1]);
						Assert.Contains("\"Second board\" successfully installed.", dialogs.Messages[2]);
					}
				});
				// Install copies the file unchanged as Board2.pbs, and the refused attempt leaves
				// Board1.pbs with ID 1.
				Assert.Equal(File.ReadAllText(external), File.ReadAllText(target));
				Assert.Equal("PROTOTYPING_BOARD_ID\n1", string.Join("\n", File.ReadAllLines(installed).Take(2)));
			} finally {
				// Board2.pbs is deleted even on failure, so later tests start with only board 1
				// installed.
				File.Delete(target);
			}
		}

		[Fact]
		public void UserBitstreamFromBlueLabel() {
			// 212392 is the bitstream size the board takes; one byte fewer is refused in
			// RuleTests. A different seed in each test keeps an earlier test's bytes from
			// matching.
			byte[] bitstream = Board.Bitstream(212392, 4);
			string file = Board.BitFile("user.bit", bitstream);
			Ui.Run(() => {
				using (Dialogs dialogs = new Dialogs(Pick(file), Answer(DialogResult.OK))) {
					RppMainForm main = Ui.Start();
					// Calls the label's click handler as a click on it would; the user bitstream
					// is then read back from 0x40000.
					Call(main, "dragNDropL_Click", main, EventArgs.Empty);
					Assert.Equal(new[] { "Bitstream upload complete." }, dialogs.Messages);
					Assert.Equal(bitstream, Board.Read(main, 0x40000, bitstream.Length));
				}
			});
		}

		[Fact]
		public void AlternativeBitstreamInSlotTwo() {
			byte[] bitstream = Board.Bitstream(212392, 5);
			string file = Board.BitFile("alternative.bit", bitstream);
			string start = null, end = null;
			// Runs inside the alternative bitstream form: picks slot 2, keeps the addresses it
			// shows, clicks upload, whose file dialog and completion box the next two answers
			// handle, then closes the form.
			Action<Form> dialog = form => {
				((NumericUpDown)Field(form, "absNumberNUD")).Value = 2;
				start = ((TextBox)Field(form, "saTB")).Text;
				end = ((TextBox)Field(form, "eaTB")).Text;
				Click(form, "uploadB");
				form.Close();
			};
			Ui.Run(() => {
				using (Dialogs dialogs = new Dialogs(dialog, Pick(file), Answer(DialogResult.OK))) {
					RppMainForm main = Ui.Start();
					Menu(main, "menuUploadAlternativeBitstreams");
					// The shown addresses are relative to USER_DATA: c0000 to fffff is slot 2's
					// 0x40000 bytes, read back at 0x80000 + 0xC0000 = 0x140000.
					Assert.Equal("c0000", start);
					Assert.Equal("fffff", end);
					Assert.Equal(new[] { "Bitstream upload complete." }, dialogs.Messages);
					Assert.Equal(bitstream, Board.Read(main, 0x140000, bitstream.Length));
				}
			});
		}

		[Fact]
		public void DefaultBitstreamAfterConfirmation() {
			byte[] bitstream = Board.Bitstream(212392, 6);
			string file = Board.BitFile("default.bit", bitstream);
			Ui.Run(() => {
				// Yes confirms replacing the default bitstream before the file dialog opens; the
				// default slot starts at flash address 0.
				using (Dialogs dialogs = new Dialogs(Answer(DialogResult.Yes), Pick(file), Answer(DialogResult.OK))) {
					RppMainForm main = Ui.Start();
					Menu(main, "menuUploadDefaultBitstream");
					Assert.Contains("Are you sure you want to replace the default bitstream?", dialogs.Messages[0]);
					Assert.Equal("Bitstream upload complete.", dialogs.Messages[1]);
					Assert.Equal(bitstream, Board.Read(main, 0, bitstream.Length));
				}
			});
		}

		[Fact]
		public void UploadFileAtHexOffset() {
			string file = Board.TempFile("three.bin", new byte[] { 0x12, 0x34, 0x56 });
			// The start offset is relative to USER_DATA, so 0x10 puts the file at 0x80010.
			Action<Form> transfer = form => {
				((UploadDownloadForm)form).saNUD.Value = 0x10;
				Click(form, "proceedB");
			};
			Ui.Run(() => {
				// Answers: the file in the dialog, the transfer form, No on the box that follows
				// it, and OK on the completion box.
				using (Dialogs dialogs = new Dialogs(Pick(file), transfer, Answer(DialogResult.No), Answer(DialogResult.OK))) {
					RppMainForm main = Ui.Start();
					// Zeros are written first, so the check shows that the upload erased the
					// touched sector: the bytes around the file read 0xFF, not 0.
					Board.Write(main, USER_DATA, Enumerable.Repeat((byte)0, 0x20).ToArray());
					Menu(main, "menuUploadFile");
					Assert.Equal("File upload complete.", dialogs.Messages.Last());
					byte[] expected = Enumerable.Repeat((byte)0xFF, 0x20).ToArray();
					expected[0x10] = 0x12; expected[0x11] = 0x34; expected[0x12] = 0x56;
					Assert.Equal(expected, Board.Read(main, USER_DATA, 0x20));
				}
			});
		}

		[Fact]
		public void DownloadDataToFile() {
			string file = Path.Combine(Board.Folder, "download-" + Guid.NewGuid() + ".bin");
			// The range 0x100 to 0x11F, both included, is 0x20 bytes starting at USER_DATA +
			// 0x100.
			Action<Form> transfer = form => {
				((UploadDownloadForm)form).eaNUD.Value = 0x11F;
				((UploadDownloadForm)form).saNUD.Value = 0x100;
				Click(form, "proceedB");
			};
			Ui.Run(() => {
				using (Dialogs dialogs = new Dialogs(transfer, Pick(file), Answer(DialogResult.OK))) {
					RppMainForm main = Ui.Start();
					// Board.Write erases the sector first, so the downloaded range holds 0xFF
					// except the three bytes at 0x110, which land at offsets 0x10 to 0x12 of the
					// file.
					Board.Write(main, USER_DATA + 0x110, new byte[] { 1, 2, 3 });
					Menu(main, "menuDownloadData");
					Assert.Equal(new[] { "Data download complete." }, dialogs.Messages);
				}
			});
			byte[] expected = Enumerable.Repeat((byte)0xFF, 0x20).ToArray();
			expected[0x10] = 1; expected[0x11] = 2; expected[0x12] = 3;
			Assert.Equal(expected, File.ReadAllBytes(file));
			File.Delete(file);
		}

		[Fact]
		public void TerminalSendsShowsAnswerSwitchesClearsAndRefuses() {
			string sent = null, received = null, ascii = null, cleared = null;
			// Runs inside the terminal form on the UI thread, so DoEvents in the loop lets the
			// form show the reply as it arrives.
			Action<Form> terminal = form => {
				TextBox toSend = (TextBox)Field(form, "toSendTB"), sentTB = (TextBox)Field(form, "sentTB"), receivedTB = (TextBox)Field(form, "receivedTB");
				toSend.Text = "05 1f 00 00 1f 00 01";
				Click(form, "sendB");
				// Four reply bytes, shown as two hex digits and a space each, make 12 characters;
				// the loop gives up after 100 rounds of 20 ms, about 2 s.
				for (int i = 0; i < 100 && receivedTB.Text.Length < 12; i++) { Thread.Sleep(20); Application.DoEvents(); }
				sent = sentTB.Text;
				received = receivedTB.Text;
				((RadioButton)Field(form, "asciiRB")).Checked = true;
				ascii = sentTB.Text;
				((RadioButton)Field(form, "hexadecimalRB")).Checked = true;
				Click(form, "clearB");
				cleared = sentTB.Text + receivedTB.Text;
				// "zz" is not hex, so this send is refused with the single message box, which is
				// answered OK.
				toSend.Text = "05 zz";
				Click(form, "sendB");
				form.Close();
			};
			Ui.Run(() => {
				using (Dialogs dialogs = new Dialogs(terminal, Answer(DialogResult.OK))) {
					RppMainForm main = Ui.Start();
					Menu(main, "menuTerminalWindow");
					Assert.Equal("05 1f 00 00 1f 00 01 ", sent);
					Assert.Equal("01 ff ff 01 ", received);
					Assert.StartsWith("\u0005\u001f", ascii);
					Assert.Equal("", cleared);
					Assert.Equal(new[] { "Unable to parse submitted string.\nPlease submit valid values for chosen mode." }, dialogs.Messages);
				}
			});
		}

		[Fact]
		public void EraseUserSector() {
			string start = null, end = null;
			Action<Form> erase = form => {
				((EraseSectorsForm)form).sectorNumberNUD.Value = 3;
				start = ((TextBox)Field(form, "saTB")).Text;
				end = ((TextBox)Field(form, "eaTB")).Text;
				Click(form, "eraseB");
				Click(form, "finishB");
			};
			Ui.Run(() => {
				using (Dialogs dialogs = new Dialogs(erase, Answer(DialogResult.OK))) {
					RppMainForm main = Ui.Start();
					Board.Write(main, 0xBFFFC, new byte[] { 0, 0, 0, 0 });
					Menu(main, "menuEraseSectors");
					Assert.Equal("30000", start);
					Assert.Equal("3ffff", end);
					Assert.Equal(new[] { "Sector 3 erasing complete." }, dialogs.Messages);
					Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF }, Board.Read(main, 0xBFFFC, 4));
				}
			});
		}

		[Fact]
		public void UserManualsOpenWithDesktopOpener() {
			string bin = Path.Combine(Board.Folder, "opener");
			string log = Path.Combine(bin, "opened");
			Directory.CreateDirectory(bin);
			File.Delete(log);
			// A shell script named xdg-open, put first on PATH, appends each argument it gets to
			// the log.
			File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> " + log + "\n");
			System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
			Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
			Ui.Run(() => {
				using (Dialogs dialogs = new Dialogs()) {
					RppMainForm main = Ui.Start();
					Menu(main, "menuEnglish");
					Menu(main, "menuPortuguese");
					Application.DoEvents();
					Assert.Empty(dialogs.Messages);
				}
			});
			// Polls up to 100 × 50 ms, about 5 s, until the log has both lines.
			for (int i = 0; i < 100 && (!File.Exists(log) || File.ReadAllLines(log).Length < 2); i++) Thread.Sleep(50);
			string[] opened = File.ReadAllLines(log); // the two openers run side by side, in either order
			Assert.Equal(new[] { "PBM_user_manual_EN.pdf", "PBM_user_manual_PT.pdf" }, opened.Select(Path.GetFileName).OrderBy(name => name));
			// Each logged path must also name an existing file, not only the right file name.
			Assert.All(opened, path => Assert.True(File.Exists(path)));
		}

		[Fact]
		public void AboutBox() {
			Ui.Run(() => {
				using (Dialogs dialogs = new Dialogs(Answer(DialogResult.OK))) {
					RppMainForm main = Ui.Start();
					Menu(main, "menuAbout");
					Assert.StartsWith("\nPrototyping Board Manager\nv1.0 (beta) 2006", dialogs.Messages.Single());
				}
			});
		}

		[Fact]
		public void ConnectionChecks() {
			// Answer to the third box: clears AID_DEVICES so the next connect finds the board,
			// opens the test's own line and sends seven bytes whose reply waits unread; Retry then
			// makes the program meet those bytes, giving the fourth message.
			Action<Form> pendingBytes = form => {
				Environment.SetEnvironmentVariable("AID_DEVICES", null);
				Board.FT_Open();
				Board.FT_Write(new byte[] { 5, 0, 0, 0, 0, 0, 1 }, 7);
				form.DialogResult = DialogResult.Retry;
			};
			try {
				Ui.Run(() => {
					using (Dialogs dialogs = new Dialogs(Answer(DialogResult.Cancel), Answer(DialogResult.Cancel), pendingBytes, Answer(DialogResult.OK))) {
						RppMainForm main = Ui.Start();
						// As the first three messages show, AID_DEVICES 0 makes connect find no
						// board and 2 finds other devices.
						Environment.SetEnvironmentVariable("AID_DEVICES", "0");
						Menu(main, "menuProperties");
						Environment.SetEnvironmentVariable("AID_DEVICES", "2");
						Menu(main, "menuEraseSectors");
						Environment.SetEnvironmentVariable("AID_DEVICES", "0");
						Menu(main, "menuDownloadData");
						Assert.Equal(4, dialogs.Messages.Count);
						Assert.StartsWith("No prototyping board detected.", dialogs.Messages[0]);
						Assert.StartsWith("Alternative devices connected.", dialogs.Messages[1]);
						Assert.StartsWith("No prototyping board detected.", dialogs.Messages[2]);
						Assert.StartsWith("The prototyping board is not responding as expected.", dialogs.Messages[3]);
					}
				});
			} finally {
				// Cleared in finally, so later tests see the board even if this one fails.
				Environment.SetEnvironmentVariable("AID_DEVICES", null);
			}
		}
	}
}
