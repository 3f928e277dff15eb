/*
 * Checks the rules under the jobs by calling the main window's members directly, private ones
 * through Dialogs.Call: PBS file checks, sector address arithmetic at its limits,
 * erase-before-write and safe upload across a sector boundary, the read loop's waiting and its
 * giving up, and the input checks for bitstreams, uploaded files and terminal text. Each case runs
 * on the UI thread through Ui.Run, and where an error box is expected, Dialogs records and closes
 * it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using static USBTransfer.Tests.Dialogs;

namespace USBTransfer.Tests {
	/// <summary>The rules and error paths that the jobs rest on.</summary>
	public class RuleTests {
		/// <summary>
		/// Three broken copies of Board1.pbs: a key removed with its value, the sector list moved
		/// before its count, and a sector start changed so that none equals the user data address.
		/// </summary>
		[Theory]
		[InlineData("FPGA_DESCRIPTION", null)]
		[InlineData("SECTORS_STARTING_ADDRESSES", "NUMBER_OF_SECTORS")]
		[InlineData("80000", "80001")]
		public void LoadPBSpecsRefusesAnIncompleteFile(string line, string replacement) {
			string[] lines = File.ReadAllLines(Path.Combine(Board.Dir, "PBS_files", "Board1.pbs"));
			int at = Array.IndexOf(lines, line);
			if (replacement == "NUMBER_OF_SECTORS") {
				// The sector list moved before its count.
				int count = Array.IndexOf(lines, replacement);
				// Keeps everything before NUMBER_OF_SECTORS, then the list and all that follows
				// it, then the count key and its value at the end; this relies on the count coming
				// first in the file.
				lines = lines.Take(count).Concat(lines.Skip(at)).Concat(lines.Skip(count).Take(2)).ToArray();
			} else if (replacement == null) {
				// Drops the key line and the value line after it.
				lines = lines.Take(at).Concat(lines.Skip(at + 2)).ToArray();
			} else {
				lines[at] = replacement; // no sector starts at the user data address any more
			}
			string file = Board.TempFile("invalid.pbs", System.Text.Encoding.ASCII.GetBytes(string.Join("\n", lines) + "\n"));
			Ui.Run(() => {
				using (Dialogs dialogs = new Dialogs(Answer(DialogResult.OK))) {
					RppMainForm main = Ui.Start();
					// loadPBSpecs returns false, leaves the specs unloaded and shows one box
					// naming the file.
					Assert.False((bool)Call(main, "loadPBSpecs", file));
					Assert.False(main.PBSpecsAreLoaded);
					Assert.StartsWith("The following file is not a valid PBS file:", dialogs.Messages.Single());
				}
			});
		}

		[Fact]
		public void SectorArithmeticAtTheEdges() {
			Ui.Run(() => {
				using (Dialogs dialogs = new Dialogs(Answer(DialogResult.OK), Answer(DialogResult.OK))) {
					RppMainForm main = Ui.Start();
					// With 0x10000-byte sectors, 0x8FFFF is the last byte of sector 8 and 0x90000
					// the first of sector 9; 0x1FFFFF, the last byte of the 2 MB flash, is in
					// sector 31.
					Assert.Equal(31, main.noOfSectorWithAddress(0x1FFFFF));
					Assert.Equal(8, main.noOfSectorWithAddress(0x8FFFF));
					Assert.Equal(9, main.noOfSectorWithAddress(0x90000));
					Assert.Equal(0x1F0000u, main.startingAddress(31));
					Assert.Equal(0x1FFFFFu, main.endingAddress(31));
					Assert.Equal(0x8FFFFu, main.endingAddress(8));
					// Sector numbers out of range, 32 above and -1 below, yield 0x200000, the
					// flash size, and one error box each, answered by the two OKs.
					Assert.Equal(0x200000u, main.startingAddress(32));
					Assert.Equal(0x200000u, main.endingAddress(-1));
					Assert.Equal(new[] { "Error determining the starting address of sector 32.\nThe sector number is invalid.", "Error determining the ending address of sector -1.\nThe sector number is invalid." }, dialogs.Messages);
				}
			});
		}

		[Fact]
		public void UploadErasesEverySectorTheRangeTouches() {
			Ui.Run(() => {
				RppMainForm main = Ui.Start();
				// 0x200 bytes from 0x9FF00 cross into sector 10 at 0xA0000, so both sectors hold
				// zeros before the second write.
				Board.Write(main, 0x9FF00, new byte[0x200]);
				// These four bytes also straddle 0xA0000; every other byte read back is 0xFF, so
				// the upload erased both sectors it touched.
				Board.Write(main, 0x9FFFE, new byte[] { 0xA1, 0xA2, 0xA3, 0xA4 });
				byte[] flash = Board.Read(main, 0x9FF00, 0x200);
				Assert.Equal(new byte[] { 0xA1, 0xA2, 0xA3, 0xA4 }, flash.Skip(0xFE).Take(4));
				Assert.True(flash.Take(0xFE).Concat(flash.Skip(0x102)).All(b => b == 0xFF));
			});
		}

		[Fact]
		public void SafeUploadKeepsTheRestOfTheTouchedSectors() {
			// 0x20000 bytes at 0xC0000 fill sectors 12 and 13; with a period of 251, sector 13
			// does not repeat sector 12's bytes.
			byte[] pattern = Enumerable.Range(0, 0x20000).Select(i => (byte)(i % 251)).ToArray();
			Ui.Run(() => {
				RppMainForm main = Ui.Start();
				Board.Write(main, 0xC0000, pattern);
				Assert.True(main.connect());
				// Four zeros at 0xCFFFE cross the 0xD0000 boundary, clearing pattern offsets
				// 0xFFFE to 0x10001 while the rest of both sectors keeps the pattern.
				Assert.True(main.SAFE_UPLOAD(new byte[] { 0, 0, 0, 0 }, 4, 0xCFFFE));
				main.disconnect();
				byte[] expected = (byte[])pattern.Clone();
				Array.Clear(expected, 0xFFFE, 4);
				Assert.Equal(expected, Board.Read(main, 0xC0000, 0x20000));
			});
		}

		[Fact]
		public void ReceiveBytesWaitsForLateBytesAndGivesUpOnSilence() {
			byte[] request = { (byte)MSG.READ_OP, 0x1F, 0, 0, 0x1F, 0, 3 };
			Ui.Run(() => {
				using (Dialogs dialogs = new Dialogs(Answer(DialogResult.OK))) {
					RppMainForm main = Ui.Start();
					Assert.True(main.connect());
					Board.FT_Write(request, 7);
					// The second request goes out 50 ms later, so RECEIVE_BYTES must keep waiting
					// for the second six-byte reply instead of returning after the first.
					Task late = Task.Run(() => { Thread.Sleep(50); Board.FT_Write(request, 7); });
					byte[] received = new byte[14];
					// Fills 12 bytes from index 2 on, leaving indexes 0 and 1 at 0.
					Assert.True(main.RECEIVE_BYTES(received, 2, 12));
					late.Wait();
					byte[] answer = { 1, 0xFF, 0xFF, 0xFF, 0xFF, 1 };
					Assert.Equal(new byte[] { 0, 0 }.Concat(answer).Concat(answer), received);
					// With nothing more sent, asking for one more byte fails and reports the
					// desynchronization.
					Assert.False(main.RECEIVE_BYTES(received, 0, 1));
					main.disconnect();
					Assert.StartsWith("The prototyping board has become desynchronized.", dialogs.Messages.Single());
				}
			});
		}

		[Fact]
		public void EraseRefusedOffASectorStart() {
			Ui.Run(() => {
				using (Dialogs dialogs = new Dialogs(Answer(DialogResult.OK))) {
					RppMainForm main = Ui.Start();
					Assert.True(main.connect());
					// 0x90010 is 0x10 past sector 9's start at 0x90000, so the erase is refused.
					Assert.False(main.ERASE(0x90010));
					main.disconnect();
					Assert.Equal("No flash sector with the starting address that was sent.", dialogs.Messages.Single());
				}
			});
		}

		[Fact]
		public void SelectBitstreamRefusesNoLeaderAndWrongSize() {
			// Only three 0xFF lead this file, while a bitstream starts with four, and it has no
			// header.
			string noLeader = Board.TempFile("noleader.bit", Enumerable.Repeat((byte)0xFF, 3).Concat(new byte[212392]).ToArray());
			// 212391 is one byte short of the 212392 that the board takes.
			string wrongSize = Board.BitFile("short.bit", Board.Bitstream(212391, 1));
			Ui.Run(() => {
				// After the two refusals the third file dialog is cancelled, so selectBitstream
				// returns null.
				using (Dialogs dialogs = new Dialogs(Pick(noLeader), Answer(DialogResult.OK), Pick(wrongSize), Answer(DialogResult.OK), Answer(DialogResult.Cancel))) {
					RppMainForm main = Ui.Start();
					Assert.Null(Call(main, "selectBitstream", BitstreamVariant.USER));
					Assert.Equal(2, dialogs.Messages.Count);
					Assert.StartsWith("The selected file is not a valid bitstream file.", dialogs.Messages[0]);
					Assert.StartsWith("The size of the selected file does not match", dialogs.Messages[1]);
				}
			});
		}

		[Fact]
		public void UploadFileRefusesEmptyAndOversizedFiles() {
			string empty = Board.TempFile("empty.bin", new byte[0]);
			// 0x180001 is one byte over the user area: 0x200000 of flash minus the 0x80000 before
			// user data leaves 0x180000.
			string oversized = Board.TempFile("oversized.bin", new byte[0x180001]);
			Ui.Run(() => {
				using (Dialogs dialogs = new Dialogs(Pick(empty), Answer(DialogResult.OK), Pick(oversized), Answer(DialogResult.OK), Answer(DialogResult.Cancel))) {
					RppMainForm main = Ui.Start();
					Menu(main, "menuUploadFile");
					Assert.Equal(2, dialogs.Messages.Count);
					Assert.StartsWith("The size of the selected file is null.", dialogs.Messages[0]);
					Assert.StartsWith("The selected file exceeds the flash user data area size.", dialogs.Messages[1]);
				}
			});
		}

		[Fact]
		public void TerminalParsesDelimitedHexAndAsciiAndRefusesLargeTokens() {
			Ui.Run(() => {
				TerminalForm terminal = (TerminalForm)Field(Ui.Start(), "terminalForm");
				// Commas, semicolons, spaces, dashes, slashes, colons and parentheses all split
				// tokens, empty tokens are skipped, and each token is read as hex, so "a" gives
				// 0x0A.
				Assert.Equal(new byte[] { 0x05, 0x1F, 0, 0xA, 0xFF, 1 }, (byte[])Call(terminal, "byteArrayFromString", "05,1f;;0 - a/ff:(1)", false));
				// 0x100 does not fit in a byte; the FormatException comes wrapped in
				// TargetInvocationException because of the reflection call.
				Exception tooLarge = Assert.Throws<System.Reflection.TargetInvocationException>(() => Call(terminal, "byteArrayFromString", "05 100", false));
				Assert.IsType<FormatException>(tooLarge.InnerException);
				((RadioButton)Field(terminal, "asciiRB")).Checked = true;
				// In ASCII mode each character becomes its own code, the space included.
				Assert.Equal(new byte[] { 0x41, 0x20, 0x31 }, (byte[])Call(terminal, "byteArrayFromString", "A 1", false));
			});
		}
	}
}
