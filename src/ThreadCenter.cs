/*
 * Runs work on the main thread: QueueOnMainThread may be called from any thread (the live-game
 * SDK calls back from its own), and a persistent runner drains the queue every frame in Update.
 * The runner is created by the first call, which must come from the main thread (RoomController
 * queues an empty action in Start for that); initialized is true once it exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityThread
{
    public static class ThreadCenter
    {
        private static readonly Queue<Action> _queue = new Queue<Action>();
        private static readonly object _lock = new object();
        private static volatile bool _initialized;
        private static ThreadCenterRunner _runner;

        public static bool initialized
        {
            get
            {
                return _initialized;
            }
        }

        public static void QueueOnMainThread(Action action)
        {
            if (!_initialized)
            {
                CreateRunner();
            }
            if (action == null)
            {
                return;
            }
            lock (_lock)
            {
                _queue.Enqueue(action);
            }
        }

        private static void CreateRunner()
        {
            lock (_lock)
            {
                if (_initialized)
                {
                    return;
                }
                GameObject go = new GameObject("ThreadCenter");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<ThreadCenterRunner>();
                _initialized = true;
            }
        }

        // 在主线程执行队列中的任务; 新加入的任务留到下一帧
        private static void RunQueued()
        {
            List<Action> actions;
            lock (_lock)
            {
                if (_queue.Count == 0)
                {
                    return;
                }
                actions = new List<Action>(_queue);
                _queue.Clear();
            }
            foreach (Action action in actions)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    LogHelper.Error(string.Format("ThreadCenter action error: {0}", e));
                }
            }
        }

        private static void RunnerDestroyed(ThreadCenterRunner runner)
        {
            lock (_lock)
            {
                if (ReferenceEquals(_runner, runner))
                {
                    _runner = null;
                    _initialized = false;
                }
            }
        }

        private class ThreadCenterRunner : MonoBehaviour
        {
            private void Update()
            {
                RunQueued();
            }

            private void OnDestroy()
            {
                RunnerDestroyed(this);
            }
        }
    }
}
