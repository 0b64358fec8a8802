/*
 * Console commands for screenshot-based test automation and device diagnostics. A test case is
 * fetched by number from a web script as a serialized input recording and replayed through
 * InputInterface. A screenshot is then captured and posted, with the case's name and threshold, to
 * a report service whose boolean result decides pass or fail; recording mode uploads new inputs
 * plus a reference screenshot the same way. The static noForSpreadSheet is the shared case number:
 * entry points set it before the capture-and-send coroutines read it. Each web request goes
 * through WaitForTestRequest, which routes completion to onOk or onFail callbacks.
 */
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public static class CommonDebugFunctions
{
    const string fetchUrl_ = "https://script.google.com/macros/s/SCRIPT_ID_PLACEHOLDER/exec";
    const string reportUrl_ = "https://test-report.example/test_auto/report";

    public static string fetchUrl { get { return fetchUrl_; } }
    public static string reportUrl { get { return reportUrl_; } }

    /// <summary>
    /// DebugWindow looks this method up by reflection and passes every lowercased command name
    /// through it before matching; here names map to themselves. The leading underscore keeps it,
    /// like every _-prefixed method, out of the help listing.
    /// </summary>
    public static string _Alias(string funcName)
    {
        return funcName;
    }

    /// <summary>
    /// The console passes true only for the text "true" in any letter case; every other argument
    /// sets the flag false.
    /// </summary>
    public static void boundsForTest(bool value)
    {
        GameConfig.Default.boundsTrackerForTestAutomation = value;
    }

    /// <summary>
    /// Builds newline-separated text; the three identifier labels end with their own newline so
    /// each long id sits on a separate line of the popup.
    /// </summary>
    public static void DeviceInfo()
    {
        var config = GameConfig.Default;
        var messageBuilder = new StringBuilder();
        messageBuilder.Append("build_name: ").Append(config.buildName).Append('\n');
        messageBuilder.Append("build_version: ").Append(config.GetBuildVersion()).Append('\n');
        messageBuilder.Append("build_number: ").Append(config.buildNumber).Append('\n');
        messageBuilder.Append("device_id: \n").Append(DeviceID.DeviceIdentifier).Append('\n');
        messageBuilder.Append("persistent_id: \n").Append(RemoteLogger.Logger.Instance.PersistentId).Append('\n');
        messageBuilder.Append("session_id: \n").Append(RemoteLogger.Logger.Instance.SessionId);

        string message = messageBuilder.ToString();

        Popup<MessagePopup, MessagePopupProp>.Create()
            .SetMessage(message)
            .Open();
    }

    /// <summary>
    /// Runs one case with no-op callbacks, so nothing is chained afterwards; _RunTestCase itself
    /// stops playback and shows the result toast.
    /// </summary>
    public static void Test(int no)
    {        
        _RunTestCase(no, () => { }, () => { });
    }
    
    public static void TestAll()
    {
        // The full suite starts at case 2; lower case numbers are reachable only through Test or
        // TestAllFrom.
        TestAllFrom(2);
    }

    public static void TestAllFrom(int startNo)
    {
        // Playback mode is entered before the first fetch; each terminal path in _ContinuousTest
        // calls StopPlayInput to leave it again.
        InputInterface.StartPlayInput();
        Co.Run(_ContinuousTest(startNo));
    }

    /// <summary>
    /// Reports the current screen as case no without replaying any inputs. The screen is switched
    /// to 640x360 full screen for the capture, and the earlier Screen.currentResolution size is put
    /// back in both the success and the failure callback.
    /// </summary>
    public static void TestReportNow(int no)
    {
        noForSpreadSheet = no;

        var beforeWidth = Screen.currentResolution.width;
        var beforeHeight = Screen.currentResolution.height;
        Screen.SetResolution(640, 360, true);

        _EndTest(
            () =>
            {
                Toast.instance.Enqueue("테스트 진행 성공"
                                           , no + " 테스트 진행이 성공 했습니다.");

                Screen.SetResolution(beforeWidth, beforeHeight, true);
            },
            () =>
            {
                Toast.instance.Enqueue("테스트 진행 실패"
                                           , no + " 테스트 진행이 실패 했습니다.");

                Screen.SetResolution(beforeWidth, beforeHeight, true);
            });
    }

    public static void WriteTest(int no)
    {
        noForSpreadSheet = no;

        // Starts recording under this case number; _EndWriteTest later serializes the inputs and
        // uploads them with noForSpreadSheet as the target.
        InputInterface.StartRecordInput();
    }

    public static void SendCaptured(int no)
    {
        noForSpreadSheet = no;

        // Uploads a 640x360 capture as the image for case no; the outcome only shows a toast.
        Co.Run(_SendCapturedScreenShot(no,
            () => { Toast.instance.Enqueue("스크린샷 전송 성공", no + " 스크린샷 전송이 성공 했습니다."); },
            () => { Toast.instance.Enqueue("스크린샷 전송 실패", no + " 스크린샷 전송이 실패 했습니다."); }));
    }

    public static void ShowWatermark()
    {
        Watermark.Show();
    }

    public static void HideWatermark()
    {
        Watermark.Hide();
    }

    /// <summary>
    /// Expects "width,height": "1280,720" gives Screen.SetResolution(1280, 720, true). A missing
    /// comma or a non-numeric part throws here, and DebugWindow.Execute catches that and shows it
    /// in a popup.
    /// </summary>
    public static void SetResolution(string resStr)
    {
        var results = resStr.Split(',');
        var xs = Convert.ToInt32(results[0]);
        var ys = Convert.ToInt32(results[1]);

        Screen.SetResolution(xs, ys, true);
    }

    /// <summary>
    /// Drives the suite one case at a time. Each step re-fetches the last case number (get_last_no)
    /// for this build type and aspect ratio and ends with a success toast once no exceeds it;
    /// otherwise it runs case no, whose success callback schedules this coroutine for no + 1.
    /// Starting at 2 with last_no 4 runs 2, 3 and 4, then the fetch for 5 ends the run. A failing
    /// case stops the chain because its onFail is empty.
    /// </summary>
    static IEnumerator _ContinuousTest(int no)
    {
        var build_type = _GetBuildType();
        var url = fetchUrl + "?pw=PASSWORD_PLACEHOLDER&func=get_last_no&build_type=" + build_type + "&aspect_ratio=" +
                  GameManager.screenRatio;

        var www = new WWW(url);
        Co.Run(WaitForTestRequest(www,
            () =>
            {
                var data = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
                var result = (bool)data["result"];
                if (result == false)
                {
                    InputInterface.StopPlayInput();

                    Toast.instance.Enqueue("테스트 진행 실패"
                                               , "테스트 케이스 개수 얻어오기 실패.");

                    return;
                }

                // value is converted through its string form, so both a JSON number and a numeric
                // string parse.
                var last_no = int.Parse(data["value"].ToString());
                if (no > last_no)
                {
                    InputInterface.StopPlayInput();
                    Toast.instance.Enqueue("전체 테스트 진행 성공"
                                               , "전체 테스트가 성공했습니다.");

                    return;
                }

                _RunTestCase(no, () =>
                {
                    // _RunTestCase stops playback before calling onOk, so playback mode is entered
                    // again before the next fetch.
                    InputInterface.StartPlayInput();
                    Co.Run(_ContinuousTest(no + 1));
                }, () => { });
            },
            () =>
            {
                InputInterface.StopPlayInput();

                Toast.instance.Enqueue("테스트 진행 실패"
                                           , "테스트 케이스 개수 얻어오기 실패.");
            }));

        // The body only starts the request through Co.Run; the results arrive in the callbacks
        // after this coroutine has already ended.
        yield break;
    }

    /// <summary>
    /// Fetches case no with func=get; its value is the serialized input recording, and a false
    /// result or an empty value fails at once. Otherwise the inputs are replayed, and the callback
    /// given to StartPlayInput calls _EndTest to capture and report the screen. Wherever onOk or
    /// onFail is called, StopPlayInput runs first, so a callback may restart playback.
    /// </summary>
    static void _RunTestCase(int no, Action onOk, Action onFail)
    {
        // Set before any request so _SendTestResultData reports under this number.
        noForSpreadSheet = no;
        var build_type = _GetBuildType();
        var url = fetchUrl + "?pw=PASSWORD_PLACEHOLDER&func=get&no=" + no + "&build_type=" + build_type + "&aspect_ratio=" +
                  GameManager.screenRatio;

        var www = new WWW(url);
        Co.Run(WaitForTestRequest(www, () =>
        {
            var data = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
            var result = (bool)data["result"];
            if (result == false)
            {
                InputInterface.StopPlayInput();
                onFail();

                Toast.instance.Enqueue("테스트 진행 실패"
                                           , no + " 테스트 진행이 실패 했습니다.");

                return;
            }

            var name = data["name"].ToString();
            var value = data["value"].ToString();

            if (value == String.Empty)
            {
                InputInterface.StopPlayInput();
                onFail();

                Toast.instance.Enqueue("테스트 진행 실패"
                                           , no + " 테스트 내용이 없습니다.");

                return;
            }

            var inputs = InputInterface.LoadRecordInputsFromString(value);
            InputInterface.StartPlayInput(inputs, false, () =>
            {
                _EndTest(
                    () =>
                    {
                        InputInterface.StopPlayInput();
                        onOk();

                        Toast.instance.Enqueue("테스트 진행 성공"
                                                   , no + " 테스트 진행이 성공 했습니다.");
                    },
                    () =>
                    {
                        InputInterface.StopPlayInput();
                        onFail();

                        Toast.instance.Enqueue("테스트 진행 실패"
                                                   , no + " 테스트 진행이 실패 했습니다.");
                    });
            });
        }));
    }

    /// <summary>
    /// The old file is deleted first because CaptureScreenshot writes at the end of the frame:
    /// callers poll for the path to exist, and a leftover file would let them upload the previous
    /// image.
    /// </summary>
    static string _SaveScreenShot()
    {
        var fileName = "captured.png";
        var filePath = Application.persistentDataPath + "/captured.png";
        System.IO.File.Delete(filePath);
        Application.CaptureScreenshot(fileName);

        return filePath;
    }

    static void _EndTest(Action onEnd, Action onFail)
    {
        string filePath = _SaveScreenShot();
        Co.Run(_SendTestResultData(filePath, onEnd, onFail));
    }

    static IEnumerator _SendTestResultData(string filePath, Action onEnd, Action onFail)
    {
        int failCount = 0;
        while (failCount < 50)
        {
            if (System.IO.File.Exists(filePath))
                break;

            yield return Co.WaitForUnscaledSeconds(0.1f);
            failCount++;
        }

        var imgFile = new WWW("file:///" + filePath);
        yield return imgFile;

        if (imgFile.error != null)
        {
            onFail();
            yield break;
        }

        string build_type = _GetBuildType();
        var url = fetchUrl + "?pw=PASSWORD_PLACEHOLDER&func=get_test_case_name&no=" + noForSpreadSheet + "&build_type=" +
                  build_type + "&aspect_ratio=" + GameManager.screenRatio;

        var www = new WWW(url);
        yield return WaitForTestRequest(www, () => { }, onFail, true);

        var data = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
        var result = (bool)data["result"];
        string test_case_name;
        float threshold;
        if (result)
        {
            test_case_name = data["value"].ToString();
            threshold = Convert.ToSingle(data["threshold"]);
        }
        else
        {
            var value = data["value"].ToString();
            onFail();
            yield break;
        }

        var form = new WWWForm();
        form.AddField("device_id", DeviceID.DeviceIdentifier);
        form.AddField("version", Application.version);
        form.AddField("test_case_no", noForSpreadSheet);
        form.AddField("test_case_name", test_case_name);
        form.AddField("build_type", build_type);
        form.AddField("aspect_ratio", GameManager.screenRatio);
        form.AddField("threshold", threshold.ToString());
        form.AddField("image", Convert.ToBase64String(imgFile.bytes));

        www = new WWW(reportUrl, form);
        Co.Run(WaitForTestRequest(www, () =>
        {
            var resultData = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
            var passed = (bool)resultData["result"];
            if (passed)
                onEnd();
            else
            {
                var value = resultData["value"].ToString();
                onFail();
            }
        }, onFail, true));
    }

    /// <summary>
    /// Same capture, wait and load sequence as _SendTestResultData, but at 640x360. The resolution
    /// is restored once the file appears or the 5 s wait runs out, and the image is posted to the
    /// script as set_captured_screenshot for case no, with pw and func sent as form fields instead
    /// of in the query string.
    /// </summary>
    static IEnumerator _SendCapturedScreenShot(int no, Action onEnd, Action onFail)
    {
        var defaultWidth = Screen.currentResolution.width;
        var defaultHeight = Screen.currentResolution.height;
        Screen.SetResolution(640, 360, true);
        string filePath = _SaveScreenShot();

        int failCount = 0;
        while (failCount < 50)
        {
            if (System.IO.File.Exists(filePath))
                break;

            yield return Co.WaitForUnscaledSeconds(0.1f);
            failCount++;
        }

        Screen.SetResolution(defaultWidth, defaultHeight, true);

        var imgFile = new WWW("file:///" + filePath);
        yield return imgFile;

        if (imgFile.error != null)
        {
            onFail();
            yield break;
        }

        string build_type = _GetBuildType();
        var form = new WWWForm();
        form.AddField("pw", "PASSWORD_PLACEHOLDER");
        form.AddField("func", "set_captured_screenshot");
        form.AddField("no", no);
        form.AddField("img", Convert.ToBase64String(imgFile.bytes));

        var www = new WWW(fetchUrl, form);
        Co.Run(WaitForTestRequest(www, onEnd, onFail, true));
    }
    
    /// <summary>
    /// Public with a leading underscore, so it is callable but hidden from help. The screenshot is
    /// requested and the recording serialized before StopRecordInput runs; _SendTestRecordingData
    /// then uploads both under noForSpreadSheet.
    /// </summary>
    public static void _EndWriteTest(Action onEnd, Action onFail)
    {
        string filePath = _SaveScreenShot();
        string value = InputInterface.SaveRecordInputsByString();

        InputInterface.StopRecordInput();

        Co.Run(_SendTestRecordingData(value, filePath, onEnd, onFail));
    }

    /// <summary>
    /// After the same 5 s wait for the capture file, uploads with func=set the serialized inputs,
    /// build type, aspect ratio and reference image.
    /// </summary>
    static IEnumerator _SendTestRecordingData(string value, string filePath, Action onEnd, Action onFail)
    {
        int failCount = 0;
        while (failCount < 50)
        {
            if (System.IO.File.Exists(filePath))
                break;

            yield return Co.WaitForUnscaledSeconds(0.1f);
            failCount++;
        }

        var imgFile = new WWW("file:///" + filePath);
        yield return imgFile;

        if (imgFile.error != null)
        {
            onFail();
            yield break;
        }

        string build_type = _GetBuildType();
        var form = new WWWForm();
        form.AddField("pw", "PASSWORD_PLACEHOLDER");
        form.AddField("func", "set");
        form.AddField("no", noForSpreadSheet);
        form.AddField("value", value);
        form.AddField("build_type", build_type);
        form.AddField("aspect_ratio", GameManager.screenRatio);
        form.AddField("img", Convert.ToBase64String(imgFile.bytes));

        var www = new WWW(fetchUrl, form);
        Co.Run(WaitForTestRequest(www, onEnd, onFail, true));
    }

    /// <summary>
    /// Every request keys the case by this value plus GameManager.screenRatio, so premium and free
    /// builds, and each aspect ratio, keep separate cases.
    /// </summary>
    static string _GetBuildType()
    {
        return GameConfig.Default.features.isPremium ? "paid" : "free";
    }

    /// <summary>
    /// Waits for the request; on an error it calls onFail when one is given and stops. With
    /// avoidRewindError set, the single error text "necessary data rewind wasn't possible" is
    /// treated as success instead, and onOk runs just as it does when there is no error.
    /// </summary>
    static IEnumerator WaitForTestRequest(WWW www, Action onOk, Action onFail = null, bool avoidRewindError = false)
    {
        yield return www;

        if (null != www.error)
        {
            if (!avoidRewindError || www.error != "necessary data rewind wasn't possible")
            {
                if (onFail != null)
                    onFail();
                yield break;
            }
        }

        onOk();
    }

    /// <summary>
    /// Current case number shared by the entry points and the send coroutines; the coroutines read
    /// it when they run, not when they are started.
    /// </summary>
    static int noForSpreadSheet = 0;
}
