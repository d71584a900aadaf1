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
        /// <summary>
        /// Each session has its own prefs file, so saved data never leaks between tests.
        /// </summary>
        public readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "jw-prefs-" + Guid.NewGuid().ToString("N") + ".json");
        public GameServer Server;
        public readonly StringWriter Log = new StringWriter();

        public GameSession(bool withServer = true)
        {
            Engine.Reset();
            PlayerPrefs.FilePath = PrefsPath;
            // Log keeps everything the game prints, and tests search it for server requests and
            // ads.
            Debug.Output = line => Log.WriteLine(line);
            if (withServer)
            {
                Server = new GameServer(FreePort());
                Server.Start();
                AuthorizeManager._serverAddress = Server.Address;
            }
            else
            {
                // The port was free when checked and nothing is started on it, so requests find no
                // server.
                AuthorizeManager._serverAddress = "http://127.0.0.1:" + FreePort() + "/api.php";
            }
            Scenes.Register();
        }

        static int FreePort()
        {
            // Port 0 lets the system choose a free port. It is released at once so the server can
            // bind it.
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
            // Cleared so that no instance from an earlier start carries over into this one.
            typeof(UnityInAppPurchaseManager).GetField("_sharedInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Engine.LoadScene(scene);
            // One frame runs so the loaded scene has started before the first command.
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

        /// <summary>Starts an adventure run from the main menu.</summary>
        public GameSession StartAdventure(long exp = 0, int gold = 0)
        {
            StartAtMenu(exp, gold);
            Run("click _adventureModeButton");
            WaitForInput();
            return this;
        }

        public void WaitForInput()
        {
            var player = PlayerController._sharedInstance;
            // The cap is 600 steps of 0.05 s, 30 s of game time. This returns without failing, and
            // the callers' assertions catch a player that never got ready.
            for (int i = 0; i < 600 && player._playerState != PlayerController.PlayerState.WaitInput; i++)
            {
                Run("wait 0.05");
                // The level-up window holds the run until its reward is taken.
                if (PlayUIController._sharedInstance._levelUpUICtrl.gameObject.activeInHierarchy) Run("click _getRewardButton");
            }
        }

        /// <summary>The nearest tile ahead of the one the player stands on.</summary>
        public TargetTileController NextTile() =>
            System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OrderBy(System.Linq.Enumerable.Where(
                System.Linq.Enumerable.Select(GameManager._sharedIntance.GetTileTransform(), t => t.GetComponent<TargetTileController>()),
                t => t.transform.position.z > PlayerController._sharedInstance.transform.position.z + 3f && t.gameObject.activeSelf), t => t.transform.position.z));

        /// <summary>Puts a tile of this type on the player's way, as the next one.</summary>
        public TargetTileController PlaceTile(TargetTileController.TileType type, float x = 0f, float distance = 13f)
        {
            var player = PlayerController._sharedInstance;
            // ToArray takes a copy, since removing from the list while enumerating it would throw.
            foreach (var ahead in GameManager._sharedIntance.GetTileTransform().ToArray())
                if (ahead.position.z > player.transform.position.z + 1f)
                {
                    GameManager._sharedIntance.GetTileTransform().Remove(ahead);
                    UnityEngine.Object.Destroy(ahead.gameObject);
                }
            // As the game places them.
            var position = new Vector3(x, type == TargetTileController.TileType.Waypoint ? -12.5f : -12f, player.transform.position.z + distance);
            // The index is one past the current tile, so progress counts on from here.
            var tile = TargetTileController.CreateTile(player.transform, BackgroundManager._sharedInstance._backgroundTheme, type, position, 1, player._currTileIndex + 1)
                .GetComponent<TargetTileController>();
            // Putting it first in the list makes it the next tile.
            GameManager._sharedIntance.GetTileTransform().Insert(0, tile.transform);
            return tile;
        }

        /// <summary>Plays one jump as a player would: waits for the aim to point at the spot, holds for its distance, releases.</summary>
        public void JumpTo(Vector3 spot)
        {
            var player = PlayerController._sharedInstance;
            WaitForInput();
            Run("wait 1.05");
            Vector3 to = spot - player.transform.position;
            to.y = 0;
            // Waits one frame at a time for the aim to swing within 0.6°, for up to 600 frames.
            for (int i = 0; i < 600 && Vector3.Angle(player.transform.forward, to) > 0.6f; i++) Run("wait 0.0167");
            // Hold time grows linearly past the minimum jump. A spot 13 away with a minimum of 5
            // and a charge speed of 10 needs 0.8 s.
            float hold = (to.magnitude - player._minJumpDistance) / player._chargeSpeed;
            // The invariant culture keeps the decimal point parseable whatever the machine's
            // culture is.
            Run("press", "wait " + (hold - Time.FixedFrame).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture), "release");
            // Waits up to 100 steps of 0.05 s, 5 s, for the jump to end.
            for (int i = 0; i < 100 && player._playerState == PlayerController.PlayerState.Jumping; i++) Run("wait 0.05");
        }

        public string Screen() => Program.Screen();

        /// <summary>Starts with the tutorial cleared and the daily offer already seen today, at the main menu.</summary>
        public GameSession StartAtMenu(long exp = 0, int gold = 0)
        {
            // These are set before Start so the started game reads them.
            GameDataManager.SetIsTutorialClear(true);
            GameDataManager.SetGameData(GameDataManager.GameDataID.PlayerExp, exp);
            GameDataManager.SetGameData(GameDataManager.GameDataID.Gold, gold);
            // Today's date marks the daily offer as already seen, so its popup does not block the
            // menu.
            PlayerPrefs.SetString("FirstPurchasePopupDate", DateTime.Today.ToString("yyyy-MM-dd HH:mm:ss"));
            Start();
            Run("wait 2");
            return this;
        }

        public void Dispose()
        {
            Engine.Reset();
            // There is no server when the session was made without one.
            Server?.Dispose();
            // Output goes back to the console for whatever runs after this session.
            Debug.Output = Console.WriteLine;
            File.Delete(PrefsPath);
        }
    }
}
