// Stand-in for the console SDK's Sce.PlayStation.Core.Environment and .Services, which no
// registry serves: the system settings, the shell's browser action and the account id of the
// console runtime. The browser is not opened: the action prints "browser <url>".
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Sce.PlayStation.Core.Environment
{
	public static class SystemEvents
	{
		/// <summary>Called once a frame: moves the device on standard input to its next frame.</summary>
		public static void CheckEvents()
		{
			Device.NextFrame();
		}
	}

	public enum YesNoLayout
	{
		Horizontal
	}

	public static class SystemParameters
	{
		/// <summary>The system language as a culture name, from LANG: ja_JP.UTF-8 gives ja-JP.</summary>
		public static string Language
		{
			get {
				string lang = System.Environment.GetEnvironmentVariable("LANG") ?? "";
				lang = lang.Split('.', '@')[0];
				if (lang.Length < 2 || lang == "C" || lang == "POSIX") {
					return "en-US";
				}
				return lang.Replace('_', '-');
			}
		}

		public static YesNoLayout YesNoLayout
		{
			get { return YesNoLayout.Horizontal; }
		}
	}

	public static class Shell
	{
		public struct Action
		{
			internal string Url;

			public static Action BrowserAction(string url)
			{
				return new Action { Url = url };
			}
		}

		public static void Execute(ref Action action)
		{
			Console.WriteLine("browser " + action.Url);
		}
	}
}

namespace Sce.PlayStation.Core.Services
{
	public static class AccountInformation
	{
		/// <summary>16 bytes that identify this machine's account: /etc/machine-id, else a hash of the host name.</summary>
		public static byte[] UniqueID
		{
			get {
				string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : "";
				if (id.Length == 32) {
					return Convert.FromHexString(id);
				}
				return MD5.HashData(Encoding.UTF8.GetBytes(System.Environment.MachineName));
			}
		}
	}
}
