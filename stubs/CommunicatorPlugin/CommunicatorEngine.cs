// Stand-in for the device browser plug-in and the page that hosts it, behind part 007's
// GarminDeviceControl (a WebBrowser whose page scripts the plug-in and calls back
// window.external.InvokeMethod). Mono's WebBrowser has no engine on Linux; with
// MONO_BROWSER_ENGINE=webkit it loads the assembly "mono-webkit" and creates
// Mono.WebKit.WebBrowser, which this file is. Navigating "loads" the page at once; the page's
// script functions (initialize, findDevices, setDeviceNumber, read*/write*, cancelReadFromDevice)
// are answered from device folders: each subfolder of the devices folder is one device, described
// by its Device.xml (DisplayName, PartNumber, SoftwareVersion, Id, Description) and holding one
// file per kind of data, named <Type>.<extension> (FitnessHistory.tcx, GpsData.gpx, ...). Written
// files go to the device's NewFiles folder. The devices folder is COMMUNICATOR_DEVICES, else
// "devices" beside this assembly.
//
// Build: make -C stubs/CommunicatorPlugin   (mcs; gives mono-webkit.dll)
// Use:   MONO_BROWSER_ENGINE=webkit MONO_PATH=<this folder> mono SportTracks.exe
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Security;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
	public class WebBrowser : IWebBrowser
	{
		private IntPtr handle;
		private readonly Communicator communicator;
		private readonly IDocument document;
		private readonly INavigation navigation;

		public WebBrowser()
		{
			communicator = new Communicator(this);
			document = (IDocument)new Calls(typeof(IDocument), delegate(string name, object[] args)
			{
				return name == "InvokeScript" ? communicator.Run((string)args[0]) : null;
			}).GetTransparentProxy();
			navigation = (INavigation)new Calls(typeof(INavigation), delegate(string name, object[] args)
			{
				if (name == "Go" && args.Length > 0 && args[0] is string)
				{
					string url = (string)args[0];
					Post(delegate { if (LoadFinished != null) LoadFinished(this, new LoadFinishedEventArgs(url)); });
				}
				return null;
			}).GetTransparentProxy();
		}

		/// <summary>The WinForms WebBrowser this engine draws into.</summary>
		internal System.Windows.Forms.WebBrowser Control
		{
			get { return (System.Windows.Forms.WebBrowser)System.Windows.Forms.Control.FromHandle(handle); }
		}

		/// <summary>Runs action later on the control's thread, as page events arrive.</summary>
		internal void Post(MethodInvoker action)
		{
			System.Windows.Forms.Control control = Control;
			if (control != null && control.IsHandleCreated && !control.IsDisposed)
			{
				control.BeginInvoke(action);
			}
		}

		public bool Load(IntPtr handle, int width, int height)
		{
			this.handle = handle;
			return true;
		}

		public IDocument Document { get { return document; } }
		public INavigation Navigation { get { return navigation; } }
		public bool Initialized { get { return true; } }
		public IWindow Window { get { return null; } }
		public bool Offline { get; set; }

		public void Activate() { }
		public void Deactivate() { }
		public void ExecuteScript(string script) { communicator.Run(script); }
		public void FocusIn(FocusOption focus) { }
		public void FocusOut() { }
		public void Render(byte[] data) { }
		public void Render(string html) { }
		public void Render(string html, string uri, string contentType) { }
		public void Resize(int width, int height) { }
		public void Shutdown() { }

		public event AlertEventHandler Alert;
		public event ContextMenuEventHandler ContextMenuShown;
		public event CreateNewWindowEventHandler CreateNewWindow;
		public event EventHandler Focus;
		public event NodeEventHandler KeyDown;
		public event NodeEventHandler KeyPress;
		public event NodeEventHandler KeyUp;
		public event LoadCommitedEventHandler LoadCommited;
		public event LoadFinishedEventHandler LoadFinished;
		public event LoadStartedEventHandler LoadStarted;
		public event NodeEventHandler MouseClick;
		public event NodeEventHandler MouseDoubleClick;
		public event NodeEventHandler MouseDown;
		public event NodeEventHandler MouseEnter;
		public event NodeEventHandler MouseLeave;
		public event NodeEventHandler MouseMove;
		public event NodeEventHandler MouseUp;
		public event NavigationRequestedEventHandler NavigationRequested;
		public event ProgressChangedEventHandler ProgressChanged;
		public event SecurityChangedEventHandler SecurityChanged;
		public event StatusChangedEventHandler StatusChanged;
	}

	/// <summary>
	/// An object of an interface whose calls go to one function (name, arguments); members it
	/// leaves unanswered give their type's default.
	/// </summary>
	internal class Calls : RealProxy
	{
		public delegate object Function(string name, object[] args);
		private readonly Function function;

		public Calls(Type type, Function function) : base(type)
		{
			this.function = function;
		}

		public override IMessage Invoke(IMessage message)
		{
			IMethodCallMessage call = (IMethodCallMessage)message;
			MethodInfo method = (MethodInfo)call.MethodBase;
			object result = function(method.Name, call.Args);
			if (result == null && method.ReturnType.IsValueType && method.ReturnType != typeof(void))
			{
				result = Activator.CreateInstance(method.ReturnType);
			}
			return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
		}
	}

	/// <summary>
	/// The page and its device plug-in: script calls in, window.external.InvokeMethod out.
	/// </summary>
	internal class Communicator
	{
		private readonly WebBrowser browser;
		private int deviceNumber;
		private volatile bool cancelled;

		public Communicator(WebBrowser browser)
		{
			this.browser = browser;
		}

		private static string DevicesFolder
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable("COMMUNICATOR_DEVICES");
				if (String.IsNullOrEmpty(folder))
				{
					folder = Path.Combine(Path.GetDirectoryName(typeof(Communicator).Assembly.Location), "devices");
				}
				return folder;
			}
		}

		private static string[] DeviceFolders()
		{
			if (!Directory.Exists(DevicesFolder))
			{
				return new string[0];
			}
			string[] folders = Directory.GetDirectories(DevicesFolder);
			Array.Sort(folders, StringComparer.Ordinal);
			return folders;
		}

		/// <summary>
		/// Runs a script the way the control sends it: "eval ('name(arg,...)');".
		/// </summary>
		public string Run(string script)
		{
			string call = script.Trim();
			if (call.StartsWith("eval ('") && call.EndsWith("');"))
			{
				call = call.Substring(7, call.Length - 10);
			}
			int open = call.IndexOf('(');
			string name = open < 0 ? call : call.Substring(0, open);
			string args = open < 0 ? "" : call.Substring(open + 1, call.LastIndexOf(')') - open - 1);
			switch (name)
			{
				case "initialize":
					Call("SetStatus", Directory.Exists(DevicesFolder) ? "1" : "0");
					break;
				case "findDevices":
					Call("StartFindDevices", "");
					browser.Post(delegate { Call("FinishFindDevices", DevicesXml()); });
					break;
				case "setDeviceNumber":
					deviceNumber = int.Parse(args.Trim());
					break;
				case "readFromDevice":
					Read("GpsData", "gpx");
					break;
				case "readHistoryFromFitnessDevice":
					Read("FitnessHistory", "tcx");
					break;
				case "readCoursesFromFitnessDevice":
					Read("FitnessCourses", "tcx");
					break;
				case "readUserProfileFromFitnessDevice":
					Read("FitnessUserProfile", "tcx");
					break;
				case "readWorkoutsFromFitnessDevice":
					Read("FitnessWorkouts", "tcx");
					break;
				case "cancelReadFromDevice":
					cancelled = true;
					break;
				case "writeFitnessToDevice":
				case "writeUserProfileToFitnessDevice":
				case "writeWorkoutsToFitnessDevice":
					// arguments: "xml","filename" (the control quotes strings without escaping)
					int split = args.LastIndexOf("\",\"");
					Write(args.Substring(1, split - 1), args.Substring(split + 3, args.Length - split - 4));
					break;
			}
			return null;
		}

		/// <summary>Calls window.external.InvokeMethod(method, data) of the page's host.</summary>
		private void Call(string method, string data)
		{
			object external = browser.Control.ObjectForScripting;
			external.GetType().GetMethod("InvokeMethod").Invoke(external, new object[] { method, data });
		}

		private string DevicesXml()
		{
			StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><Devices>");
			string[] folders = DeviceFolders();
			for (int number = 0; number < folders.Length; number++)
			{
				string description = File.ReadAllText(Path.Combine(folders[number], "Device.xml")).Trim();
				if (description.StartsWith("<?xml"))
				{
					description = description.Substring(description.IndexOf("?>") + 2).Trim();
				}
				// Device.xml is one <Device .../> element: number it and list its data files
				StringBuilder types = new StringBuilder("<DataTypes>");
				foreach (string file in Directory.GetFiles(folders[number]))
				{
					string type = Path.GetFileNameWithoutExtension(file);
					string extension = Path.GetExtension(file).TrimStart('.');
					if (type != "Device")
					{
						types.AppendFormat("<DataType Type=\"{0}\" Extension=\"{1}\" CanRead=\"true\" />",
							SecurityElement.Escape(type), SecurityElement.Escape(extension));
					}
				}
				types.Append("</DataTypes>");
				int end = description.EndsWith("/>") ? description.Length - 2 : description.IndexOf('>');
				xml.Append(description.Substring(0, end)).AppendFormat(" Number=\"{0}\">", number).Append(types).Append("</Device>");
			}
			return xml.Append("</Devices>").ToString();
		}

		/// <summary>
		/// Sends the device's file in steps of a quarter, reporting progress, unless cancelled.
		/// </summary>
		private void Read(string type, string extension)
		{
			cancelled = false;
			string[] folders = DeviceFolders();
			string file = deviceNumber < folders.Length ? Path.Combine(folders[deviceNumber], type + "." + extension) : null;
			Thread transfer = new Thread(delegate()
			{
				byte[] data = file != null && File.Exists(file) ? File.ReadAllBytes(file) : null;
				for (int percent = 0; data != null && percent <= 100 && !cancelled; percent += 25)
				{
					string progress = percent.ToString();
					browser.Post(delegate { Call("ProgressReadFromDevice", progress); });
					Thread.Sleep(20);
				}
				if (data == null || cancelled)
				{
					browser.Post(delegate { Call("FinishReadFromDeviceFailed", ""); });
				}
				else
				{
					string text = new StreamReader(new MemoryStream(data), true).ReadToEnd();
					browser.Post(delegate { Call("FinishReadFromDevice", text); });
				}
			});
			transfer.IsBackground = true;
			transfer.Start();
		}

		/// <summary>Stores a file sent to the device in its NewFiles folder.</summary>
		private void Write(string xml, string filename)
		{
			string[] folders = DeviceFolders();
			if (deviceNumber >= folders.Length)
			{
				browser.Post(delegate { Call("FinishWriteToDeviceFailed", ""); });
				return;
			}
			string folder = Path.Combine(folders[deviceNumber], "NewFiles");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, filename + ".tcx"), xml, new UTF8Encoding(false));
			browser.Post(delegate { Call("ProgressWriteToDevice", "100"); });
			browser.Post(delegate { Call("FinishWriteToDevice", filename); });
		}
	}
}
