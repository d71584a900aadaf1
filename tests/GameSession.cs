using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using JumpWarriorGameServer;
using JumpWarriorHost;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JumpWarrior.Tests
{
    /// <summary>One start of the game, as the host runs it: a fresh process state, its own saved data and,
    /// when asked, the server stand-in on a free loopback port with the server setting pointed at it.</summary>
    public sealed class GameSession : IDisposable
    {
        public readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "jw-prefs-" + Guid.NewGuid().ToString("N") + ".json");
        public GameServer Server;
        public readonly StringWriter Log = new StringWriter();

        public GameSession(bool withServer = true)
        {
            Engine.Reset();
            PlayerPrefs.FilePath = PrefsPath;
            Debug.Output = line => Log.WriteLine(line);
            if (withServer)
            {
                Server = new GameServer(FreePort());
                Server.Start();
                AuthorizeManager._serverAddress = Server.Address;
            }
            else
            {
                AuthorizeManager._serverAddress = "http://127.0.0.1:" + FreePort() + "/api.php";
            }
            Scenes.Register();
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Starts the game from its first scene, as the host does; a second start is a restart of the app.</summary>
        public GameSession Start(string scene = "CIScene")
        {
            Engine.Reset();
            typeof(UnityInAppPurchaseManager).GetField("_sharedInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Engine.LoadScene(scene);
            Engine.Frame();
            return this;
        }

        /// <summary>Runs host commands, one a line; returns what they printed.</summary>
        public string Run(params string[] commands)
        {
            var output = new StringWriter();
            foreach (string command in commands) Program.Run(command, output);
            return output.ToString();
        }

        public string Screen() => Program.Screen();

        /// <summary>Starts with the tutorial cleared and the daily offer already seen today, at the main menu.</summary>
        public GameSession StartAtMenu(long exp = 0, int gold = 0)
        {
            GameDataManager.SetIsTutorialClear(true);
            GameDataManager.SetGameData(GameDataManager.GameDataID.PlayerExp, exp);
            GameDataManager.SetGameData(GameDataManager.GameDataID.Gold, gold);
            PlayerPrefs.SetString("FirstPurchasePopupDate", DateTime.Today.ToString("yyyy-MM-dd HH:mm:ss"));
            Start();
            Run("wait 2");
            return this;
        }

        public void Dispose()
        {
            Engine.Reset();
            Server?.Dispose();
            Debug.Output = Console.WriteLine;
            File.Delete(PrefsPath);
        }
    }
}
