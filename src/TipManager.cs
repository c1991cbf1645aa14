/*
 * The toast and the loading overlay shown over every scene. A persistent "TipManager" object with
 * a Canvas holds two children: "Loading" (a Text, active while something loads) and "Toast" (a
 * Text, shown for two seconds after showTip). ShowLoading may be called again while shown; one
 * DismissLoading hides it, and dismissing when nothing is shown does nothing.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class TipManager : Singleton<TipManager>
{
    // 提示显示时间(秒)
    private const float TIP_DURATION = 2f;

    private GameObject _toast;
    private Text _toastText;
    private float _toastRemainTime;

    private GameObject _loading;
    private Text _loadingText;
    private bool _isLoading;

    public static new TipManager Instance()
    {
        return Singleton<TipManager>.Instance;
    }

    private void Awake()
    {
        BuildView();
    }

    // 显示提示文字, 2秒后自动消失
    public void showTip(string message)
    {
        if (string.IsNullOrEmpty(message))
        {
            return;
        }
        BuildView();
        _toastText.text = message;
        _toast.SetActive(true);
        _toastRemainTime = TIP_DURATION;
        LogHelper.Info(string.Format("Tip: {0}", message));
    }

    public void ShowLoading(string message = "")
    {
        BuildView();
        _loadingText.text = string.IsNullOrEmpty(message) ? LocalizationManager.GetTermTranslation("Loading") : message;
        if (!_isLoading)
        {
            _isLoading = true;
            _loading.SetActive(true);
        }
    }

    public void DismissLoading()
    {
        if (!_isLoading)
        {
            return;
        }
        _isLoading = false;
        if (_loading != null)
        {
            _loading.SetActive(false);
        }
    }

    private void Update()
    {
        if (_toastRemainTime > 0f)
        {
            _toastRemainTime -= Time.deltaTime;
            if (_toastRemainTime <= 0f)
            {
                _toastRemainTime = 0f;
                if (_toast != null)
                {
                    _toast.SetActive(false);
                }
            }
        }
    }

    // Canvas + "Loading" + "Toast"; the toast is the last child so it draws over the overlay.
    private void BuildView()
    {
        if (_toast != null && _loading != null)
        {
            return;
        }
        if (GetComponent<Canvas>() == null)
        {
            gameObject.AddComponent<Canvas>();
        }
        if (_loading == null)
        {
            _loading = CreateTextChild("Loading", out _loadingText);
            _loading.SetActive(_isLoading);
        }
        if (_toast == null)
        {
            _toast = CreateTextChild("Toast", out _toastText);
            _toast.SetActive(_toastRemainTime > 0f);
        }
    }

    private GameObject CreateTextChild(string childName, out Text text)
    {
        GameObject child = new GameObject(childName);
        child.transform.SetParent(transform, false);
        text = child.AddComponent<Text>();
        text.text = string.Empty;
        return child;
    }
}
