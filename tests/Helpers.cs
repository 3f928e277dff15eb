using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

// The tests move the program's own files aside at times, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace USBTransfer.Tests {
	/// <summary>Runs every test body on one STA thread, as the program's own UI thread.</summary>
	static class Ui {
		static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
		static readonly List<RppMainForm> started = new List<RppMainForm>();

		static Ui() {
			// The program's file dialogs open in the current folder or the last file's. Mono's dialog can
			// deadlock when it is answered while it still makes thumbnails of a folder's pictures, so the
			// tests work in a folder of their own, which holds none.
			Directory.SetCurrentDirectory(Board.Folder);
			Thread thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); });
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
		}

		/// <summary>The program's main window, made as Main makes it.</summary>
		public static RppMainForm Start() {
			RppMainForm main = new RppMainForm();
			started.Add(main);
			return main;
		}

		public static void Run(Action body) {
			Exception error = null;
			ManualResetEventSlim done = new ManualResetEventSlim();
			work.Add(() => {
				try { body(); } catch (Exception e) { error = e; }
				foreach (RppMainForm main in started) main.Dispose();
				started.Clear();
				done.Set();
			});
			if (!done.Wait(TimeSpan.FromSeconds(60))) throw new TimeoutException("the program is still waiting on a window");
			if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
		}
	}

	/// <summary>
	/// Answers the modal windows that the program opens, in order, from a WinForms timer:
	/// message boxes are recorded and closed with the given result, file dialogs are filled in.
	/// A window with no answer left is closed with Cancel.
	/// </summary>
	class Dialogs : IDisposable {
		public readonly List<string> Messages = new List<string>();
		readonly Queue<Action<Form>> answers;
		readonly HashSet<Form> handled = new HashSet<Form>();
		readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

		public Dialogs(params Action<Form>[] answers) {
			this.answers = new Queue<Action<Form>>(answers);
			timer.Interval = 30;
			timer.Tick += tick;
			timer.Start();
		}

		void tick(object sender, EventArgs e) {
			foreach (Form form in new ArrayList(Application.OpenForms)) {
				if (!form.Modal || !form.Visible || !handled.Add(form)) continue;
				form.VisibleChanged += (s, a) => handled.Remove(form); // a dialog shown again is answered again
				if (form.GetType().Name == "MessageBoxForm") Messages.Add((string)Field(form, "msgbox_text"));
				Action<Form> answer = answers.Count > 0 ? answers.Dequeue() : Answer(DialogResult.Cancel);
				form.BeginInvoke((Action)(() => answer(form)));
			}
		}

		public static Action<Form> Answer(DialogResult result) {
			return form => form.DialogResult = result;
		}

		public static Action<Form> Pick(string path) {
			return form => {
				object dialog = Field(form, "owner");
				((ComboBox)Field(dialog, "fileNameComboBox")).Text = path;
				typeof(FileDialog).GetMethod("OnClickOpenSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { null, EventArgs.Empty });
			};
		}

		public static object Field(object target, string name) {
			for (Type type = target.GetType(); type != null; type = type.BaseType) {
				FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
				if (field != null) return field.GetValue(target);
			}
			throw new MissingFieldException(target.GetType().Name, name);
		}

		public static object Call(object target, string name, params object[] args) {
			return target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(target, args);
		}

		public static void Click(object form, string button) {
			((Button)Field(form, button)).PerformClick();
		}

		public static void Menu(RppMainForm main, string item) {
			((MenuItem)Field(main, item)).PerformClick();
		}

		public void Dispose() {
			timer.Dispose();
		}
	}

	/// <summary>The test's own line to the board stand-in, beside the program's.</summary>
	static class Board {
		[DllImport("AID.dll")] public static extern uint FT_Open();
		[DllImport("AID.dll")] public static extern uint FT_Write(byte[] data, ulong size);

		public static string Dir => AppDomain.CurrentDomain.BaseDirectory;
		public static readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pbm-tests")).FullName;

		public static string TempFile(string name, byte[] content) {
			string path = Path.Combine(Folder, name);
			System.IO.File.WriteAllBytes(path, content);
			return path;
		}

		/// <summary>Reads flash bytes back through the program's own READ.</summary>
		public static byte[] Read(RppMainForm main, uint start, int count) {
			byte[] data = new byte[count];
			if (!main.connect() || !main.READ(start, start + (uint)count - 1, data)) throw new Exception("read failed");
			main.disconnect();
			return data;
		}

		public static void Write(RppMainForm main, uint start, byte[] data) {
			if (!main.connect() || !main.UPLOAD(data, data.Length, start, false)) throw new Exception("upload failed");
			main.disconnect();
		}

		/// <summary>A .bit file: a header, then the bitstream (starting with four 0xFF) of the board's size.</summary>
		public static byte[] Bitstream(int size, byte seed) {
			byte[] bits = new byte[size];
			for (int i = 0; i < size; i++) bits[i] = (byte)(i * 7 + seed);
			bits[0] = bits[1] = bits[2] = bits[3] = 0xFF;
			bits[4] = 0x55;
			return bits;
		}

		public static string BitFile(string name, byte[] bitstream) {
			byte[] header = { 0x00, 0x09, 0x0F, 0xF0, 0x0F, 0xF0, 0xFF, 0x00, 0x01, 0x61 };
			byte[] file = new byte[header.Length + bitstream.Length];
			header.CopyTo(file, 0);
			bitstream.CopyTo(file, header.Length);
			return TempFile(name, file);
		}
	}
}
