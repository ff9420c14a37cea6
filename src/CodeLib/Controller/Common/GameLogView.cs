// Own code: a game's log panel: lines of what players did and said, newest last, kept to a maximum.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Frameworks.MVC;
using PathologicalGames;

namespace CodeLib.Controller.Common
{
    public class GameLogView : UnityTransform
    {
        private const int MaxLog = 150;

        private readonly string poolName;
        private readonly Queue<Transform> lines = new Queue<Transform>();
        private Transform logContent;
        private Transform logPrefab;

        public Button btnShow;

        public GameLogView(Transform transform, string poolName)
        {
            this.poolName = poolName;
            InitTrans(transform);
        }

        public override void InitTrans(Transform transform)
        {
            base.InitTrans(transform);
            var container = transform.GetComponent<ViewSerializableContainer>();
            logContent = container.GetItemComponent<Transform>("logContent");
            logPrefab = container.GetItemComponent<Transform>("logPrefab");
            btnShow = container.GetItemComponent<Button>("btnShow");
            btnShow.onClick.AddListener(Show);
            container.GetItemComponent<Button>("btnClose").onClick.AddListener(Hide);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void AddUserLog(int seatNo, string userName, string message)
        {
            AddLog(string.Format("[{0}] {1}: {2}", seatNo, userName, message));
        }

        public void AddChatLog(string message, int seatNo, string userName)
        {
            AddLog(string.Format("[{0}] {1} > {2}", seatNo, userName, message));
        }

        private void AddLog(string log)
        {
            SpawnPool pool = PoolManager.Pools[poolName];
            Transform line = pool.Spawn(logPrefab, logContent);
            line.GetComponent<Text>().text = log;
            lines.Enqueue(line);
            if (lines.Count > MaxLog) pool.Despawn(lines.Dequeue());
        }
    }
}
