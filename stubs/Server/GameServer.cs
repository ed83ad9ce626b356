// Stand-in for the game's own server (game-server.example, gameserver.example, iap-verify.example): a plain HTTP server
// on 127.0.0.1 that answers the forms the game posts. Gift codes come from giftcodes.json; the players and the codes they used
// are kept in GameServer.json in the data folder (Application.persistentDataPath), so that the next start knows them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    public sealed class GameServer
    {
        readonly HttpListener mListener = new HttpListener();
        Dictionary<string, int> mPlayers = new Dictionary<string, int>();
        HashSet<string> mUsedCodes = new HashSet<string>();
        readonly JObject mGiftCodes;
        readonly string mFile = Path.Combine(UnityEngine.Application.persistentDataPath, "GameServer.json");

        public int Port { get; private set; }

        GameServer(string pGiftCodesFile)
        {
            mGiftCodes = JObject.Parse(File.ReadAllText(pGiftCodesFile));
            if (!File.Exists(mFile)) return;
            JObject lSaved = JObject.Parse(File.ReadAllText(mFile));
            mPlayers = lSaved["players"].ToObject<Dictionary<string, int>>();
            mUsedCodes = lSaved["usedCodes"].ToObject<HashSet<string>>();
        }

        void save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(mFile));
            File.WriteAllText(mFile, JsonConvert.SerializeObject(new { players = mPlayers, usedCodes = mUsedCodes }, Formatting.Indented));
        }

        public static GameServer Start()
        {
            GameServer lServer = new GameServer(Path.Combine(AppContext.BaseDirectory, "Server", "giftcodes.json"));
            for (int lTry = 0; ; lTry++)
            {
                TcpListener lProbe = new TcpListener(IPAddress.Loopback, 0);
                lProbe.Start();
                lServer.Port = ((IPEndPoint)lProbe.LocalEndpoint).Port;
                lProbe.Stop();
                lServer.mListener.Prefixes.Clear();
                lServer.mListener.Prefixes.Add("http://127.0.0.1:" + lServer.Port + "/");
                try { lServer.mListener.Start(); break; }
                catch (HttpListenerException) when (lTry < 5) { }
            }
            lServer.mListener.BeginGetContext(lServer.onContext, null);
            return lServer;
        }

        public void Stop() => mListener.Close();

        void onContext(IAsyncResult pResult)
        {
            HttpListenerContext lContext;
            try { lContext = mListener.EndGetContext(pResult); }
            catch (Exception) { return; }
            mListener.BeginGetContext(onContext, null);

            string lAnswer;
            int lStatus = 200;
            lock (this)
            {
                Dictionary<string, string> lForm = readForm(lContext.Request);
                string lPath = lContext.Request.Url.AbsolutePath;
                if (lPath.EndsWith("/player/autologin")) lAnswer = autologin(lForm);
                else if (lPath.EndsWith("/player/useGiftCode")) lAnswer = useGiftCode(lForm);
                else if (lPath.EndsWith("/index/getconfig")) lAnswer = new JObject { ["result"] = "success", ["email_to"] = "support@game-server.example" }.ToString();
                else if (lPath.EndsWith("/api/iab/gps/verify.php")) lAnswer = new JObject { ["error"] = 1, ["errorMessage"] = "not verified" }.ToString(Formatting.None);  // no receipt is verified here
                else if (lPath.TrimEnd('/') == "/testgame") lAnswer = "ok";
                else { lStatus = 404; lAnswer = "not found"; }
            }
            byte[] lBytes = Encoding.UTF8.GetBytes(lAnswer);
            lContext.Response.StatusCode = lStatus;
            lContext.Response.ContentType = "application/json";
            lContext.Response.ContentLength64 = lBytes.Length;
            lContext.Response.OutputStream.Write(lBytes, 0, lBytes.Length);
            lContext.Response.Close();
        }

        string autologin(Dictionary<string, string> pForm)
        {
            string lDevice = pForm.GetValueOrDefault("devideId");
            if (string.IsNullOrEmpty(lDevice)) return error("no device id");
            if (!mPlayers.TryGetValue(lDevice, out int lId))
            {
                mPlayers[lDevice] = lId = mPlayers.Count + 1;
                save();
            }
            return new JArray(new JObject { ["result"] = "success", ["id_player"] = lId }).ToString(Formatting.None);
        }

        string useGiftCode(Dictionary<string, string> pForm)
        {
            string lCode = pForm.GetValueOrDefault("giftCode") ?? string.Empty;
            string lPlayer = pForm.GetValueOrDefault("playerId");
            if (!int.TryParse(lPlayer, out int lPlayerId) || !mPlayers.ContainsValue(lPlayerId)) return error("unknown player");
            if (!(mGiftCodes[lCode] is JObject lReward) || !mUsedCodes.Add(lPlayerId + "/" + lCode)) return error("code is not available");
            save();
            JObject lAnswer = new JObject { ["result"] = "success" };
            lAnswer.Merge(lReward);
            return new JArray(lAnswer).ToString(Formatting.None);
        }

        static string error(string pMessage) => new JArray(new JObject { ["result"] = "error", ["message"] = pMessage }).ToString(Formatting.None);

        // The body of a POSTed form: application/x-www-form-urlencoded or multipart/form-data.
        static Dictionary<string, string> readForm(HttpListenerRequest pRequest)
        {
            Dictionary<string, string> lForm = new Dictionary<string, string>();
            string lBody;
            using (StreamReader lReader = new StreamReader(pRequest.InputStream, Encoding.UTF8)) lBody = lReader.ReadToEnd();
            string lType = pRequest.ContentType ?? string.Empty;
            if (lType.StartsWith("multipart/form-data"))
            {
                foreach (Match m in Regex.Matches(lBody, "name=\"?([^\";\\r\\n]+)\"?[^\\r\\n]*\\r?\\n(?:[^\\r\\n]+\\r?\\n)*\\r?\\n(.*?)\\r?\\n--", RegexOptions.Singleline))
                    lForm[m.Groups[1].Value] = m.Groups[2].Value;
            }
            else
            {
                foreach (string lPair in lBody.Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    int lEq = lPair.IndexOf('=');
                    string lKey = WebUtility.UrlDecode(lEq < 0 ? lPair : lPair.Substring(0, lEq));
                    lForm[lKey] = lEq < 0 ? string.Empty : WebUtility.UrlDecode(lPair.Substring(lEq + 1));
                }
            }
            return lForm;
        }
    }
}
