/*
 * Base of the game's persistent managers (SceneChangeManager, PopupController, ...). Instance
 * finds the one object of the type, or creates it on first use, and keeps it across scene loads.
 * It declares no Awake/Start/Update, so subclasses keep their own private ones.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                // 先找场景中已有的, 没有再创建
                _instance = FindObjectOfType<T>();
                if (_instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    _instance = go.AddComponent<T>();
                }
                // Only a root object can be kept across scene loads.
                if (_instance.transform.parent == null)
                {
                    DontDestroyOnLoad(_instance.gameObject);
                }
            }
            return _instance;
        }
    }

    public virtual void OnDestroy()
    {
        if (ReferenceEquals(_instance, this))
        {
            _instance = null;
        }
    }
}
