// The host's run script: scene, wait, await, server, http, click, toggle, type, notify and print lines, in order.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CodeLib;
using Sfs2X;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public class ScriptException : Exception
    {
        public ScriptException(string message) : base(message) { }
    }

    public class ScriptRunner
    {
        public const float AwaitSeconds = 60f;
        private readonly TextWriter _out;
        private int _awaitFrom;
        private static ApiServer.Server _api;

        public ScriptRunner(TextWriter output)
        {
            _out = output;
            Console.SetOut(output);
            DG.Tweening.DOTween.KillAll();
            PlayerLoop.Reset();
            GameServer.Reset();
            Scenes.Install();
            if (_api == null)
                _api = StartApi();
            _api.Clear();
            SceneManager.sceneLoaded += (scene, mode) => _out.WriteLine("-- scene loaded " + scene.name);
        }

        // The API stand-in listens where the settings point; if another run holds that port, on a free one.
        private static ApiServer.Server StartApi()
        {
            try
            {
                return new ApiServer.Server(new Uri(Valvanix.API.ValvanixAPI.BaseUrl).Port);
            }
            catch (System.Net.Sockets.SocketException)
            {
                ApiServer.Server api = new ApiServer.Server(0);
                Valvanix.API.ValvanixAPI.BaseUrl = api.BaseUrl;
                return api;
            }
        }

        public void Run(IEnumerable<string> lines)
        {
            int number = 0;
            foreach (string raw in lines)
            {
                number++;
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                try
                {
                    Execute(line);
                }
                catch (ScriptException e)
                {
                    throw new ScriptException("line " + number + ": " + e.Message);
                }
            }
        }

        public void Execute(string line)
        {
            string[] parts = line.Split(new[] { ' ' }, 2);
            string rest = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "scene":
                    string[] scene = rest.Split(' ');
                    if (scene.Length > 1)
                        Scenes.Open(int.Parse(scene[1]), scene.Length > 2 ? scene[2] : "player");
                    AsyncOperation load = SceneManager.LoadSceneAsync(scene[0]);
                    while (!load.isDone)
                        Step();
                    Step();
                    break;
                case "wait":
                    float until = Time.unscaledTime + float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture);
                    while (Time.unscaledTime < until)
                        Step();
                    break;
                case "await":
                    Await(rest);
                    break;
                case "server":
                    string[] message = rest.Split(new[] { ' ' }, 2);
                    GameServer.Push(message[0], message.Length > 1 ? message[1] : "{}");
                    Frames(2);
                    break;
                case "http":
                    string[] answer = rest.Split(new[] { ' ' }, 2);
                    _api.Answer(answer[0], answer.Length > 1 ? answer[1] : "");
                    break;
                case "click":
                    GameObject clicked = FindActive(rest);
                    if (clicked)
                        clicked.GetComponent<Button>().onClick.Invoke();
                    Frames(1);
                    break;
                case "toggle":
                    int space = rest.LastIndexOf(' ');
                    GameObject toggled = FindActive(rest.Substring(0, space));
                    if (toggled)
                        toggled.GetComponent<Toggle>().isOn = rest.Substring(space + 1) == "on";
                    Frames(1);
                    break;
                case "type":
                    string[] typed = rest.Split(new[] { ' ' }, 2);
                    GameObject typedIn = FindActive(typed[0]);
                    if (typedIn)
                    {
                        InputField field = typedIn.GetComponent<InputField>();
                        field.ActivateInputField();
                        field.text = typed.Length > 1 ? typed[1] : "";
                        field.DeactivateInputField();
                    }
                    Frames(1);
                    break;
                case "notify":
                    Notify(rest.Split(' '));
                    Frames(1);
                    break;
                case "print":
                    Print(Find(rest).transform, 0);
                    break;
                default:
                    throw new ScriptException("unknown line: " + line);
            }
        }

        private static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Step();
        }

        // One frame, once the HTTP answers under way have come in (the network takes real time, the frames don't).
        private static void Step()
        {
            BestHTTP.HTTPManager.WaitForPending(10000);
            PlayerLoop.Step();
        }

        private void Await(string cmd)
        {
            float until = Time.unscaledTime + AwaitSeconds;
            while (!GameServer.HasSent(cmd, _awaitFrom))
            {
                if (Time.unscaledTime > until)
                    throw new ScriptException("the client did not send " + cmd + " within " + AwaitSeconds + " s");
                Step();
            }
            _awaitFrom = GameServer.Sent.FindIndex(_awaitFrom, m => m.Cmd == cmd) + 1;
        }

        private static GameObject Find(string path)
        {
            if (path.Length == 0)
                throw new ScriptException("no path given");
            return GameObject.Find(path);
        }

        // Unity's event system reaches only objects active in the hierarchy.
        private GameObject FindActive(string path)
        {
            GameObject found = Find(path);
            if (found.activeInHierarchy)
                return found;
            _out.WriteLine("-- " + path + " is inactive");
            return null;
        }

        private static void Notify(string[] words)
        {
            GameObject root = SceneManager.GetActiveScene().GetRootGameObjects().FirstOrDefault();
            IBaseController controller = root ? UnityTransformBehaviour.FindController(root.transform) : null;
            if (controller == null)
                throw new ScriptException("the active scene has no controller to notify");
            controller.OnNotification(words[0], null, words.Skip(1).Select(Argument).ToArray());
        }

        // A view sends numbers as numbers: an int, else a double, else the word.
        private static object Argument(string word)
        {
            int number;
            double amount;
            if (int.TryParse(word, out number))
                return number;
            if (double.TryParse(word, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out amount))
                return amount;
            return word;
        }

        private void Print(Transform t, int depth)
        {
            Text text = t.GetComponents<Text>().FirstOrDefault();
            _out.WriteLine(new string(' ', depth * 2) + t.name + (t.gameObject.activeSelf ? "" : " (inactive)")
                + (text != null && !string.IsNullOrEmpty(text.text) ? ": " + text.text : ""));
            foreach (Transform child in BlankScene.Existing(t))
                Print(child, depth + 1);
        }
    }
}
