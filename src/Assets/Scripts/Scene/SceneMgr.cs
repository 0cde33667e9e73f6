/*
 * Loads one scene at a time asynchronously and holds activation until Change is called. LoadScene
 * stores the callbacks and starts LoadSceneAsync, which calls begin, then update every frame, then
 * complete once when progress reaches 0.9, and end after the switch. A caller has to call Change,
 * usually from complete; otherwise loading never finishes and later LoadScene calls are ignored.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneMgr : TSubUnitySingleton<SceneMgr>
{
    // 待加载的场景
    private string _Scene = "";

    // 下个场景异步对象
    private AsyncOperation _AsyncOp;

    // 防止组合键盘按下加载场景协程多次启动
    private bool _IsLoading;

    // 加载更新完成回调
    private Action _Begin;
    private Action<float> _Update;
    private Action _Complete;
    private Action _End;

    public override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// 开始加载场景
    /// </summary>
    public void LoadScene(string scene, Action begin = null, Action<float> update = null, Action complete = null, Action end = null)
    {
        // 没有在加载中，则加载
        if (!_IsLoading)
        {
            _IsLoading = true;

            _Scene = scene;

            // 赋值回调
            _Begin = begin;
            _Update = update;
            _Complete = complete;
            _End = end;

            // Starting by string requires the coroutine's method name to stay LoadSceneAsync.
            StartCoroutine("LoadSceneAsync");
        }
    }

    /// <summary>
    /// 切换下个场景
    /// </summary>
    public void Change()
    {
        // Works only after LoadScene has created _AsyncOp.
        _AsyncOp.allowSceneActivation = true;
    }

    /// <summary>
    /// 加载场景协程
    /// </summary>
    private IEnumerator LoadSceneAsync()
    {
        // 开始回调
        if (_Begin != null)
        {
            _Begin();
        }

        _AsyncOp = SceneManager.LoadSceneAsync(_Scene);

        // 取消自动跳转，加载完最后一部分才进行场景切换，防止切换之后出现不美观部分
        _AsyncOp.allowSceneActivation = false;

        // isDone stays false while activation is held, so this loop runs until Change is called.
        while (!_AsyncOp.isDone)
        {
            // 更新回调
            if (_Update != null)
            {
                // _AsyncOp.progress取值范围[0, 0.9f]
                if (_AsyncOp.progress < 0.9f)
                {
                    // 更新进度显示
                    _Update(_AsyncOp.progress);
                }
                else
                {
                    // 进度显示为1，保证加载过程和加载进度视觉效果的一致性(加载完100%再进行场景切换)
                    _Update(1);
                }

            }

            // 加载完成回调
            if (_AsyncOp.progress >= 0.9f)
            {
                // 加载完成回调
                if (_Complete != null)
                {
                    _Complete();
                    // Clearing the callback makes it fire only once per load.
                    _Complete = null;
                }
            }

            yield return null;
        }

        // 结束回调
        if (_End != null)
        {
            _End();
        }

        // 切换场景结束
        _IsLoading = false;
    }

}
