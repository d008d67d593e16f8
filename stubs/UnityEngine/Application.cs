// Stand-in for the Unity engine: Application, scene loads and the machine's facts, with the host's callbacks.
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;

namespace UnityEngine
{
	public static class Application
	{
		public static int targetFrameRate = -1;

		/// <summary>The folder given to EngineLoop.Reset.</summary>
		public static string persistentDataPath { get; private set; }
		/// <summary>Android: the game's input path that reads both mouse and touch.</summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static SystemLanguage systemLanguage
		{
			get
			{
				CultureInfo c = CultureInfo.CurrentCulture;
				while (!c.IsNeutralCulture && !c.Parent.Equals(CultureInfo.InvariantCulture))
				{
					c = c.Parent;
				}
				SystemLanguage language;
				return System.Enum.TryParse(c.EnglishName.Split(' ')[0], out language) ? language : SystemLanguage.Unknown;
			}
		}

		/// <summary>NotReachable when no network interface other than loopback is up.</summary>
		public static NetworkReachability internetReachability
		{
			get
			{
				bool up = NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
				return up ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
			}
		}

		/// <summary>Done at the end of the frame.</summary>
		public static void LoadLevel(string name) { EngineLoop.pendingLevel = name; }

		public static void OpenURL(string url)
		{
			if (EngineLoop.UrlOpened != null)
			{
				EngineLoop.UrlOpened(url);
			}
		}

		public static void Quit()
		{
			EngineLoop.QuitRequested = true;
			if (EngineLoop.Quitted != null)
			{
				EngineLoop.Quitted();
			}
		}

		internal static void Reset(string path)
		{
			persistentDataPath = path;
			targetFrameRate = -1;
		}
	}
}
