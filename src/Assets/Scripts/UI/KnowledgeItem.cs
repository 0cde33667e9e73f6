/*
 * Drives one knowledge entry: an icon and name that open a model on a short press, plus an overlay
 * showing whether the entry's asset bundle is present and matches its expected MD5. SetInfo loads
 * the icon and then calls CheckRes, which maps the bundle's state to a Reset state, and Reset
 * switches which overlay buttons show. Download and refresh fetch the bundle through HelloUtils,
 * move the overlay fill as progress arrives and call CheckRes again when done. Delete removes the
 * file, and a long press shows the delete button. When HelloState.Ins.UserState is nonzero, Reset
 * offers no download, refresh or delete controls.
 */
using System.IO;
using System.Threading.Tasks;
using DG.Tweening;
using Hello;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class KnowledgeItem : HelloComponentBase
{
    Knowledge _Knowledge;
    /// <summary>
    /// Set while CheckRes runs so that a second call during its awaits returns at once; a call
    /// arriving mid-check is dropped, not queued.
    /// </summary>
    private bool _Checking;

    /// <summary>
    /// Overlay image whose fill shows download progress; _BtnProcess is the Button on the same
    /// object and receives its clicks.
    /// </summary>
    private Image _Process;
    private Button _BtnProcess;
    private Button _BtnDownload;
    private Button _BtnReflesh;
    private Button _BtnDelete;
    private HelloLongClickButton _Button;
    private RawImage _Icon;
    private TextMeshProUGUI _Name;

    void Awake()
    {
        Init();
        _Process = _View["/KnowledgeItem/Process"].GetComponent<Image>();
        _BtnProcess = _View["/KnowledgeItem/Process"].GetComponent<Button>();
        _BtnDownload = _View["/KnowledgeItem/Process/Download"].GetComponent<Button>();
        _BtnReflesh = _View["/KnowledgeItem/Process/Reflesh"].GetComponent<Button>();
        _BtnDelete = _View["/KnowledgeItem/Process/Delete"].GetComponent<Button>();
        _Button = _View["/KnowledgeItem"].GetComponent<HelloLongClickButton>();
        _Icon = _View["/KnowledgeItem"].GetComponent<RawImage>();
        _Name = _View["/KnowledgeItem/Name"].GetComponent<TextMeshProUGUI>();

        _BtnProcess.onClick.AddListener(OnClickProcess);
        _BtnDownload.onClick.AddListener(OnClickDownload);
        _BtnReflesh.onClick.AddListener(OnClickReflesh);
        _BtnDelete.onClick.AddListener(OnClickDelete);
        _Button.onShortClick.AddListener(OnShortClick);
        _Button.onLongClick.AddListener(OnLongClick);
    }

    void OnDestroy()
    {
        _BtnProcess.onClick.RemoveListener(OnClickProcess);
        _BtnDownload.onClick.RemoveListener(OnClickDownload);
        _BtnReflesh.onClick.RemoveListener(OnClickReflesh);
        _BtnDelete.onClick.RemoveListener(OnClickDelete);
        _Button.onShortClick.RemoveListener(OnShortClick);
        _Button.onLongClick.RemoveListener(OnLongClick);
    }

    private void OnShortClick()
    {
        Debug.Log("OnShortClick...");
        HelloPage.Ins.CloseSecondaryPage(PageOpenAndCloseType.None);
        HelloDirector.Ins.ShowModel(_Knowledge.res);
    }

    private void OnLongClick()
    {
        Debug.Log("OnLongClick...");
        // State 3 reveals the delete button and leaves the overlay clickable, so a tap on it goes
        // through OnClickProcess back to state 0 without rechecking the file.
        Reset(3);
    }

    private void OnClickProcess()
    {
        Reset();
    }

    private async void OnClickDownload()
    {
        // Disabling the button stops further clicks until the awaited download returns.
        _BtnDownload.enabled = false;
        // The remote and local names are built from the same lowercased res value, so res "Cube"
        // gives Rescube.ab. CheckRes and OnClickDelete build the same local path, so all of them
        // must change together.
        string url = HelloState.Ins.GetNetFile($"/Student/Android/AutoGen/Res{_Knowledge.res.ToLower()}.ab");
        string file = HelloUtils.Ins.GetRemoteFile($"/AutoGen/Res{_Knowledge.res.ToLower()}.ab");
        await HelloUtils.Ins.DownloadFileAsync(url, file, OnDownloadBegin, OnDownloadUpdate, OnDownloadEnd);
        _BtnDownload.enabled = true;
    }

    private async void OnClickReflesh()
    {
        _BtnReflesh.enabled = false;
        string url = HelloState.Ins.GetNetFile($"/Student/Android/AutoGen/Res{_Knowledge.res.ToLower()}.ab");
        string file = HelloUtils.Ins.GetRemoteFile($"/AutoGen/Res{_Knowledge.res.ToLower()}.ab");
        await HelloUtils.Ins.DownloadFileAsync(url, file, OnDownloadBegin, OnDownloadUpdate, OnDownloadEnd);
        _BtnReflesh.enabled = true;
    }

    private void OnClickDelete()
    {
        _BtnDelete.enabled = false;
        // File.Delete does not throw when the file is missing; either way the entry then shows the
        // download button through state 1.
        File.Delete(HelloUtils.Ins.GetRemoteFile($"/AutoGen/Res{_Knowledge.res.ToLower()}.ab"));
        Reset(1);
        _BtnDelete.enabled = true;
    }

    private async Task OnDownloadBegin()
    {
    }

    private async Task OnDownloadUpdate(float per)
    {
        // The fill falls as progress rises: per 0.25 leaves 0.75 of the overlay covering the item.
        _Process.fillAmount = 1 - per;
    }

    private async Task OnDownloadEnd(int ret)
    {
        // The result code is not read; the final state comes from checking the file on disk and
        // its MD5.
        CheckRes();
    }

    public async void SetInfo(Knowledge knowledge)
    {
        this._Knowledge = knowledge;
        string file = HelloUtils.Ins.GetRemoteFile(_Knowledge.icon);
        // An existing local file is used even when UserState is zero, so only an icon missing on
        // disk is fetched over the network.
        if (HelloState.Ins.UserState != 0 || File.Exists(file))
        {
            var tex = await HelloUtils.Ins.ReadLocalTexture2DAsync(file);
            if (tex)
            {
                this._Icon.texture = tex;
            }
            else
            {
                Debug.Log($"加载失败：找不到文件... file = {file}");
                this._Icon.texture = null;
            }
        }
        else
        {
            string url = HelloState.Ins.GetNetFile(_Knowledge.icon);
            var tex = await HelloUtils.Ins.ReadNetTexture2DAsync(url, file);
            if (tex)
            {
                this._Icon.texture = tex;
            }
            else
            {
                Debug.Log($"下载失败：找不到文件... url = {url}");
                this._Icon.texture = null;
            }
        }
        this._Name.text = knowledge.name;
        // This runs after the icon await, so the overlay state is set only once the icon load
        // ends.
        CheckRes();
    }
    public void Clear()
    {
        if (this._Icon.texture)
        {
            // Destroys the texture object itself, not just the reference, so the memory of a
            // loaded icon is released when the entry is cleared.
            DestroyImmediate(this._Icon.texture);
            this._Icon.texture = null;
        }
    }

    public async void CheckRes()
    {
        if (_Checking) return;
        _Checking = true;
        // The order of the steps decides the state: no version entry gives -1, no local file gives
        // 1, an MD5 mismatch gives 2, and otherwise the state is 0.
        string key = HelloUtils.Ins.GetResVersionKey($"{_Knowledge.res.ToLower()}.ab");
        if (!HelloState.Ins.ResVersion.ContainsKey(key))
        {
            Debug.Log("没有该资源配置文件,禁止任何操作。");
            Reset(-1);
            // Each early return clears _Checking, or every later check would be skipped.
            _Checking = false;
            return;
        }

        string file = HelloUtils.Ins.GetRemoteFile($"/AutoGen/Res{_Knowledge.res.ToLower()}.ab");
        if (!File.Exists(file))
        {
            Reset(1);
            _Checking = false;
            return;
        }

        string md5 = HelloState.Ins.ResVersion[key].md5;
        if (!await HelloUtils.Ins.CheckFileMD5(file, md5))
        {
            Reset(2);
            _Checking = false;
            return;
        }
        Reset();
        _Checking = false;
    }

    /// <summary>
    /// 重置状态为 ： -1：无资源配置 0：已下载（MD5正确） 1：未下载 2：已下载（MD5错误） 3： 长按
    /// </summary>
    private void Reset(int state = 0)
    {
        // With a nonzero UserState only two looks exist. State 0 shows the item, and any other
        // state covers it with an overlay that has no buttons and takes no clicks.
        if (HelloState.Ins.UserState != 0)
        {
            if (state == 0)
            {
                _Button.enabled = true;
                _Process.gameObject.SetActive(false);
                _Process.fillAmount = 1;
                _BtnProcess.enabled = true;
                _BtnDownload.gameObject.SetActive(false);
                _BtnReflesh.gameObject.SetActive(false);
                _BtnDelete.gameObject.SetActive(false);
            }
            else
            {
                // Disabling _Button stops short and long presses, so no model can open while the
                // overlay is up.
                _Button.enabled = false;
                _Process.gameObject.SetActive(true);
                _Process.fillAmount = 1;
                _BtnProcess.enabled = false;
                _BtnDownload.gameObject.SetActive(false);
                _BtnReflesh.gameObject.SetActive(false);
                _BtnDelete.gameObject.SetActive(false);
            }
            return;
        }
        // A state outside -1 to 3 matches no case and leaves the widgets unchanged.
        switch (state)
        {
            case -1:
                _Button.enabled = false;
                _Process.gameObject.SetActive(true);
                _Process.fillAmount = 1;
                _BtnProcess.enabled = false;
                _BtnDownload.gameObject.SetActive(false);
                _BtnReflesh.gameObject.SetActive(false);
                _BtnDelete.gameObject.SetActive(false);
                break;
            case 0:
                _Button.enabled = true;
                _Process.gameObject.SetActive(false);
                _Process.fillAmount = 1;
                _BtnProcess.enabled = true;
                _BtnDownload.gameObject.SetActive(false);
                _BtnReflesh.gameObject.SetActive(false);
                _BtnDelete.gameObject.SetActive(false);
                break;
            case 1:
                _Button.enabled = false;
                _Process.gameObject.SetActive(true);
                _Process.fillAmount = 1;
                _BtnProcess.enabled = false;
                _BtnDownload.gameObject.SetActive(true);
                _BtnReflesh.gameObject.SetActive(false);
                _BtnDelete.gameObject.SetActive(false);
                break;
            case 2:
                _Button.enabled = false;
                _Process.gameObject.SetActive(true);
                _Process.fillAmount = 1;
                _BtnProcess.enabled = false;
                _BtnDownload.gameObject.SetActive(false);
                _BtnReflesh.gameObject.SetActive(true);
                _BtnDelete.gameObject.SetActive(false);
                break;
            case 3:
                _Button.enabled = false;
                _Process.gameObject.SetActive(true);
                _Process.fillAmount = 1;
                // Only state 3 keeps the overlay clickable while it is shown, so the delete view
                // can be dismissed.
                _BtnProcess.enabled = true;
                _BtnDownload.gameObject.SetActive(false);
                _BtnReflesh.gameObject.SetActive(false);
                _BtnDelete.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Coroutine form of a network icon load. It yields each frame until the request finishes, and
    /// on an HTTP or network error it stops and keeps the current icon. Otherwise it destroys the
    /// old texture before assigning the downloaded one.
    /// </summary>
    public System.Collections.IEnumerator ReadNetTexture2DIEnumerator(string url, string file)
    {
        using (UnityWebRequest uwr = new UnityWebRequest(url))
        {
            using (DownloadHandlerTexture dht = new DownloadHandlerTexture(true))
            {
                uwr.downloadHandler = dht;
                uwr.SendWebRequest();
                while (!uwr.isDone) yield return 1;
                if (uwr.isHttpError || uwr.isNetworkError) yield break;
                if (this._Icon.texture)
                {
                    DestroyImmediate(this._Icon.texture);
                    this._Icon.texture = null;
                }
                this._Icon.texture = DownloadHandlerTexture.GetContent(uwr);
            }
        }
    }
}
